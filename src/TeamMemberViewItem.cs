/*
 * A list row for one team member: setData copies a Members record into the label and a private
 * OnlineUser, and either invite handler switches the button to its invited look once, with
 * InviteUserToPlay also handing that user to UserManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamMemberViewItem : MonoBehaviour
{

   #region public
    public Text MemberName;
	#endregion public



	#region private
	private int rank;
	private int userId;
    private string userImage;
    private OnlineUser user;

    #endregion private



   public  Button inviteButton;
    public Text inviteButtonText;
    public Sprite inviteSprite;
    public Sprite invitedSprite;

    /// <summary>
    /// Shared by both invite handlers, so the first click of either sets it and every later click
    /// does nothing; nothing here resets it.
    /// </summary>
    private bool selected = false;

    public void setData(Members member)
    {
        user = new OnlineUser();
        rank = member.sebar_user_rank_id;
        userId = member.sebar_user_id;
        MemberName.text = member.sebar_user_name + "(ID:" + member.sebar_user_id + ")";
        userImage = member.sebar_user_profile_pic;
        user.sebar_user_id = member.sebar_user_id;
        user.sebar_user_name = member.sebar_user_name;
		user.sebar_user_rank_id=member.sebar_user_rank_id;
        user.sebar_user_email = member.sebar_user_email;
        // Hides the invite button on the logged-in user's own row.
        if (userId == UserManager.instance.UserData.user_data.sebar_user_id)
        {
            inviteButton.gameObject.SetActive(false);
        }

    }

    public void InviteUserToTeam()
    {
        if (!selected)
        {
            inviteButton.image.sprite = invitedSprite;
            inviteButtonText.text = "Invited";
            selected = !selected;
        }
    }

    public void InviteUserToPlay()
    {
        if (!selected)
        {
            // Uses the OnlineUser built in setData, so setData must run first or this stores null.
            UserManager.instance.otherPlayer = user;
            inviteButton.image.sprite = invitedSprite;
            inviteButtonText.text = "Invited";
            selected = !selected;
        }
    }

    public int getUserID()
    {
        return userId;
    }

}
