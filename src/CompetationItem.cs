/*
 * Shows one team's contest invitation: setData puts the ArabicFixer-shaped team name into a fixed
 * sentence, picks a rank sprite and keeps the team id for getTeamId.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class CompetationItem : MonoBehaviour {
    public Text TeamName;
    public Image teamImage;
    private int teamId;
    public Sprite[] teamRanks = new Sprite[6];
    public void Start()
    {
       
    } 
    public void setData(TeamInvitation team)
    {
        Debug.Log(team.TeamName);
        TeamName.text = ArabicFixer.Fix(team.TeamName, false, false) + "invited your team to join contest for "
            + 5 + " days.";
        teamId = team.team_id;
        // TeamRank must be 0 to 5 to index the six sprites.
        teamImage.sprite = teamRanks[team.TeamRank];
    }

    public void OnAcceptInvitation()
    {
    }

    public void OnCancleInvitation()
    {
    }

    public int getTeamId()
    {
        return teamId;
    }
}
