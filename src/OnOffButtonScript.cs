/*
 * Acts as a two-state button whose value lives in PlayerPrefs under the key held in state. Start
 * loads the value, or stores defaultState when the key is missing. Update shows ON when
 * currentState is 0 and OFF for any other value, so setState and changeState show on screen the
 * next frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class OnOffButtonScript : MonoBehaviour
{

    public Sprite ON;
    public Sprite OFF;
    public string state;
    public int defaultState;
    public int currentState;
    Image image;

    // Use this for initialization
    void Start()
    {
        if (PlayerPrefs.HasKey(state))
        {
            currentState = PlayerPrefs.GetInt(state);
        }
        else
        {
            currentState = defaultState;
            PlayerPrefs.SetInt(state, currentState);
            PlayerPrefs.Save();
        }
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (currentState == 0)
        {
            image.sprite = ON;
        }
        else
        {
            image.sprite = OFF;
        }
    }

    public void changeState()
    {
        // Any non-zero state toggles to 0; for example, both 1 and 5 become 0.
        if (currentState == 0)
        {
            currentState = 1;
        }
        else
        {
            currentState = 0;
        }
        PlayerPrefs.SetInt(state, currentState);
        PlayerPrefs.Save();
    }
    public void setState(int number)
    {
        currentState = number;
        PlayerPrefs.SetInt(state, currentState);
        PlayerPrefs.Save();
    }
}
