/*
 * Toggles the emoji panel and keeps the chat panel's state in step through ChatBoxFunctions.
 */
using UnityEngine;
using UnityEngine.UI;

public class showSmile : MonoBehaviour
{
    [SerializeField]
    private GameObject EMOJIPanel;
    [SerializeField]
    private ChatBoxFunctions chatBoxFunctions;
   

    private bool isEMOJIPanelShowing;
    // Use this for initialization
    void Start()
    {


        isEMOJIPanelShowing = false;
        EMOJIPanel.SetActive(false);
    }




    public void ToggleEmjoi()
    {
        // Flips the chat panel flag before toggling the emoji panel, so the two panels change
        // together.
        chatBoxFunctions.ToggleChatOne();
        isEMOJIPanelShowing = !isEMOJIPanelShowing;

        if (isEMOJIPanelShowing == true)
        {
            EMOJIPanel.SetActive(true);
        }
        else
        {
            EMOJIPanel.SetActive(false);
        }
    }

    public void ToggleEmjoiOne()
    {


        // Only closes the panel and never opens it; ChatBoxFunctions.ToggleChat calls this.
        if (isEMOJIPanelShowing == true)
        {
            EMOJIPanel.SetActive(false);
            isEMOJIPanelShowing = !isEMOJIPanelShowing;
        }


    }

    public void HideEmojie()
    {


        // Like ToggleEmjoiOne, it closes the panel only if it is showing, so extra calls have no
        // effect.
        if (isEMOJIPanelShowing == true)
        {
            EMOJIPanel.SetActive(false);
            isEMOJIPanelShowing = !isEMOJIPanelShowing;
            return;

        }
    }



}
