/*
 * Sends store purchases to the server and reports the outcome in a single message popup. Each buy
 * method is a coroutine that the caller must start. It posts the player's saved token and, when
 * the request succeeds, updates the user data cached in UserManager and asks GameManager to
 * refresh the screen. A network error is only logged and shows no popup. Messages are in Arabic or
 * English, following ThemeManager's current language.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Networking;
using ZalvoLia;
using AssemblyCSharp;

public class StoreManager : MonoBehaviour {

    public GameObject MessagePopup;
    public Text message;

    public GameManager manager;

    public Purchaser purchaser;
    
    // Use this for initialization
    void Start () {		
	}

	// Update is called once per frame
	void Update () {		
	}

    public void HideMessagePopup()
    {
        MessagePopup.SetActive(false);
    }

    /// <summary>
    /// Overwrites any message already showing, so a second call before HideMessagePopup just
    /// replaces the text.
    /// </summary>
    public void ShowMessagePopup(string m)
    {
        message.text = m;
        MessagePopup.SetActive(true);
    }

    
    /// <summary>
    /// Buys one unit of the super power with this id. The cached coin balance drops by price only
    /// when the server's status is not 1, since status 1 means too few coins and leaves local data
    /// untouched.
    /// </summary>
    public IEnumerator buySuperPower(int price, int id)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("superpowerid", id);
        form.AddField("count", 1);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_BUY_SUPER_POWER, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);            
        }
        else
        {
            Debug.Log("SuberPower: " + www.downloadHandler.text);
            // Only network failures are caught above, so an HTTP error response still reaches this
            // point and its body is parsed as an ErrorMessage.
            ErrorMessage error = JsonUtility.FromJson<ErrorMessage>(www.downloadHandler.text.ToString());
            if (error.status == 1)
            {
                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicSupport.ArabicFixer.Fix("لا يوجد معك نقود كفاية",false,false));
                }
                else
                {
                    ShowMessagePopup("You don't have Enough Coins");
                }
                
            }
            else
            {
                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicSupport.ArabicFixer.Fix("تم الشراء بنجاح",false,false));
                }
                else
                {
                    ShowMessagePopup("The item has been bought Successfully.");
                }
                // Only the first four cached slots are checked, in order. An id that matches none
                // of them adds to no count, but the price is still deducted below.
                if(id == UserManager.instance.UserData.user_data.superpower[0].SuperpowerId)
                {
                    UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount += 1;
                }else
                if(id == UserManager.instance.UserData.user_data.superpower[1].SuperpowerId)
                {
                    UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount += 1;
                }else
                if(id == UserManager.instance.UserData.user_data.superpower[2].SuperpowerId)
                {
                    UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount += 1;
                }else
                if(id == UserManager.instance.UserData.user_data.superpower[3].SuperpowerId)
                {
                    UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount += 1;
                }

                UserManager.instance.UserData.user_data.sebar_user_coins -= price;
                // Runs after the cache changes so the screen shows the new balance and counts.
                manager.FillThemeData();
            }
        }
    }

    /// <summary>
    /// Buys one extra life, which is kept on the device in PlayerPrefs rather than in the cached
    /// user data.
    /// </summary>
    public IEnumerator buySuperLife(int price)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("count", 1);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_BUY_LIFE, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            ErrorMessage error = JsonUtility.FromJson<ErrorMessage>(www.downloadHandler.text.ToString());
            if (error.status == 1)
            {
                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicSupport.ArabicFixer.Fix("لا يوجد معك نقود كفاية",false,false));
                }
                else
                {
                    ShowMessagePopup("You don't have Enough Coins");
                }
                
            }
            else
            {
                if (ThemeManager.instance.isArabic())
                {
                    ShowMessagePopup(ArabicSupport.ArabicFixer.Fix("تم الشراء بنجاح",false,false));
                }
                else
                {
                    ShowMessagePopup("The item has been bought Successfully.");
                }
                int lifes = PlayerPrefs.GetInt("p_lifes");
                // A missing or negative stored count is treated as zero, so a purchase always
                // leaves at least one life. For example, a stored -2 becomes 1.
                if (lifes <= 0)
                {
                    lifes = 0;
                }
                PlayerPrefs.SetInt("p_lifes", lifes + 1);
                // Writes the new life count to disk now instead of waiting for the application to
                // quit.
                PlayerPrefs.Save();
                UserManager.instance.UserData.user_data.sebar_user_coins -= 10;
                manager.FillThemeData();
            }
            Debug.Log(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// Adds coins to the cached balance whenever the request finishes without a network error. The
    /// response body is only logged and is not checked for a status.
    /// </summary>
    public IEnumerator buyCoins(int coins)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("coins", coins);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_BUY_COINS, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            UserManager.instance.UserData.user_data.sebar_user_coins += coins;
            if (ThemeManager.instance.isArabic())
            {
                ShowMessagePopup(ArabicSupport.ArabicFixer.Fix("تم الشراء بنجاح",false,false));
            }
            else
            {
                ShowMessagePopup("The item has been bought Successfully.");
            }
            Debug.Log(www.downloadHandler.text);
        }
    }

}
