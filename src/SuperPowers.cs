/*
 * Lets the player pick one of four super powers, each with a stock count kept in UserManager's
 * user data, and shows that pick in the UI. The public pick methods set `selected` only when stock
 * is above zero, then move the bar. Update redraws the selected image or the "Select" text from
 * `selected` on every frame. superPowerHasBeenConsumed lowers the local count, refreshes the
 * labels, reports the use to the server in a coroutine and then clears the pick. The superpower
 * array order (ChangeColor, RemoveStone, ShuffleTwoStones, MindIce) differs from the enum values,
 * and the switch statements map between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;
using UnityEngine.Networking;

public class SuperPowers : MonoBehaviour
{
    public bool grayTheme;
    /// <summary>
    /// Sprite slots follow the same index order as the superpower array, which Update relies on.
    /// </summary>
    public Sprite[] grayThemeImages = new Sprite[4];//0=ChangeColor, 1=RemoveStone, 2=ShuffleTwoStones, 3=MindIce
    public Sprite[] yellowThemeImages = new Sprite[4];
    public Image bar, selectedImage;
    public Text selectButtonText;
    /// <summary>
    /// minY is the lowered bar position, and animate compares against it exactly; maxY is
    /// overwritten in Start.
    /// </summary>
    public int minY = 205;
    public int maxY;
    public Text[] numberOfStones = new Text[4];//0=ChangeColor, 1=RemoveStone, 2=ShuffleTwoStones, 3=MindIce
    /// <summary>
    /// These numeric values are not array indices (removeStone is 4 but uses slot 1); none takes
    /// the value 5.
    /// </summary>
    public enum SuperPowersTypes
    {
        changeColor = 1,
        mindIce = 2,
        shuffleTwoStones = 3,
        removeStone = 4,
        none
    }
    public SuperPowersTypes selected = SuperPowersTypes.none;
    // Start is called before the first frame update
    void Start()
    {
        // Multiplayer and FriendlyBattle raise the bar to 755; every other mode raises it to 950.
        if(UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.Multiplayer || UserManager.instance.selectedPlayingMode == UserManager.PlayingLevel.FriendlyBattle)
        {
            maxY = 755;
        }
        else
        {
            maxY = 950;
        }
        // Needs UserManager data that holds at least four superpower entries.
        loadNumberOfStone();
    }
    //load number of stones count
    public void loadNumberOfStone()
    {
        // For example, a count of 3 shows "3 Stones.".
        numberOfStones[0].text = "" + UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount + " Stones.";//ChangeColor
        numberOfStones[1].text = "" + UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount + " Stones.";//RemoveStone
        numberOfStones[2].text = "" + UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount + " Stones.";//ShuffleTwoStones
        numberOfStones[3].text = "" + UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount + " Stones.";//MindIce
    }
    public void superPowerHasBeenConsumed()
    {
        // With none selected, no count changes, yet the request below still starts, with an empty
        // id.
        switch(selected)
        {
            case SuperPowersTypes.changeColor://Change Color
                UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount -= 1;
                break;
            case SuperPowersTypes.removeStone://Remove Stone
                UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount -= 1;
                break;
            case SuperPowersTypes.shuffleTwoStones://Shuffle Two Stones
                UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount -= 1;
                break;
            case SuperPowersTypes.mindIce://Mind Ice
                UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount -= 1;
                break;
        }
        loadNumberOfStone();
        // `selected` is passed by value, so clearing it on the next line does not change the power
        // the request reports.
        StartCoroutine(consumeSuperPower(selected));
        selected = SuperPowers.SuperPowersTypes.none;
    }
    private IEnumerator consumeSuperPower(SuperPowers.SuperPowersTypes power)
    {
        // Stays empty when the power is none.
        string superpower_id = string.Empty;
        switch (power)
        {
            case SuperPowersTypes.changeColor://Change Color
                superpower_id = "" + UserManager.instance.UserData.user_data.superpower[0].SuperpowerId;
                break;
            case SuperPowersTypes.removeStone://Remove Stone
                superpower_id = "" + UserManager.instance.UserData.user_data.superpower[1].SuperpowerId;
                break;
            case SuperPowersTypes.shuffleTwoStones://Shuffle Two Stones
                superpower_id = "" + UserManager.instance.UserData.user_data.superpower[2].SuperpowerId;
                break;
            case SuperPowersTypes.mindIce://Mind Ice
                superpower_id = "" + UserManager.instance.UserData.user_data.superpower[3].SuperpowerId;
                break;
        }

        WWWForm form = new WWWForm();
        // The stored player token and the superpower id form the POST body.
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("superpowerid", superpower_id);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_SUPERPOWER_CONSUMED, form);
        // The coroutine resumes only after the request finishes.
        yield return www.Send();
        // isNetworkError covers transport failures only; an HTTP error status falls through and
        // its body is logged.
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
        }
        www.Dispose();
    }
    //when superPower icon is pressed
    public void animateView()
    {
        // While a power is selected, pressing the icon only clears the pick and leaves the bar
        // where it is.
        if (selected != SuperPowersTypes.none)//if user had selected the super power then deselect
        {
            selected = SuperPowersTypes.none;
        }
        else
        {
            animate();
        }
    }
    //animate down or up
    public void animate()
    {
        // This is an exact float comparison, so any position other than exactly minY slides the
        // bar down.
        if (bar.rectTransform.anchoredPosition.y == minY)
        {
            StartCoroutine(SlideUp());
        }
        else
        {
            StartCoroutine(SlideDown());
        }
    }

    public void MindIce()
    {
        // With no stock, nothing happens: no selection and no bar movement.
        if (UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount > 0)
        {
            selected = SuperPowersTypes.mindIce;
            animate();
        }
    }
    public void ShuffleTwoStones()
    {
        if (UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount > 0)
        {
            selected = SuperPowersTypes.shuffleTwoStones;
            animate();
        }
    }

    public void ChangeColor()
    {
        if (UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount > 0)
        {
            selected = SuperPowersTypes.changeColor;
            animate();
        }
    }

    public void RemoveStone()
    {
        if (UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount > 0)
        {
            selected = SuperPowersTypes.removeStone;
            animate();
        }
    }
    IEnumerator SlideUp()
    {
        yield return new WaitForEndOfFrame();
        // Vector2.Lerp clamps t to the range 0 to 1, so t=2000 returns the end point and the bar
        // lands at (-330, maxY) in one step after the frame ends.
        bar.rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(-330, minY), new Vector2(-330, maxY), 2000);
    }
    IEnumerator SlideDown()
    {
        yield return new WaitForEndOfFrame();
        // Because of the same clamping, the bar is placed directly at (-330, minY).
        bar.rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(-330, maxY), new Vector2(-330, minY), 2000);
    }
    private void Update()
    {
        //if super power had been seleceted then show image of that super power and set text to none
        if (selected != SuperPowersTypes.none)
        {
            // Each case picks the sprite slot for its power from the theme set that grayTheme
            // selects.
            switch (selected)
            {
                case SuperPowersTypes.changeColor://Change Color
                    if (grayTheme)
                    {
                        selectedImage.sprite = grayThemeImages[0];
                    }
                    else
                    {
                        selectedImage.sprite = yellowThemeImages[0];
                    }
                    break;
                case SuperPowersTypes.removeStone://Remove Stone
                    if (grayTheme)
                    {
                        selectedImage.sprite = grayThemeImages[1];
                    }
                    else
                    {
                        selectedImage.sprite = yellowThemeImages[1];
                    }
                    break;
                case SuperPowersTypes.shuffleTwoStones://Shuffle Two Stones
                    if (grayTheme)
                    {
                        selectedImage.sprite = grayThemeImages[2];
                    }
                    else
                    {
                        selectedImage.sprite = yellowThemeImages[2];
                    }
                    break;
                case SuperPowersTypes.mindIce://Mind Ice
                    if (grayTheme)
                    {
                        selectedImage.sprite = grayThemeImages[3];
                    }
                    else
                    {
                        selectedImage.sprite = yellowThemeImages[3];
                    }
                    break;
            }
            // Shows the chosen power's icon and blanks the button label while a power is selected.
            selectedImage.gameObject.SetActive(true);
            selectButtonText.text = "";
        }
        else//if not seleceted then show text
        {
            selectedImage.gameObject.SetActive(false);
            // Hides the icon and restores the label, with a leading line break, when nothing is
            // selected.
            selectButtonText.text = "\nSelect";
        }
    }
}
