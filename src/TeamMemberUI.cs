/*
 * Shows a team member's screen: a team header filled once at startup, three tabs, a leave panel,
 * and a contest section that updateContest refreshes every frame from
 * UserManager.instance.currentContest. A running or accepted contest shows the end countdown and
 * the play button and hides leave. An ended or undated contest hides the countdown, opens the
 * contest report unless it was hidden, and shows leave. No contest shows leave only, and Arabic
 * text goes through ArabicFixer.
 */
using System;
using ArabicSupport;
using ZalvoLia;
using UnityEngine;
using UnityEngine.UI;

public class TeamMemberUI : MonoBehaviour
{
    public GameObject MyTeam;
    public GameObject OtherTeams;
    public GameObject Chat;
    public Button MyTeamButton, OtherTeamsButton, ChatButton;
    public Sprite Selected, NotSelected;
    public GameObject LeaveView;

    public Text myTeamName;
    public Image myTeamRank;
    public Text myTeamMembers;
    public Sprite[] teamRanks = new Sprite[6];

    public Button contestPlayButton;
    public Button leaveTeamButton;

    public Text myTeamContest;
    public Text myTeamContestTime;
    public GameObject myTeamContestGameObject;
    public GameObject ContestReportobj;

    void Start()
    {
        // The team name is reshaped by ArabicFixer and then the numeric id is appended, for
        // example "Name(ID:42)".
        myTeamName.text = ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_name, false, false) + "(ID:" + UserManager.instance.Team_Info.team.team_id + ")";
        if (ThemeManager.instance.isArabic())
        {
            // Members show as current over capacity; for example, 3 of 10 gives "3/10 Members", or
            // the Arabic suffix in Arabic mode.
            myTeamMembers.text =
            ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_members + "/" +
                           UserManager.instance.Team_Info.team.total_number_members + " عضو", false,
                false);
        }
        else
        {
            myTeamMembers.text = (UserManager.instance.Team_Info.team.team_members + "/" + UserManager.instance.Team_Info.team.total_number_members + " Members");
        }
        // team_rank_id indexes teamRanks directly, so it must fall within the array the inspector
        // assigns; the default size of 6 allows 0 to 5.
        myTeamRank.sprite = teamRanks[UserManager.instance.Team_Info.team.team_rank_id];
        MyTeamClick();
        updateContest();
    }

    void Update()
    {
        // Calling this every frame keeps the countdown current and reacts as soon as
        // currentContest changes.
        updateContest();
    }

    public void updateContest()
    {
        if (UserManager.instance.currentContest != null)
        {
            // An empty created_at or end_contest means no contest. Both date strings must match
            // yyyy-MM-dd HH:mm:ss or ParseExact throws, and that happens every frame.
            if (!UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Ended") && UserManager.instance.currentContest.contest_data.created_at != string.Empty && UserManager.instance.currentContest.contest_data.end_contest != string.Empty)
            {
                myTeamContest.gameObject.SetActive(true);
                myTeamContestGameObject.gameObject.SetActive(true);
                string strDateFormatString = "yyyy-MM-dd HH:mm:ss";
                // ParseExact returns a time of unspecified kind and subtraction ignores Kind, so
                // these server times are read as UTC against DateTime.UtcNow.
                DateTime createdDate = DateTime.ParseExact(UserManager.instance.currentContest.contest_data.created_at, strDateFormatString, System.Globalization.CultureInfo.InvariantCulture);
                DateTime EndDate = DateTime.ParseExact(UserManager.instance.currentContest.contest_data.end_contest, strDateFormatString, System.Globalization.CultureInfo.InvariantCulture);
                TimeSpan toStart = createdDate - DateTime.UtcNow;
                TimeSpan toEnd = EndDate - DateTime.UtcNow;
                string startText = toStart.Hours + "h:" + toStart.Minutes + "m:" + toStart.Seconds + "s";
                if (toStart.Days > 0)
                {
                    if (ThemeManager.instance.isArabic())
                    {
                        startText = ArabicFixer.Fix((toStart.Days + " يوم, " + startText), false,
                            false);
                    }
                    else if (toStart.Days == 1)
                    {
                        startText = (toStart.Days + " day, " + startText);
                    }
                    else
                    {
                        startText = (toStart.Days + " days, " + startText);
                    }
                }

                // Only the span's components are printed, with days as a prefix when positive: 1
                // day 2 h 3 min 4 s gives "1 day, 2h:3m:4s", and 3 days gives "3 days, ...". Past
                // the end time the parts turn negative and Days is never positive, so 5 min 10 s
                // late shows "0h:-5m:-10s".
                string endText = toEnd.Hours + "h:" + toEnd.Minutes + "m:" + toEnd.Seconds + "s";
                if (toEnd.Days > 0)
                {
                    if (ThemeManager.instance.isArabic())
                    {
                        // Arabic mode uses one day word for every count; only English chooses
                        // between day and days.
                        endText = ArabicFixer.Fix((toEnd.Days + " يوم, " + endText), false,
                            false);
                    }
                    else if (toEnd.Days == 1)
                    {
                        endText = (toEnd.Days + " day, " + endText);
                    }
                    else
                    {
                        endText = (toEnd.Days + " days, " + endText);
                    }
                }
                string oppteamname = string.Empty;
                // The opponent is whichever side is not the user's team: if team1_id differs from
                // user_team, team 1 is the opponent, otherwise team 2.
                if (UserManager.instance.currentContest.contest_data.team1_id != UserManager.instance.UserData.user_data.user_team)
                {
                    oppteamname = UserManager.instance.currentContest.contest_data.first_team_name;
                }
                else
                {
                    oppteamname = UserManager.instance.currentContest.contest_data.second_team_name;
                }

                // Any other status with dates still shows the panels activated above, but the
                // texts and both buttons keep what an earlier call set.
                if (UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Running") || UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Accepted"))
                {
                    // These logs run every frame while the contest is running or accepted.
                    Debug.Log("status: Running");
                    //Active play , active remaining time ltill end challenge
                    if (ThemeManager.instance.isArabic())
                    {
                        myTeamContest.text = ArabicFixer.Fix(("مسابقتك مع فريق " + oppteamname + "\n سوف تنتهي خلال"),
                            false, false);
                    }
                    else
                    {
                        // Only the opponent's name goes through ArabicFixer, so an Arabic team
                        // name renders inside the English sentence.
                        myTeamContest.text =
                            "Contest with " + ArabicFixer.Fix((oppteamname), false, false) + " will end at";
                    }

                    myTeamContestTime.text = endText;
                    myTeamContest.gameObject.SetActive(true);
                    myTeamContestGameObject.gameObject.SetActive(true);

                    Debug.Log("status: Running + play active");
                    contestPlayButton.gameObject.SetActive(true);
                    leaveTeamButton.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("status: else2 " + UserManager.instance.currentContest.contest_data.team_constant_status);
                myTeamContest.gameObject.SetActive(false);
                myTeamContestGameObject.gameObject.SetActive(false);
                Debug.Log("status: else2 " + UserManager.instance.currentContest.contest_data.team_constant_status + " play not active");
                // Because this runs each frame, the static flag set by ContestReport.HideReport is
                // what keeps the report from reopening right after it is closed.
                if (!ContestReport.hidden)
                {
                    ContestReportobj.SetActive(true);
                }
                //result page here
                contestPlayButton.gameObject.SetActive(false);
                leaveTeamButton.gameObject.SetActive(true);
            }
        }
        else
        {
            // No contest: hide the countdown and the play button, and allow leaving.
            myTeamContest.gameObject.SetActive(false);
            myTeamContestGameObject.gameObject.SetActive(false);
            contestPlayButton.gameObject.SetActive(false);
            leaveTeamButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The tab handlers follow the same pattern as BeginnerUI's, with Chat in place of
    /// Notifications and no sub-panels to hide.
    /// </summary>
    public void MyTeamClick()
    {
        MyTeamButton.Select();
        MyTeamButton.image.sprite = Selected;
        OtherTeamsButton.image.sprite = NotSelected;
        ChatButton.image.sprite = NotSelected;
        ShowMyTeam();
    }

    public void OtherTeamsClick()
    {
        OtherTeamsButton.Select();
        MyTeamButton.image.sprite = NotSelected;
        OtherTeamsButton.image.sprite = Selected;
        ChatButton.image.sprite = NotSelected;
        ShowOtherTeams();
    }

    public void ChatClick()
    {
        ChatButton.Select();
        MyTeamButton.image.sprite = NotSelected;
        OtherTeamsButton.image.sprite = NotSelected;
        ChatButton.image.sprite = Selected;
        ShowChat();
    }

    /// <summary>
    /// Each Show method turns on one of the three panels and turns off the other two.
    /// </summary>
    private void ShowMyTeam()
    {
        MyTeam.SetActive(true);
        OtherTeams.SetActive(false);
        Chat.SetActive(false);

    }

    private void ShowOtherTeams()
    {
        OtherTeams.SetActive(true);
        MyTeam.SetActive(false);
        Chat.SetActive(false);

    }

    private void ShowChat()
    {
        Chat.SetActive(true);
        MyTeam.SetActive(false);
        OtherTeams.SetActive(false);

    }

    /// <summary>
    /// Opens or closes the leave panel only; nothing else changes here.
    /// </summary>
    public void ShowLeaveView()
    {
        LeaveView.SetActive(true);
    }

    public void HideLeaveView()
    {
        LeaveView.SetActive(false);
    }
}
