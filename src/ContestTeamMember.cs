/*
 * Shows one contest team member as a row whose invite button and win, lose and in-game labels
 * follow the current contest's rounds. setData must run first. It copies the member into an
 * OnlineUser and the row fields, sets played, and picks which controls are visible. The two invite
 * handlers share the selected flag, so once either has run, both do nothing for this row.
 * InviteUserToPlay hands the stored user to UserManager before asking the GameManager to send the
 * invitation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using ZalvoLia;
using SimpleJSON;

public class ContestTeamMember : MonoBehaviour {

    public Text MemberName;
    int rank;
    int userId;
    string userImage;
    /// <summary>
    /// Built by setData from the member's ID, name, rank and email; InviteUserToPlay passes it on
    /// as the other player.
    /// </summary>
    OnlineUser user;
    public Button inviteButton;
    public Text inviteButtonText,winTXT,loseTXT,ingameTXT;
    public GameManager manager;
    public Sprite inviteSprite;
    public Sprite invitedSprite;
    /// <summary>
    /// Starts false and is set true by the first invite call that gets past its check; nothing
    /// shown sets it back.
    /// </summary>
    bool selected;

    /// <summary>
    /// setData sets this when the signed-in user, not this member, is player 1 or 2 in any round.
    /// setData never sets it back to false, so it stays true across later calls.
    /// </summary>
    public bool played;
    public void setData(Members member)
    {


        user = new OnlineUser();
        rank = member.sebar_user_rank_id;
        userId = member.sebar_user_id;



       MemberName.text = member.sebar_user_name + "(ID:" + member.sebar_user_id + ")";
        userImage = member.sebar_user_profile_pic;

        user.sebar_user_id = member.sebar_user_id;
        user.sebar_user_name = member.sebar_user_name;
        user.sebar_user_rank_id = member.sebar_user_rank_id;
        user.sebar_user_email = member.sebar_user_email;
        ContestRound[] rounds = UserManager.instance.currentContest.contest_rounds;
        Debug.Log("member.sebar_user_id " + member.sebar_user_id);

        Debug.Log("contest_rounds.Length " + rounds.Length);
        // With no rounds neither loop runs, and every control keeps its previous state.
        for (int i = 0; i < rounds.Length; i++)
        {
            if (rounds[i].single_constant_player1_id == UserManager.instance.UserData.user_data.sebar_user_id ||
                rounds[i].single_constant_player2_id == UserManager.instance.UserData.user_data.sebar_user_id)
            {
                played = true;
                break;
            }
        }
        // The first round, when it is not the member's, sets the plain row; each of the member's
        // rounds then sets its state, and later unrelated rounds leave it.
        for (int j = 0; j < rounds.Length; j++)
        {
            Debug.Log(j + " single_constant_player1_id " + rounds[j].single_constant_player1_id);
            Debug.Log(j + " single_constant_player2_id " + rounds[j].single_constant_player2_id);
            if (rounds[j].single_constant_player1_id == member.sebar_user_id
                ||
                rounds[j].single_constant_player2_id == member.sebar_user_id)
            {
                // Statuses other than "running" and "ended" leave the controls as an earlier round
                // set them.
                if (rounds[j].single_constant_status == "running")
                {
                    inviteButton.gameObject.SetActive(false);
                    winTXT.gameObject.SetActive(false);
                    loseTXT.gameObject.SetActive(false);
                    ingameTXT.gameObject.SetActive(true);
                }
                if (rounds[j].single_constant_status == "ended")
                {

                    // In any ended round where the winner ID differs from the member's, the lose
                    // label is shown.
                    if (rounds[j].player_id_winner == member.sebar_user_id)
                    {
                        inviteButton.gameObject.SetActive(false);
                        winTXT.gameObject.SetActive(true);
                        loseTXT.gameObject.SetActive(false);
                        ingameTXT.gameObject.SetActive(false);
                    }
                    else
                    {
                        inviteButton.gameObject.SetActive(false);
                        winTXT.gameObject.SetActive(false);
                        loseTXT.gameObject.SetActive(true);
                        ingameTXT.gameObject.SetActive(false);
                    }

                }
            }
            else if (j == 0)
            {
                // Once the signed-in user has a round, no row offers the invite button.
                if (!played)
                {
                    inviteButton.gameObject.SetActive(true);
                }else
                    inviteButton.gameObject.SetActive(false);

                winTXT.gameObject.SetActive(false);
                loseTXT.gameObject.SetActive(false);
                ingameTXT.gameObject.SetActive(false);
            }
        }
    }
    public void InviteUserToTeam()
    {
        if (!selected)
        {

            inviteButton.image.sprite = invitedSprite;
            inviteButtonText.text = "Invited";
            // Flipping from false gives true, so each row accepts one invite.
            selected = !selected;
        }
    }

    public void InviteUserToPlay()
    {
        if (!selected)
        {
            UserManager.instance.otherPlayer=   user ;
            manager.SendInvitationAndWait(1);
            // Unlike InviteUserToTeam, the button sprite stays as it is; only the label changes.
            inviteButtonText.text = "Waiting..";
            selected = !selected;
        }
    }

    public int getUserID()
    {
        return userId;
    }
}
