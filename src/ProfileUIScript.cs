/*
 * Fills the profile screen from UserManager.instance.UserData.user_data and lets the player link a
 * Facebook account. Start writes the rank, greeting, rank sprite and four superpower counts,
 * choosing Arabic or English text through ThemeManager. A click on the Facebook label starts login
 * and then a Graph API call for id and name. The callback copies both into user_data and posts
 * them to the server with the stored token.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using ZalvoLia;
using UnityEngine.Networking;
using Facebook.Unity;

public class ProfileUIScript : MonoBehaviour
{
    public Text rank;
    public Text user_name;
    public Text changeColorNumber;
    public Text removeStoneNumber;
    public Text shuffleNumber;
    public Text mindNumber;
    public Text facebookText;

    public Text changeColorNumberAR;
    public Text removeStoneNumberAR;
    public Text shuffleNumberAR;
    public Text mindNumberAR;

    public Image rankImage;

    /// <summary>
    /// rankNames, rankNamesAR and ranks are all indexed by user_rank, so user_rank must lie between
    /// 0 and 6.
    /// </summary>
    string[] rankNames = new string[7] { "New Player", "Immature", "Beginner", "Advanced", "Professional", "Specialist", "Expert" };

    string[] rankNamesAR = new string[7] { "لاعب جديد", "هاوي", "مبتدئ", "متقدم", "محترف", "متخصص", "خبير" };
    public Sprite[] ranks = new Sprite[7];

    // Use this for initialization
    void Start()
    {

        if (ThemeManager.instance.isArabic())
        {
            // The greeting goes through ArabicFixer.Fix before the user id is appended, so the id
            // itself is not reshaped.
            rank.text = ArabicFixer.Fix(rankNamesAR[UserManager.instance.UserData.user_data.user_rank], false, false);
            user_name.text = ArabicFixer.Fix("مرحبا، " + UserManager.instance.UserData.user_data.sebar_user_name, false, false) + "(" + UserManager.instance.UserData.user_data.sebar_user_id + ")";
            user_name.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            rank.text = rankNames[UserManager.instance.UserData.user_data.user_rank];
            user_name.text ="Hi, "+ UserManager.instance.UserData.user_data.sebar_user_name + "(" + UserManager.instance.UserData.user_data.sebar_user_id + ")";
            user_name.font = ThemeManager.instance.englishFont;
        }
        // Superpower slots 0 to 3 feed change color, remove stone, shuffle and mind, in that
        // order, so the list needs at least four entries; the AR labels get the same counts.
        changeColorNumber.text =string.Empty+ UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount;
        removeStoneNumber.text = string.Empty + UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount;
        shuffleNumber.text = string.Empty + UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount;
        mindNumber.text = string.Empty + UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount;

        changeColorNumberAR.text = string.Empty + UserManager.instance.UserData.user_data.superpower[0].SuperpowerCount;
        removeStoneNumberAR.text = string.Empty + UserManager.instance.UserData.user_data.superpower[1].SuperpowerCount;
        shuffleNumberAR.text = string.Empty + UserManager.instance.UserData.user_data.superpower[2].SuperpowerCount;
        mindNumberAR.text = string.Empty + UserManager.instance.UserData.user_data.superpower[3].SuperpowerCount;

        // With no Facebook id the label keeps the text set in the scene; onFacebookClicked acts
        // only when that text is exactly "Disconnected", so once "Connected" is shown, further
        // clicks do nothing.
        if (!UserManager.instance.UserData.user_data.sebar_user_facebook_id.Equals(string.Empty))
        {
            facebookText.text = "Connected";
        }

        rankImage.sprite = ranks[UserManager.instance.UserData.user_data.user_rank];
    }




    // Update is called once per frame
    void Update()
    {

    }

    public void onFacebookClicked()
    {
        if (facebookText.text.Equals("Disconnected"))
        {
            // The login result is not checked; the Graph request for id and name is sent once
            // login returns, whatever the outcome.
            FB.LogInWithReadPermissions(null, delegate (ILoginResult result)
            {
                Debug.Log("log in done");
                FB.API("me?fields=id,name", HttpMethod.GET, UserCallBack);
            });
        }
    }

    void UserCallBack(IGraphResult result)
    {

        string response = "none";
        if (result != null)
        {
            response = result.RawResult;
            Debug.Log("data returned from facebook get is " + response);

            if (result.Error == null)
            {
                // JsonUtility maps the reply fields onto MyFaceBookResponse by name; the Facebook
                // name then replaces the stored user name.
                MyFaceBookResponse json = JsonUtility.FromJson<MyFaceBookResponse>(response);
                Debug.Log("id " + json.id);
                Debug.Log("name " + json.name);
                UserManager.instance.UserData.user_data.sebar_user_name = json.name;
                // The greeting is rebuilt with the English prefix whatever language is active.
                user_name.text = "Hi, " + UserManager.instance.UserData.user_data.sebar_user_name + "(" + UserManager.instance.UserData.user_data.sebar_user_id + ")";
                UserManager.instance.UserData.user_data.sebar_user_facebook_id = json.id;
                // user_data is updated before the coroutine starts, and linkProfile builds its
                // form before its first yield, so the request carries the new id and name.
                StartCoroutine(linkProfile());
                // Set right away, before the server replies and regardless of that reply.
                facebookText.text = "Connected";
            }
            else
            {
                Debug.Log("Error" + result.Error);
            }
        }
    }


    IEnumerator linkProfile()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("facebookid", UserManager.instance.UserData.user_data.sebar_user_facebook_id);
        form.AddField("username", UserManager.instance.UserData.user_data.sebar_user_name);


        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LINK_ACCOUNT, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log( www.downloadHandler.text);
        }
        www.Dispose();
    }




}
