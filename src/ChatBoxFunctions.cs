/*
 * Runs the in-game chat panel. It reads the input field, fixes the text with ArabicFixer, and
 * sends messages, emoji codes and preset words through MultiplayerController. The panel expands
 * and collapses by switching its ContentSizeFitter between PreferredSize and MinSize, which
 * isChatShowing tracks; showSmile also flips that flag through ToggleChatOne. Incoming text shows
 * a two-second bubble, adds a lasting entry to the message list, and counts as unread while the
 * panel is collapsed. Reserved codes instead show a face sprite for two seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ArabicSupport;

public class ChatBoxFunctions : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the last instance to awake is the one other code reaches.
    /// </summary>
    public static ChatBoxFunctions instance;

    public InputField inputField;

    [SerializeField] private ContentSizeFitter contentSizeFitter;
    [SerializeField] private showSmile m_showSmile;
    [SerializeField] private GameObject showHideButtonsend;
    [SerializeField] private Transform messageParentPanel;
    [SerializeField] private GameObject newMessagePrefab;
    [SerializeField] private MultiplayerController m_MultiplayerController;
    [SerializeField] private Sprite[] m_faces;
    [SerializeField] private GameObject MessagBoxR;
    [SerializeField] private Text textR;
    [SerializeField] private GameObject MessagBoxL;
    [SerializeField] private Text textL;
    [SerializeField] private GameObject EmjoiBoxR;
    [SerializeField] private Image EmjoiR;
    [SerializeField] private GameObject EmjoiBoxL;
    [SerializeField] private Image EmjoiL;


    private bool isChatShowing;
    private string message = string.Empty;
    int counter = 0;
    public GameObject counterPanel;
    public Text counterTxt;

    private TouchScreenKeyboard touchScreenKeyboard;


    void Awake()
    {
        instance = this;

    }

    void OnEnable()
    {
        // These listeners are added on every enable, and OnDisable removes all listeners from both
        // events, including any that other code added.
        inputField.onEndEdit.AddListener(delegate { inputSubmitCallBack(); });
        inputField.onValueChanged.AddListener(delegate { inputChangedCallBack(); });
    }


    void Start()
    {

        MessagBoxL.SetActive(false);
        MessagBoxR.SetActive(false);
        EmjoiBoxR.SetActive(false);
        EmjoiBoxL.SetActive(false);

        isChatShowing = false;

        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        showHideButtonsend.SetActive(false);
    }

    /// <summary>
    /// Order matters here. The text is fixed and stored before the field is cleared, sent, and then
    /// the panel is toggled, which also closes the emoji panel.
    /// </summary>
    private void inputSubmitCallBack()
    {
        Debug.Log("Input Submitted");
        SetMessage(inputField.text);
        inputField.text = string.Empty;
        SendMessage();
        ToggleChat();
    }


    private void inputChangedCallBack()
    {
        Debug.Log("Input Changed");
    }

    void OnDisable()
    {
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onValueChanged.RemoveAllListeners();
    }
    public void ToggleChat()
    {

        // Closes the emoji panel first, so opening or closing the chat never leaves it showing.
        m_showSmile.ToggleEmjoiOne();


        if (isChatShowing == false)
        {

            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            showHideButtonsend.SetActive(true);
            // Opening the panel counts as reading everything, so the unread counter resets and its
            // badge hides.
            counter = 0;
            counterPanel.SetActive(false);


        }
        else
        {
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
            showHideButtonsend.SetActive(false);

        }
        isChatShowing = !isChatShowing;


    }


    /// <summary>
    /// Polls an on-screen keyboard when one is set. Done stores the fixed text, and cancel drops
    /// the typed text.
    /// </summary>
    void Update()
    {
        if (touchScreenKeyboard != null)
        {
            message = touchScreenKeyboard.text;

            if (touchScreenKeyboard.done == true)
            {
                Debug.Log("User typed in " + touchScreenKeyboard.text);
                SetMessage(touchScreenKeyboard.text);
            }

            if (touchScreenKeyboard.wasCanceled == true)
            {
                Debug.Log("User typed in " + message);
                message = string.Empty;
                Debug.Log("User canceled input");
            }
        }
    }





    /// <summary>
    /// Collapses the layout only when the panel is showing, but flips the flag in either case. From
    /// the hidden state the flag becomes true while the layout stays at MinSize.
    /// </summary>
    public void ToggleChatOne()
    {

        if (isChatShowing == true)
        {

            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
            showHideButtonsend.SetActive(false);



        }


        isChatShowing = !isChatShowing;


    }

    /// <summary>
    /// Acts only when the panel is showing, so calling it again has no effect.
    /// </summary>
    public void HideChatOne()
    {

        if (isChatShowing == true)
        {

            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
            showHideButtonsend.SetActive(false);
            isChatShowing = !isChatShowing;

        }


    }

    public void SetMessage(string message)
    {
        // Calls Fix with tashkeel off and European digits.
        this.message = ArabicFixer.Fix(message, false, false);
    }


    public void SendMessage()
    {
        // The stored message is cleared after sending, so a second call sends an empty string.
        m_MultiplayerController.FadelChatSent(message);
        message = string.Empty;
    }



    public void SendEMOJI(string EMOJIID)
    {
        Debug.Log("EMOJIID " + EMOJIID);
        // The emoji id travels as ordinary chat text, and ChatReceived maps it back to a sprite.
        m_MultiplayerController.FadelChatSent(EMOJIID);
    }

    public void SendPreMadeWord(Text Word)
    {


        m_MultiplayerController.FadelChatSent(Word.text);


    }








    public void ChatReceived(string ChatMessage, string senderName, string myName)
    {



        // Six reserved codes select m_faces[0] to m_faces[5]; m_faces needs at least six entries.
        // Any other text is treated as a chat message.
        if (ChatMessage == "asdcd0")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[0]));
        }
        else if (ChatMessage == "asdcd1")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[1]));
        }
        else if (ChatMessage == "asdcd2")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[2]));
        }
        else if (ChatMessage == "asdcd3")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[3]));
        }
        else if (ChatMessage == "asdcd4")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[4]));
        }
        else if (ChatMessage == "asdcd5")
        {
            StartCoroutine(ShowEmojiBox(senderName, myName, m_faces[5]));
        }
        else
        {
            StartCoroutine(ShowMessageBox(senderName, myName, ChatMessage));

            GameObject go = Instantiate(newMessagePrefab);
            go.transform.SetParent(messageParentPanel);
            // SetParent makes the new entry the last child, and this moves it one place up. With
            // three existing children it lands at index 2, so the previous last child stays at the
            // bottom.
            go.transform.SetSiblingIndex(messageParentPanel.childCount - 2);
            go.transform.localScale = Vector3.one;

            // Compares the sender with the local user's name from UserManager rather than with
            // myName. Only other players' messages raise the unread count, and only while the
            // panel is collapsed.
            if (senderName == UserManager.instance.UserData.user_data.sebar_user_name)
            {
                go.GetComponent<MessageFunctions>().ShowMessage("You ", ChatMessage);
            }
            else
            {
                go.GetComponent<MessageFunctions>().ShowMessage(senderName, ChatMessage);

                if (!isChatShowing)
                {
                    counter++;
                    counterPanel.SetActive(true);
                    counterTxt.text = counter + string.Empty;
                }
            }
        }
    }



    IEnumerator ShowMessageBox(string senderName, string myName, string text)
    {


        // Own messages use the left bubble and others use the right; each hides after two seconds.
        if (senderName == myName)
        {
            MessagBoxL.SetActive(true);
            textL.text = text;
            yield return new WaitForSeconds(2);
            MessagBoxL.SetActive(false);

        }
        else
        {
            MessagBoxR.SetActive(true);
            textR.text = text;
            yield return new WaitForSeconds(2);
            MessagBoxR.SetActive(false);

        }
    }

    IEnumerator ShowEmojiBox(string senderName, string myName, Sprite face)
    {


        // Other players' faces go to the right box and the local player's to the left, the same
        // sides as the text bubbles.
        if (senderName != myName)
        {

            EmjoiR.sprite = face;

            EmjoiBoxR.SetActive(true);
            yield return new WaitForSeconds(2);
            EmjoiBoxR.SetActive(false);

        }
        else
        {
            EmjoiL.sprite = face;
            EmjoiBoxL.SetActive(true);
            yield return new WaitForSeconds(2);
            EmjoiBoxL.SetActive(false);
        }
    }

}
