/*
 * Shows the team owner's screen: a header filled once at startup, four tabs including
 * Notifications, a delete-team panel, and a contest section that updateContest refreshes every
 * frame from UserManager.instance.currentContest. A running or accepted contest shows the end
 * countdown and the play button, disables the Notifications tab, and hides the invite and delete
 * buttons. An ended or undated contest, or no contest, restores them, and the ended case also
 * opens the report unless it was hidden. leaveChallengeClick posts a request to leave the contest
 * and only logs the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using ZalvoLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class TeamOwnerUI : MonoBehaviour
{
    public GameObject MyTeam;
    public GameObject OtherTeams;
    public GameObject Chat;
    public GameObject Notifications;
    public Button MyTeamButton, OtherTeamsButton, ChatButton, NotificationsButton;
    public Sprite Selected, NotSelected, disabled;
    public GameObject DeleteTeamView;

    public Text myTeamName;
    public Image myTeamRank;
    public Text myTeamMembers;
    public Sprite[] teamRanks = new Sprite[6];

    public Text myTeamContest;
    public Text myTeamContestTime;
    public GameObject myTeamContestGameObject;
    public GameObject ContestReportobj;
    public Button contestPlayButton;
    public Button leaveChallenge;
    public Button deleteTeamPlayButton;
    public Button inviteMembersButton;

    void Start()
    {
        // Same header as the member screen: the reshaped name plus id, members as current over
        // capacity, and the rank sprite chosen by team_rank_id, which must fall within teamRanks.
        myTeamName.text = ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_name, false, false) + "(ID:" + UserManager.instance.Team_Info.team.team_id + ")";
        if (ThemeManager.instance.isArabic())
        {
            myTeamMembers.text =
            ArabicFixer.Fix(UserManager.instance.Team_Info.team.team_members + "/" +
                           UserManager.instance.Team_Info.team.total_number_members + " عضو", false,
                false);
        }
        else
        {
            myTeamMembers.text = (UserManager.instance.Team_Info.team.team_members + "/" + UserManager.instance.Team_Info.team.total_number_members + " Members");
        }
        myTeamRank.sprite = teamRanks[UserManager.instance.Team_Info.team.team_rank_id];
        // The countdown panel starts hidden until updateContest below decides whether to show it.
        myTeamContestGameObject.gameObject.SetActive(false);
        MyTeamClick();
        updateContest();
    }

    void Update()
    {
        updateContest();
    }

    public void updateContest()
    {
        if (UserManager.instance.currentContest != null)
        {
            // Unlike the member screen, start_contest must also be non-empty, though only
            // created_at and end_contest are parsed. Both must match yyyy-MM-dd HH:mm:ss, or
            // ParseExact throws on every frame.
            if (!UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Ended") && UserManager.instance.currentContest.contest_data.created_at != string.Empty && UserManager.instance.currentContest.contest_data.end_contest != string.Empty && UserManager.instance.currentContest.contest_data.start_contest != string.Empty)
            {
                myTeamContest.gameObject.SetActive(true);
                myTeamContestGameObject.gameObject.SetActive(true);
                string strDateFormatString = "yyyy-MM-dd HH:mm:ss";
                DateTime createdDate = DateTime.ParseExact(UserManager.instance.currentContest.contest_data.created_at, strDateFormatString, System.Globalization.CultureInfo.InvariantCulture);
                // Parsed times have unspecified kind and are compared against DateTime.UtcNow, so
                // they count as UTC.
                DateTime EndDate = DateTime.ParseExact(UserManager.instance.currentContest.contest_data.end_contest, strDateFormatString, System.Globalization.CultureInfo.InvariantCulture);
                TimeSpan toStart = createdDate - DateTime.UtcNow;
                TimeSpan toEnd = EndDate - DateTime.UtcNow;
                string startText = toStart.Hours * -1 + "h:" + toStart.Minutes * -1 + "m:" + toStart.Seconds * -1 + "s";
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

                // Days appear as a prefix only when positive: 2 days 1 h 0 min 5 s gives "2 days,
                // 1h:0m:5s". Past the end time the parts go negative, for example "0h:-5m:-10s".
                string endText = toEnd.Hours + "h:" + toEnd.Minutes + "m:" + toEnd.Seconds + "s";
                if (toEnd.Days > 0)
                {
                    if (ThemeManager.instance.isArabic())
                    {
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
                // The opponent is the side that isn't the user's team: team 1 if team1_id differs
                // from user_team, otherwise team 2.
                if (UserManager.instance.currentContest.contest_data.team1_id != UserManager.instance.UserData.user_data.user_team)
                {
                    oppteamname = UserManager.instance.currentContest.contest_data.first_team_name;
                }
                else
                {
                    oppteamname = UserManager.instance.currentContest.contest_data.second_team_name;
                }
                // Re-enabled every frame so that only the running and accepted statuses keep it
                // disabled; other dated statuses leave it clickable.
                NotificationsButton.enabled = true ;
                if (UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Running") || UserManager.instance.currentContest.contest_data.team_constant_status.Equals("Accepted"))
                {
                    // A disabled Button ignores clicks. Because this runs each frame, it also
                    // reapplies the disabled sprite after a tab click has set it to NotSelected.
                    NotificationsButton.enabled = false;
                    NotificationsButton.image.sprite = disabled;
                    //Active play , active remaining time ltill end challenge
                    if (ThemeManager.instance.isArabic())
                    {
                        myTeamContest.text = ArabicFixer.Fix(("مسابقتك مع فريق " + oppteamname + "\n سوف تنتهي خلال"),
                            false, false);
                    }
                    else
                    {
                        // Only the opponent's name goes through ArabicFixer, so it renders inside
                        // the English text.
                        myTeamContest.text =
                            "Contest with " + ArabicFixer.Fix((oppteamname), false, false) + " will end at";
                    }

                    myTeamContestTime.text = endText;
                    myTeamContest.gameObject.SetActive(true);
                    myTeamContestGameObject.gameObject.SetActive(true);
                    contestPlayButton.gameObject.SetActive(true);
                    // Leave Challenge is turned on only for the team creator; for anyone else it
                    // keeps its previous state.
                    if (UserManager.instance.UserData.user_data.sebar_user_id == UserManager.instance.Team_Info.team.team_creator)
                    {
                        leaveChallenge.gameObject.SetActive(true);
                    }
                    // While a contest is running or accepted, the invite and delete buttons are
                    // hidden.
                    inviteMembersButton.gameObject.SetActive(false);
                    deleteTeamPlayButton.gameObject.SetActive(false);
                }
            }
            else
            {
                NotificationsButton.enabled = true;
                myTeamContest.gameObject.SetActive(false);
                myTeamContestGameObject.gameObject.SetActive(false);
                // The static flag from ContestReport.HideReport stops the report from reopening
                // each frame once it has been closed.
                if (!ContestReport.hidden)
                {
                    ContestReportobj.SetActive(true);
                }
                //result page here
                contestPlayButton.gameObject.SetActive(false);
                leaveChallenge.gameObject.SetActive(false);
                inviteMembersButton.gameObject.SetActive(true);
                deleteTeamPlayButton.gameObject.SetActive(true);
            }
        }
        else
        {
            // No contest: everything the running branch hid or disabled is restored, and there is
            // no report to show.
            NotificationsButton.enabled = true;
            myTeamContest.gameObject.SetActive(false);
            myTeamContestGameObject.gameObject.SetActive(false);
            leaveChallenge.gameObject.SetActive(false);
            contestPlayButton.gameObject.SetActive(false);
            inviteMembersButton.gameObject.SetActive(true);
            deleteTeamPlayButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each tab handler selects its button, gives it the Selected sprite and the other three
    /// NotSelected, then shows its panel.
    /// </summary>
    public void MyTeamClick()
    {
        MyTeamButton.Select();
        MyTeamButton.image.sprite = Selected;
        OtherTeamsButton.image.sprite = NotSelected;
        ChatButton.image.sprite = NotSelected;
        NotificationsButton.image.sprite = NotSelected;
        ShowMyTeam();
    }

    public void OtherTeamsClick()
    {
        OtherTeamsButton.Select();
        OtherTeamsButton.image.sprite = Selected;
        MyTeamButton.image.sprite = NotSelected;
        ChatButton.image.sprite = NotSelected;
        NotificationsButton.image.sprite = NotSelected;
        ShowOtherTeams();
    }

    public void ChatClick()
    {
        ChatButton.Select();
        MyTeamButton.image.sprite = NotSelected;
        OtherTeamsButton.image.sprite = NotSelected;
        ChatButton.image.sprite = Selected;
        NotificationsButton.image.sprite = NotSelected;
        ShowChat();
    }
    public void leaveChallengeClick()
    {
        // Runs as a coroutine so the request does not block the frame; if this object is disabled
        // before the request completes, the coroutine stops.
        StartCoroutine(leaveChallengeRo());
    }

    private IEnumerator leaveChallengeRo()
    {
        WWWForm form = new WWWForm();

        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        // The contest is identified by the current contest's team_constant_id.
        form.AddField("contestid", UserManager.instance.currentContest.contest_data.team_constant_id);


        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
        // Yields until the request completes.
        yield return www.Send();
        // isNetworkError covers connection failures only; HTTP error statuses reach the else
        // branch, where their body is logged. Nothing here changes currentContest, so
        // updateContest keeps showing the contest while it is unchanged.
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("UserLoginWithToken: User Status " + www.downloadHandler.text);
        }
        // Dispose releases the request's native resources once the response has been read.
        www.Dispose();
    }

    public void NotificationsClick()
    {
        NotificationsButton.Select();
        MyTeamButton.image.sprite = NotSelected;
        OtherTeamsButton.image.sprite = NotSelected;
        ChatButton.image.sprite = NotSelected;
        NotificationsButton.image.sprite = Selected;
        ShowNotifications();
    }

    /// <summary>
    /// Each Show method turns on one of the four panels and turns off the other three.
    /// </summary>
    private void ShowMyTeam()
    {
        MyTeam.SetActive(true);
        OtherTeams.SetActive(false);
        Chat.SetActive(false);
        Notifications.SetActive(false);

    }

    private void ShowOtherTeams()
    {
        MyTeam.SetActive(false);
        OtherTeams.SetActive(true);
        Chat.SetActive(false);
        Notifications.SetActive(false);

    }

    private void ShowChat()
    {
        MyTeam.SetActive(false);
        OtherTeams.SetActive(false);
        Chat.SetActive(true);
        Notifications.SetActive(false);

    }

    private void ShowNotifications()
    {
        MyTeam.SetActive(false);
        OtherTeams.SetActive(false);
        Chat.SetActive(false);
        Notifications.SetActive(true);
    }

    /// <summary>
    /// These two methods only open or close the delete panel.
    /// </summary>
    public void HideDeleteView()
    {
        DeleteTeamView.SetActive(false);
    }

    public void ShowDeleteTeamView()
    {
        DeleteTeamView.SetActive(true);
    }
}
