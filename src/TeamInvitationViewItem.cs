/*
 * Shows one row in the invitations list, filled by one of two setData overloads. A team invitation
 * uses Arabic text when the theme is Arabic, while a contest invitation is always in English. Both
 * word the title by whether the signed-in user has a team, and both show the member count and rank
 * badge. Rejecting removes the row.
 */
using ArabicSupport;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AssemblyCSharp;
using ZalvoLia;


public class TeamInvitationViewItem : MonoBehaviour
{
    [SerializeField]
    public Text TeamName, MembersNo;
    public Image teamImage;
    public Button accepted;
    public Text rejected;
    int teamId;


    [SerializeField]
    public Sprite[] teamRanks = new Sprite[6];

    public void Start()
    {

    }
    
    public void setData(TeamInvitation team)
    {
        Debug.Log(team.TeamName);
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            if (ThemeManager.instance.isArabic())
            {
                // In Arabic the whole sentence goes through ArabicFixer.Fix; in English only the
                // team name does.
                TeamName.text = ArabicFixer.Fix("انت مدعو لتنضم لفريق " + team.TeamName , false, false);
            }
            else
            {
                TeamName.text = "You are invited to join " + ArabicFixer.Fix(team.TeamName, false, false);

            }
        }
        else
        {
            if (ThemeManager.instance.isArabic())
            {
                TeamName.text = ArabicFixer.Fix(team.TeamName + " يدعوك لمسابقة", false, false);
            }
            else
            {

                TeamName.text = ArabicFixer.Fix(team.TeamName, false, false) + " invites you to join contest.";

            }
        }
        if (ThemeManager.instance.isArabic())
        {
            MembersNo.text = ArabicFixer.Fix(team.TeamMembers.ToString() + " عضو", false, false);
        }
        else
        {
            MembersNo.text = team.TeamMembers.ToString() + " Members";
        }

        this.teamId = team.team_id;

        // TeamRank indexes the six sprites directly, so it must be 0 to 5.
        this.teamImage.sprite = teamRanks[team.TeamRank];
    }
    public void setData(TeamContestInvitation team)
    {
        Debug.Log(team.TeamName);
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            TeamName.text = "You are invited to join " + ArabicFixer.Fix(team.TeamName, false, false);

        }
        else
        {
            TeamName.text = ArabicFixer.Fix(team.TeamName, false, false) + " invites you to join contest.";

        }
        MembersNo.text = team.TeamMembers.ToString() + " Members";

        // Contest invitations store team_constant_id rather than team_id, so getTeamId returns
        // whichever ID the last setData call stored.
        this.teamId = team.team_constant_id;

        this.teamImage.sprite = teamRanks[team.TeamRank];
    }
    public void OnAcceptInvitation()
    {
      

    }
    public void OnCancleInvitation()
    {
        rejected.text = "Rejected";
        // Destroy removes the whole row, label included, at the end of this frame.
        Destroy(this.gameObject);

    }

    public int getTeamId()
    {
        return teamId;
    }


}
