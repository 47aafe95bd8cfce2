/*
 * Holds one row of the online-user list. setData stores the user, shows "name(ID:id)" and loads
 * the profile picture in the background. The row's buttons then either hand the user to
 * GameManager as the opponent or post a single team invitation to the server with the stored
 * player token.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalvoLia;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using System.Text;

public class OnlineUserItem : MonoBehaviour
{


    public Text userTitle;
    public Image userImage;
    public OnlineUser user;
    public Button inviteButton;
    public Text inviteButtonText;
    public Sprite inviteSprite;
    public Sprite invitedSprite;

    public GameManager manager;

    private bool selected;

    public void setData(OnlineUser data)
    {
        user = data;
        userTitle.text = data.sebar_user_name + "(ID:" + data.sebar_user_id + ")";
        StartCoroutine(GetImage(Constants.URL_IMAGE_PRE + data.sebar_user_profile_pic));
    }

    IEnumerator GetImage(string url)
    {
        // Only a placeholder: on a download error nothing is assigned, and userImage keeps its
        // current sprite.
        Texture2D tex = new Texture2D(100, 100);
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            tex = www.texture;
            userImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void InviteUserToPlay()
    {
        // Stored before SendInvitationAndWait is called, so the chosen user is already in
        // UserManager when the invitation starts.
        UserManager.instance.otherPlayer = user;
        manager.SendInvitationAndWait(0);
    }

    public void InviteUserToTeam()
    {
        // The selected flag limits each row to one invitation. The button switches to the invited
        // look before the request is sent and keeps it whatever the server answers.
        if (selected == false)
        {
            inviteButton.image.sprite = invitedSprite;
            inviteButtonText.text = "Invited";
            StartCoroutine(InviteUser());
            selected = !selected;
        }

    }

    private IEnumerator InviteUser()
    {
        // A user id of 0 sends no request.
        if (user.sebar_user_id != 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            form.AddField("userid", string.Empty + user.sebar_user_id);

            UnityWebRequest www = UnityWebRequest.Post(Constants.URL_INVITE_MEMBER, form);
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log("Error www is " + www.error);
            }
            else
            {
                Debug.Log("invite user: " + www.downloadHandler.text);
            }
            www.Dispose();
        }

    }

    void Start()
    {

    }

    void Update()
    {

    }
}
