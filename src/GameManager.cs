/*
 * Runs the main menu scene. Start restores lives and theme data, then hides every canvas. Public
 * handlers open and close canvases, pass invitations and contest actions to chatManager, and load
 * the play scene. Invitation, waiting and start countdowns are one-second coroutines kept in
 * fields so each can be stopped on its own. Update redraws coins, lives and the chat button every
 * frame, and polls notifications every 120 frames. The leaderboard asks the server for the top
 * players in batches that grow by 50 and caches one page of row objects per fetch.
 */
using AssemblyCSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using ZalvoLia;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    public GameObject InviteUsersCanvas;
    public GameObject AcceptContest;
    public GameObject LeaveContest;
    public GameObject memberJoin;
    public GameObject StartGame;
    public GameObject invitationCounter;
    public Text invitationCounterTXTs;
    public GameObject WaitOtherPlayer;
    public GameObject TeamsCanvas;
    public GameObject LeaderboardCanvas;
    public GameObject PlayingCanvas;
    public GameObject TeamMemberCanvas;
    public GameObject AchievmentsCanvas;
    public GameObject InvitationCanvas;
    public GameObject DeclinedCanvas;
    public GameObject waitingCanvas;
    public GameObject SettingsCanvas;
    public GameObject StoreCanvas;
    public GameObject NewsCanvas;
    public GameObject OnlinePlayersCanvas;
    public GameObject ChatCanvas;
    public GameObject PlayingLevelsCanvas;
    public GameObject CashText;
    public GameObject ExpPercentageText;
    public GameObject Badge;
    public GameObject LodingBar;
    public GameObject GlobalScrollView;
    public GameObject ProfileCanvas;
    public GameObject ExitCanvas;
    public GameObject ExitCanvasMessage;
    public GameObject LoginCanvas;
    public Text memberJoinTxt;
    public Text LeaveContestTxt;
    public Text StartGameTxt;
    public Text acceptChallegTxt;
    public Text InviterName;
    public Text inviteCounter;
    public Text declinedName;
    public Text waitingcounter;
    public Text waitingName;
    public Text ExpPointsText;
    public Button WaitingDone;
    /// <summary>
    /// One sprite per rank; FillThemeData indexes this array by user_rank, so it needs an entry for
    /// every rank the server can send.
    /// </summary>
    public Sprite[] Badges;
    public Button GlobalButton;
    public Button FriendsButton;
    public Sprite selected_global;
    public Sprite unselected_global;
    public Sprite selected_friends;
    public Sprite unselected_friends;
    /// <summary>
    /// One object per life. The redraw loops count down from index 4, so this array needs at least
    /// five entries.
    /// </summary>
    public GameObject[] lifesImages;
    public Image ExpPointsImage;
    public Image ExpLimit;

    public LeaderBoardScrollView leaderBoardScrollView;
    public ChatScrollView chatScrollView;

    public ChatManager chatManager;

    public GameObject chatButton;

    public GameObject popupInstance;

    public Text messageInstance;

    public static int teamid;

    const int MinOpponents = 1;
    const int MaxOpponents = 1;

    /// <summary>
    /// Counts frames, not seconds. Update adds one each frame and polls notifications when it is a
    /// multiple of 120.
    /// </summary>
    public int invitationTimer = 0;

    private AudioSource myaudio;

    /// <summary>
    /// The invitation last shown by ShowInvitationScreen. acceptInvitation and declineInvitation
    /// answer this message.
    /// </summary>
    private Message invitationMessage;

    // The countdown that drives the screen now, and the waiting and invitation ones, kept so that
    // each is stopped alone: the screen's requests run on this object too.
    private IEnumerator countdown, waitingCountdown, invitationCountdown;

    [Header("LEADERBOARD ATTRIBUTES")]

    public GameObject rankedPlayerPrefab;
    public GameObject leaderboardCanvas;
    public Text pageNumber;
    public Button previousBtn;
    public Button nextBtn;

    /// <summary>
    /// Total number of players asked of the server. It grows by limitPerPage for each new page and
    /// drops back by the same amount when a fetch fails. Page n therefore needs n * 50 players.
    /// </summary>
    private int limitPerRequest;


    private Transform scrollView;

    /// <summary>
    /// One list of row objects per fetched page, indexed as page number minus one. Pages are only
    /// ever appended, one per successful fetch, which is what the page-count checks rely on.
    /// </summary>
    private List<List<GameObject>> pages;
    private List<GameObject> players;
    public GameObject loading;

    private UnityWebRequest www;
    /// <summary>
    /// Stays 0 until a reply shorter than the request marks the current page as the final one.
    /// </summary>
    private int lastPage;

    private int limitPerPage = 50;
    private int currentPage = 1;

    /// <summary>
    /// Every readable name seen so far, across all pages. nameTempFix draws a random replacement
    /// from this list. It is never cleared.
    /// </summary>
    List<string> namesFix = new List<string>();

    public Camera CM;
    // Use this for initialization
    void Start()
    {
        // Start must set the lives and last-login preferences before FillThemeData runs.
        // FillThemeData parses the stored time with long.Parse, which would fail on a missing key.
        ContestReport.hidden = false;
        myaudio = GetComponent<AudioSource>();

        // A positive "update" flag triggers a single refresh of the current contest. The flag is
        // then reset to 0, so the next Start skips it.
        if (PlayerPrefs.HasKey("update") && PlayerPrefs.GetInt("update") > 0)
        {
            chatManager.UpdateContestData(UserManager.instance.currentContest.contest_data.team_constant_id + string.Empty);
            PlayerPrefs.SetInt("update", 0);
        }

        // First run only: the player starts with the full five lives.
        if (!PlayerPrefs.HasKey("p_lifes"))
        {
            PlayerPrefs.SetInt("p_lifes", 5);
            PlayerPrefs.Save();
        }

        // Seeds the clock that life regeneration measures from. It is only written here when
        // absent, and later only when lives actually change.
        if (!PlayerPrefs.HasKey(Constants.PLAYER_LAST_LOGIN))
        {
            PlayerPrefs.SetString(Constants.PLAYER_LAST_LOGIN, string.Empty+Constants.GetCurrentMilli());
            PlayerPrefs.Save();
        }

        if (UserManager.instance != null)
        {
            FillThemeData();
        }

        UserManager.instance.loadTeam();

        // Every canvas starts hidden. The handlers below open only the one the user asks for.
        TeamsCanvas.SetActive(false);
        LeaderboardCanvas.SetActive(false);
        AchievmentsCanvas.SetActive(false);
        PlayingCanvas.SetActive(false);
        InvitationCanvas.SetActive(false);
        SettingsCanvas.SetActive(false);
        StoreCanvas.SetActive(false);
        NewsCanvas.SetActive(false);
        ChatCanvas.SetActive(false);
        PlayingLevelsCanvas.SetActive(false);
        OnlinePlayersCanvas.SetActive(false);
        InviteUsersCanvas.SetActive(false);
        DeclinedCanvas.SetActive(false);
        waitingCanvas.SetActive(false);
        ExitCanvas.SetActive(false);
        ProfileCanvas.SetActive(false);
        if (LoginCanvas != null)
        {
            LoginCanvas.SetActive(false);
        }
    }


    public void showPleaseLogin()
    {
        LoginCanvas.SetActive(true);
    }
    public void hidePleaseLogin()
    {
        LoginCanvas.SetActive(false);
    }

    /// <summary>
    /// Logs out and returns to the login scene. It disconnects chat, clears the stored login type
    /// and token, resets lives to 5 and clears the static chat history. UserManager.instance is set
    /// to null at once because Destroy only takes effect at the end of the frame.
    /// </summary>
    public void goToLoginScreen()
    {
        if (chatManager != null)
        {
            chatManager.disconnectAppWarpClient();
        }
        PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
        PlayerPrefs.SetString(Constants.PLAYER_TOKEN, null);
        PlayerPrefs.SetInt("p_lifes", 5);
        PlayerPrefs.Save();
        ChatScrollView.messages.Clear(); // the next user does not see this one's team chat
        Destroy(UserManager.instance.gameObject);
        UserManager.instance = null;
        SceneManager.LoadScene("LoginSceneiOS");
    }

    /// <summary>
    /// Logs out like goToLoginScreen, but leaves the stored lives and the chat history untouched.
    /// </summary>
    public void HideExitCanvas()
    {
        if (chatManager != null)
        {
            chatManager.myWarpClient.Disconnect();
        }
        PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
        PlayerPrefs.Save();

        PlayerPrefs.SetString(Constants.PLAYER_TOKEN, null);
        PlayerPrefs.Save();

        Destroy(UserManager.instance.gameObject);
        UserManager.instance = null;
        SceneManager.LoadScene("LoginSceneiOS");
    }

    public void getTeamMembers()
    {
        TeamsCanvas.SetActive(false);
        TeamMemberCanvas.SetActive(true);
    }

    public void CloseExitCanvas()
    {
        ExitCanvas.SetActive(false);
    }

    public void ExitApp()
    {
        // The message is activated before Application.Quit, which does not exit inside the editor,
        // so the message stays visible there.
        ExitCanvasMessage.SetActive(true);
        Application.Quit();
    }

    public void SendTeamChatMessage()
    {
        chatManager.sendTeamMessage();
    }

    /// <summary>
    /// Posts the message with the stored token and only logs the server reply. The request is
    /// disposed on both paths.
    /// </summary>
    IEnumerator SendTeamChat(string message)
    {

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("massage", message);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_TEAM_CHAT, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("SendTeamChat result " + www.downloadHandler.text);
        }
        www.Dispose();
    }

    public void HideOnlinePlayersCanvas()
    {
        OnlinePlayersCanvas.SetActive(false);
    }

    public void HideTeamMemberCanvas()
    {
        TeamMemberCanvas.SetActive(false);
    }

    public void OnMultiPlayer()
    {
        PlayingCanvas.SetActive(false);
        OnlinePlayersCanvas.SetActive(true);
    }

    /// <summary>
    /// First of two steps. chatManager creates the room, and
    /// SendInvitationAndWaitAfterCreatingRoomId sends the invitation once a room id exists.
    /// </summary>
    public void SendInvitationAndWait(int contest)
    {
        chatManager.CreateRoomToPlay(contest);
    }

    public void SendInvitationAndWaitAfterCreatingRoomId()
    {
        // Takes the contest from the "contest" preference, not from a parameter, so that
        // preference must be stored before this step runs.
        chatManager.sendInvitationToPlay(PlayerPrefs.GetInt("contest"));

        OnlinePlayersCanvas.SetActive(false);

        // Multiplayer mode is set and currentRoom cleared here, on the inviting side.
        // acceptInvitation does the same on the receiving side.
        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Multiplayer;
        UserManager.instance.currentRoom = null;
    }

    public void LoadGameScene()
    {
        // The chat client is disconnected before the scene change. onEasy, onMedium and onHard do
        // the same.
        chatManager.disconnectAppWarpClient();
        SceneManager.LoadScene(ThemeManager.instance.getPlaySceneName());
    }

    public void ShowSettingsScreen()
    {
        // The click sound plays only when getSoundEffects returns 0. The same check guards the
        // sound in every other screen handler below.
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        SettingsCanvas.SetActive(true);
    }

    public void HideSettingsScreen()
    {
        SettingsCanvas.SetActive(false);
    }

    public void ShowChatScreen()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        ChatCanvas.SetActive(true);
    }

    public void ShareGame()
    {
        NativeShare share = new NativeShare()
                    .SetText("https://play.google.com/store/apps/details?id=com.talritro.zalvolia")
                    .SetTitle("Play ZalvoLia now!");
        share.Share();
    }

    public void HideChatScreen()
    {
        ChatCanvas.SetActive(false);
    }

    public void ShowNewsScreen()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        NewsCanvas.SetActive(true);
    }

    public void HideNewsScreen()
    {
        NewsCanvas.SetActive(false);
    }

    public void ShowStoreScreen()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        StoreCanvas.SetActive(true);
    }

    public void HideStoreScreen()
    {
        StoreCanvas.SetActive(false);
    }

    public void ShowInvitationScreen(Message message)
    {
        // Stored so that acceptInvitation and declineInvitation can answer this sender and room
        // later.
        invitationMessage = message;
        if (ThemeManager.instance.isArabic())
        {
            InviterName.text = ArabicFixer.Fix(message.sender_user_name + " يدعوك للعب", false, false);
            InviterName.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            InviterName.text = message.sender_user_name + " invites you to play";
            InviterName.font = ThemeManager.instance.englishFont;
        }
        // StopCountdown ends any other countdown running on this object, so only one counter
        // drives the screen at a time.
        StopCountdown(countdown);
        // The same enumerator goes into both fields. StopCountdown(countdown) and
        // StopCountdown(invitationCountdown) can then each stop it.
        StartCoroutine(countdown = invitationCountdown = decreaseInvitationCounter());
        InvitationCanvas.SetActive(true);
    }

    /// <summary>
    /// Shows c down to 0, one number per second, and then loads the play scene. For example, c = 3
    /// shows 3, 2, 1, 0 and loads after about four seconds.
    /// </summary>
    public void ShowStartGameScreen(int c)
    {
        StopCountdown(countdown);
        StartCoroutine(countdown = decreaseStartingCounter(c));

    }

    IEnumerator decreaseStartingCounter(int counter)
    {
        StartGame.SetActive(true);
        // The loop includes 0, so there are counter + 1 one-second waits before the scene loads.
        while (counter >= 0)
        {
            StartGameTxt.text = counter+ string.Empty;
            yield return new WaitForSeconds(1);
            counter--;
        }
        LoadGameScene();
    }

    /// <summary>
    /// Shows that the named team accepted a contest. No countdown is involved, and the text is laid
    /// out for Arabic when the theme asks for it.
    /// </summary>
    public void ShowAcceptaneContestInvitation(Message message)
    {

        if (ThemeManager.instance.isArabic())
        {
            acceptChallegTxt.text = ArabicFixer.Fix(" فريق " + message.sender_user_name+"  قبل التحدى ", false, false);
            acceptChallegTxt.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            acceptChallegTxt.text = message.sender_user_name + "Team Accepts Challenge";
            acceptChallegTxt.font = ThemeManager.instance.englishFont;
        }
        AcceptContest.SetActive(true);

    }

    public void ShowLeaveContest(Message message)
    {
        if (ThemeManager.instance.isArabic())
        {
            LeaveContestTxt.text = ArabicFixer.Fix(" فريق " + message.sender_user_name + "  غادر المنافسة ", false, false);
            LeaveContestTxt.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            LeaveContestTxt.text = message.sender_user_name + "Team Leaves Challenge";
            LeaveContestTxt.font = ThemeManager.instance.englishFont;
        }
        LeaveContest.SetActive(true);
    }

    public void ShowMemberJoinTeam(Message message)
    {
        if (ThemeManager.instance.isArabic())
        {
            memberJoinTxt.text = ArabicFixer.Fix( message.sender_user_name +" انضم للفريق " , false, false);
            memberJoinTxt.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            memberJoinTxt.text = message.sender_user_name+ "joined the team";
            memberJoinTxt.font = ThemeManager.instance.englishFont;
        }
        memberJoin.SetActive(true);
    }

    /// <summary>
    /// A decline ends the wait: the waiting countdown is stopped and its canvas swapped for the
    /// declined one. Without that stop, the waiting countdown would later overwrite the text with
    /// its timeout message.
    /// </summary>
    public void ShowDeclineScreen(Message message)
    {

        if (ThemeManager.instance.isArabic())
        {
            declinedName.text = ArabicFixer.Fix(message.sender_user_name + "رفض اللعب", false, false);
            declinedName.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            declinedName.text = message.sender_user_name + " declined your invitaton";
            declinedName.font = ThemeManager.instance.englishFont;
        }

        StopCountdown(waitingCountdown);
        waitingCanvas.SetActive(false);
        DeclinedCanvas.SetActive(true);
    }

    /// <summary>
    /// Shows who is being waited for and starts a 20-second reply countdown. This replaces whatever
    /// countdown was running before.
    /// </summary>
    public void ShowWaitingUserScreen(OnlineUser opponent)
    {

        if (ThemeManager.instance.isArabic())
        {
            waitingName.text = ArabicFixer.Fix(opponent.sebar_user_name + ":"+ opponent.sebar_user_id +"انتظر رد ", false, false);
            waitingName.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            waitingName.text = " Waiting for " + opponent.sebar_user_name + ":" + opponent.sebar_user_id + " response";
            waitingName.font = ThemeManager.instance.englishFont;
        }

        waitingCanvas.SetActive(true);

        StopCountdown(countdown);

        StartCoroutine(countdown = waitingCountdown = decreaseWaitingCounter());
    }

    /// <summary>
    /// Counts 20 down to 0, 21 seconds in all. If nothing stops it first, it shows the timeout text
    /// and reveals the WaitingDone button so the player can dismiss the screen.
    /// </summary>
    IEnumerator decreaseWaitingCounter()
    {
        int counter = 20;

        waitingcounter.text = 0 + string.Empty;

        while (counter >= 0)
        {
            waitingcounter.text = counter + string.Empty;
            yield return new WaitForSeconds(1);

            counter--;
        }

        if (ThemeManager.instance.isArabic())
        {
            waitingName.text = ArabicFixer.Fix("لم يتم الرد", false, false);
            waitingName.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            waitingName.text = "No response";
            waitingName.font = ThemeManager.instance.englishFont;
        }

        WaitingDone.gameObject.SetActive(true);
    }
    /// <summary>
    /// The room id is copied before the accept is sent, and the mode is set to Multiplayer. The
    /// invitation countdown is then stopped so its timeout cannot hide the screen or start a
    /// contest refresh later.
    /// </summary>
    public void acceptInvitation()
    {
        UserManager.instance.room_id = invitationMessage.room_id;
        Debug.Log("invited room to play at"+invitationMessage.room_id);
        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Multiplayer;
        UserManager.instance.currentRoom = null;

        chatManager.sendAcceptInvitation(invitationMessage);
        StopCountdown(invitationCountdown);
        InvitationCanvas.SetActive(false);
    }

    /// <summary>
    /// Gives the invited player 21 seconds (20 down to 0), shows the timeout text for 2 more, then
    /// hides the invitation. If a contest id is stored, it hands over to LoadContestDataCounter.
    /// </summary>
    IEnumerator decreaseInvitationCounter()
    {
        int counter = 20;
        while (counter >= 0)
        {
            inviteCounter.text = counter + string.Empty;
            yield return new WaitForSeconds(1);
            counter--;
        }

        if (ThemeManager.instance.isArabic())
        {
            InviterName.text = ArabicFixer.Fix("لم يتم الرد", false, false);
            InviterName.font = ThemeManager.instance.arabicFont;
        }
        else
        {
            InviterName.text = "No response";
            InviterName.font = ThemeManager.instance.englishFont;
        }
        yield return new WaitForSeconds(2);
        InvitationCanvas.SetActive(false);

        if (PlayerPrefs.GetInt("contest") > 0)
        {
            // Stored in countdown, so the next screen that calls StopCountdown(countdown) also
            // cancels this pending contest refresh.
            StartCoroutine(countdown = LoadContestDataCounter());
        }
    }

    /// <summary>
    /// StopCoroutine with an IEnumerator stops only the coroutine started from that same enumerator
    /// instance. A null field means nothing was started yet and is skipped.
    /// </summary>
    void StopCountdown(IEnumerator counter)
    {
        if (counter != null)
        {
            StopCoroutine(counter);
        }
    }

    /// <summary>
    /// Waits 11 one-second steps (10 down to 0) and then asks chatManager to refresh the current
    /// contest.
    /// </summary>
    IEnumerator LoadContestDataCounter()
    {
        int counter = 10;
        while (counter >= 0)
        {
            yield return new WaitForSeconds(1);
            counter--;
        }
        chatManager.UpdateContestData(UserManager.instance.currentContest.contest_data.team_constant_id + string.Empty);
    }

    public void declineInvitation()
    {
        chatManager.sendDeclineInvitation(invitationMessage);
        InvitationCanvas.SetActive(false);
    }

    public void sendAcceptChallenge(string teamid)
    {
        chatManager.AcceptChallenge(teamid);
        InvitationCanvas.SetActive(false);
    }

    public void closedeclineInvitation()
    {
        DeclinedCanvas.SetActive(false);
    }

    void Update()
    {

        invitationTimer++;

        // The team chat button appears only for players who belong to a team (user_team is not 0).
        if (UserManager.instance.UserData.user_data.user_team == 0)
        {
            chatButton.SetActive(false);
        }
        else
        {
            chatButton.SetActive(true);
        }


        if (UserManager.instance.UserData != null && UserManager.instance.UserData.user_data != null)
        {
            CashText.GetComponent<Text>().text = UserManager.instance.UserData.user_data.sebar_user_coins + "";
        }


        // Stored lives below zero are drawn as zero. The first loop shows one image per life and
        // the second hides the rest from the top. For example, 3 lives shows images 0 to 2 and
        // hides 4 and 3.
        int playerLifes = PlayerPrefs.GetInt("p_lifes");
        if (playerLifes <= 0)
        {
            playerLifes = 0;
        }

        for (int i = 0; i < playerLifes; i++)
        {
            lifesImages[i].SetActive(true);
        }

        for (int i = 5; i > playerLifes; i--)
        {
            lifesImages[i - 1].SetActive(false);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitCanvas.SetActive(true);
        }

        // Polls for notifications every 120 frames. Players without a team see the count of team
        // invitations. Players in a team see pending contest invitations, but only if they created
        // the team.
        if (invitationTimer % 120 == 0)
        {
            StartCoroutine(UserManager.instance.loadNoTeamNotifications());
            if (UserManager.instance.UserData.user_data.user_team == 0)
            {
                if (UserManager.instance.noTeamInvitations.Length > 0)
                {
                    invitationCounter.SetActive(true);
                    invitationCounterTXTs.text = UserManager.instance.noTeamInvitations.Length + string.Empty;
                }
                else
                {
                    invitationCounter.SetActive(false);
                }
            }
            else
            {
                if (UserManager.instance.teamContestInvitations.Length > 0 && UserManager.instance.Team_Info.team.team_creator == UserManager.instance.UserData.user_data.sebar_user_id)
                {
                    invitationCounter.SetActive(true);
                    invitationCounterTXTs.text = UserManager.instance.teamContestInvitations.Length + string.Empty;

                }
                else
                {
                    invitationCounter.SetActive(false);
                }
            }
        }
    }

    public void onExitClicked()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        ExitCanvas.SetActive(true);
    }

    /// <summary>
    /// Redraws coins, experience, rank badge and lives from UserManager's user data, applying life
    /// regeneration first. It is called from Start and again after an achievement reward replaces
    /// the user data.
    /// </summary>
    public void FillThemeData()
    {
        CashText.GetComponent<Text>().text = UserManager.instance.UserData.user_data.sebar_user_coins + "";
        ExpPointsText.text = UserManager.instance.UserData.user_data.sebar_user_ex_points + "";
        // Experience progress as a 0-1 fraction of the rank maximum. For example, 300 of 1200
        // points gives 0.25, shown as "25%", with the loading bar scaled to a quarter width.
        float percentage = UserManager.instance.UserData.user_data.sebar_user_ex_points * 1.0f / UserManager.instance.UserData.user_data.rank_max_ex_p * 1.0f;
        ExpPointsImage.fillAmount = percentage;
        ExpPercentageText.GetComponent<Text>().text = ((int)(percentage * 100)) + "%";
        Badge.GetComponent<Image>().sprite = Badges[UserManager.instance.UserData.user_data.user_rank];
        LodingBar.GetComponent<Image>().transform.localScale = new Vector3(percentage, 1f, 1f);
        Badge.SetActive(true);
        ExpLimit.fillAmount = percentage;
        Debug.Log("percentage " + percentage);
        ExpLimit.fillAmount = 1.5f;
        int playerLifes = PlayerPrefs.GetInt("p_lifes");
        // Regeneration is skipped when lives are exactly 5. Otherwise one life is added for every
        // four whole hours since the stored time, capped at 5. For example, 2 lives and 9 hours
        // elapsed gives 9 / 4 = 2, so 4 lives. The stored time moves to now only when lives
        // change, so shorter gaps keep adding up. The hours left over past a multiple of four are
        // dropped once a life is granted.
        if (playerLifes != 5)
        {
            long curentTime = Constants.GetCurrentMilli();
            long previousTime = long.Parse(PlayerPrefs.GetString(Constants.PLAYER_LAST_LOGIN));
            long diff = curentTime - previousTime;
            long diffs = diff / 1000;
            long diffm = diffs / 60;
            long diffh = diffm / 60;

            long newLifes = diffh / 4 + playerLifes;

            if(newLifes > 5)
            {
                newLifes = 5;
            }

            if (newLifes != playerLifes)
            {
                playerLifes = (int)newLifes;
                PlayerPrefs.SetInt("p_lifes", playerLifes);
                PlayerPrefs.SetString(Constants.PLAYER_LAST_LOGIN, string.Empty + curentTime);
                PlayerPrefs.Save();
            }
        }
        Debug.Log("lifes"+playerLifes);
        // All five images are shown first and the surplus is then hidden from the top, so the
        // icons match playerLifes even when it rose above the value drawn last time.
        for (int i = 0; i < 5; i++)
        {
            lifesImages[i].SetActive(true);
        }

        for (int i = 5; i > playerLifes; i--)
        {
            lifesImages[i - 1].SetActive(false);
        }
    }

    // Leader Board 

    public void hideLeaderBoard()
    {
        www.Dispose();
        leaderboardCanvas.SetActive(false);

        foreach (List<GameObject> page in pages) // iterate on each page on each playrers array
        {
            foreach (GameObject player in page) // destroy the player in the page
            {
                Destroy(player);
            }
        }

        pages.Clear(); // clear page after destroying players
        players.Clear();

        //reset button and page Index
        previousBtn.interactable = false;
        nextBtn.interactable = true;
        currentPage = 1;
        lastPage = 0;
        pageNumber.text = currentPage.ToString();
    }

    /// <summary>
    /// Opens the leaderboard from scratch: the request size is one page and the page cache starts
    /// empty before the first fetch.
    /// </summary>
    public void OnShowLeaderBoard()
    {
        leaderboardCanvas.SetActive(true);
        limitPerRequest = limitPerPage;
        pages = new List<List<GameObject>>(); //empty list of pages

        StartCoroutine(getLeaderboard(limitPerRequest));

    }

    /// <summary>
    /// Fetches the top limitPerRequest players. On success, listLeaderBoard turns the newest 50
    /// into one new page. The parameter has the same name as the field, and listLeaderBoard reads
    /// the field, so the two must match when this starts.
    /// </summary>
    IEnumerator getLeaderboard(int limitPerRequest)
    {
        loading.SetActive(true);

        // enabled is used as a lock while a request is in flight, separate from interactable,
        // which tracks whether a previous or next page exists. Both buttons are re-enabled when
        // the page is built or the fetch fails.
        if (previousBtn.interactable)
        {
            previousBtn.enabled = false;
        }

        if (nextBtn.interactable)
        {
            nextBtn.enabled = false;
        }

        // The request is built and sent only after the current frame ends.
        yield return new WaitForEndOfFrame();
        Debug.Log("send");
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("limit", limitPerRequest);


        www = UnityWebRequest.Post(Constants.TOP_PLAYERS, form);
        yield return www.SendWebRequest();

        if (www.isNetworkError)
        {
            Debug.Log("network error");
        }
        else
        {
            GlobalLeaderboard leaderboard = JsonUtility.FromJson<GlobalLeaderboard>(www.downloadHandler.text.ToString());
            if (leaderboard.status == 0)
            {
                // A reply with fewer players than asked for means the list has ended. For example,
                // asking for 150 and getting 120 makes this page the last one and disables Next.
                if (leaderboard.top_players.Count != limitPerRequest) // nomore item to fetch
                {
                    nextBtn.interactable = false;
                    lastPage = currentPage;
                }
                listLeaderBoard(leaderboard);

            }
            else
            {
                Debug.Log("Prsing Error");
            }

        }
        www.Dispose();

        // A failed request adds no page: the loading ends, the buttons come back and a page
        // asked for by nextPage is given up, so the page shown before stays.
        if (pages.Count < currentPage)
        {
            loading.SetActive(false);
            previousBtn.enabled = true;
            nextBtn.enabled = true;
            if (currentPage > 1)
            {
                this.limitPerRequest -= limitPerPage;
                pageNumber.text = (--currentPage).ToString();
                previousBtn.interactable = currentPage > 1;
                showChachedPage();
            }
        }
    }

    /// <summary>
    /// A name containing "???" is swapped for a random name already seen, when there is one;
    /// otherwise it is kept as it is. Every other name is recorded for later swaps, duplicates
    /// included.
    /// </summary>
    string nameTempFix(string name)
    {
        if (name.Contains("???"))
        {
            if (namesFix.Count > 0)
            {
                name = namesFix[UnityEngine.Random.Range(0, namesFix.Count)];
            }
        }
        else
        {
            namesFix.Add(name);
        }

        return name;
    }

    /// <summary>
    /// Builds one page of rows from the newest slice of the reply and appends it to pages. It also
    /// moves the scroll view back to the top.
    /// </summary>
    public void listLeaderBoard(GlobalLeaderboard leaderboard)
    {

        players = new List<GameObject>();

        scrollView = leaderboardCanvas.GetComponentInChildren<ContentSizeFitter>().transform;
        resetScrollViewPosition(); // every time you call this funcition you move back to the start of the page


        // The slice starts one page below the requested total. For page 3, limitPerRequest is 150,
        // so rows come from index 100 up to the reply's count. The loop has no increment clause:
        // the rank label's ++i both advances the loop and numbers the rows from 1, so index 100 is
        // shown as "101.".
        for (int i = (limitPerRequest - limitPerPage); i < leaderboard.top_players.Count; )
        {
            string name = leaderboard.top_players[i].sebar_user_name;
            name = nameTempFix(name);
            GameObject player = Instantiate(rankedPlayerPrefab, scrollView);
            player.transform.GetChild(0).Find("Name").GetComponent<Text>().text = name;
            player.transform.GetChild(0).Find("Coins").GetComponentInChildren<Text>().text = leaderboard.top_players[i].sebar_user_ex_points + " xp";
            player.transform.GetChild(0).Find("Rank").GetComponent<Text>().text = (++i) + ".";
            player.SetActive(true);
            players.Add(player);
        }

        // Creates five copies of the row prefab at this object's position and destroys each one in
        // the same pass. Nothing is added to the page.
        int cont = 0;
        for (int i = 0; i < 5; i++)
        {
            GameObject item = Instantiate(rankedPlayerPrefab, transform.position, transform.rotation);
            Vector2 p = item.transform.position;
            p.y += (cont);
            cont += cont;
            item.transform.position = p;
            // No page keeps these rows, so none is left behind.
            Destroy(item);
        }

        // The page number is its position in this list. nextPage, previousPage and showChachedPage
        // all index pages with currentPage - 1.
        pages.Add(players); // add page to pages array
        loading.SetActive(false);

        previousBtn.enabled = true;
        nextBtn.enabled = true;

    }

    void resetScrollViewPosition() // back to the start of the page
    {
        // Sets the world-space y of the content object's RectTransform to 0. x and z are
        // unchanged.
        Vector3 position = scrollView.GetComponent<RectTransform>().position;
        position.y = 0.0f;
        scrollView.GetComponent<RectTransform>().position = position;
    }

    /// <summary>
    /// Hides the current rows and advances the page number. It shows the cached page if one exists;
    /// otherwise it grows the request by one page and fetches. If that fetch fails, getLeaderboard
    /// moves back to the previous page.
    /// </summary>
    public void nextPage()
    {
        hideCurrentPage();
        resetScrollViewPosition();
        pageNumber.text = (++currentPage).ToString();

        // Reaching the page recorded as last means it is already cached. Next is disabled there.
        if (lastPage == currentPage)
        {
            nextBtn.interactable = false;
            showChachedPage();
        }
        else
        {

            if (pages.Count >= currentPage) // check if the page exist from the previous fetch
            {
                showChachedPage(); // show cached page
            }
            else // page doesn't exsist and fetch new data
            {
                limitPerRequest += limitPerPage;
                StartCoroutine(getLeaderboard(limitPerRequest));
            }
        }

        // Previous is enabled even before a new fetch finishes. getLeaderboard turns it off again
        // if a failed fetch drops back to page 1.
        previousBtn.interactable = true;

    }

    /// <summary>
    /// Shows the rows of the cached page for currentPage. It requires pages to hold at least
    /// currentPage entries.
    /// </summary>
    public void showChachedPage()
    {
        foreach (GameObject player in pages[currentPage - 1])
        {

            player.SetActive(true);
        }

    }

    public void hideCurrentPage()
    {

        foreach (GameObject player in pages[currentPage - 1])
        {
            player.SetActive(false);
        }
    }

    /// <summary>
    /// Pages before the current one are always cached, so going back never fetches. Next becomes
    /// available again, and Previous is turned off on page 1.
    /// </summary>
    public void previousPage()
    {
        hideCurrentPage();
        resetScrollViewPosition();
        pageNumber.text = (--currentPage).ToString();

        showChachedPage();
        nextBtn.interactable = true;
        if (currentPage == 1)
        {
            previousBtn.interactable = false;
        }
    }

    public void OnShowPlayCanvas()
    {
        TeamsCanvas.SetActive(false);
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }

        // Zero or negative lives block play: the stored value is clamped to 0 and a popup in the
        // theme's language is shown instead of the play canvas.
        int playerLifes = PlayerPrefs.GetInt("p_lifes");
        Debug.Log(playerLifes);

        if (playerLifes <= 0)
        {
            PlayerPrefs.SetInt("p_lifes", 0);
            PlayerPrefs.Save();
            if (ThemeManager.instance.isArabic())
            {
                messageInstance.text = ArabicFixer.Fix("لا يوجد معك محاولات كافية، حاول في وقت لاحق", false, false);
            }
            else
            {
                messageInstance.text = "You don't have extra lives, try again later";
            }
            popupInstance.SetActive(true);

        }
        else
        {
            PlayingCanvas.SetActive(true);
        }
    }
    public void HidePopUp()
    {
        popupInstance.SetActive(false);
    }

    public void OnHidePlayCanvas()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        PlayingCanvas.SetActive(false);
    }

    public void OnSoloPlayer()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        PlayingCanvas.SetActive(false);
        PlayingLevelsCanvas.SetActive(true);
    }

    public void onEasy()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }

        if (chatManager != null)
        {
            chatManager.disconnectAppWarpClient();
        }

        // The mode is set before the load so it is already in place when the play scene starts.
        // onMedium and onHard differ only in the mode they set.
        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Easy;
        SceneManager.LoadScene(ThemeManager.instance.getPlaySceneName());
    }

    public void onMedium()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }

        if (chatManager != null)
        {
            chatManager.disconnectAppWarpClient();
        }

        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Meduim;
        SceneManager.LoadScene(ThemeManager.instance.getPlaySceneName());
    }

    public void onHard()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }

        if (chatManager != null)
        {
            chatManager.disconnectAppWarpClient();
        }

        UserManager.instance.selectedPlayingMode = UserManager.PlayingLevel.Hard;
        SceneManager.LoadScene(ThemeManager.instance.getPlaySceneName());
    }

    public void hidePlayingLevels()
    {
        PlayingLevelsCanvas.SetActive(false);
    }

    public void OnShowAchievements()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        AchievmentsCanvas.SetActive(true);
    }

    public void HideAchievements()
    {
        AchievmentsCanvas.SetActive(false);
    }

    public void HideLeaderBoard()
    {

        LeaderboardCanvas.SetActive(false);
    }

    public void OnGlobalPressed()
    {
        // 1 selects the global list and 2 the friends list. The button sprites swap to show which
        // one is selected.
        leaderBoardScrollView.GlobalLeaderBoard = 1;
        GlobalScrollView.SetActive(true);
        GlobalButton.image.sprite = selected_global;
        FriendsButton.image.sprite = unselected_friends;
    }

    public void OnFriendsPressed()
    {
        leaderBoardScrollView.GlobalLeaderBoard = 2;
        GlobalScrollView.SetActive(true);
        GlobalButton.image.sprite = unselected_global;
        FriendsButton.image.sprite = selected_friends;
    }

    public void OnShowTeams()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        TeamsCanvas.SetActive(true);
        // UISelector runs right after the canvas is activated, so it works on an active canvas
        // each time Teams is opened.
        TeamsCanvas.GetComponent<SelectTeamsUI>().UISelector();
    }

    public void HideTeams()
    {
        TeamsCanvas.SetActive(false);
    }

    public void OnShowInviteUsersCanvas()
    {
        InviteUsersCanvas.SetActive(true);
    }

    public void HideInviteUsersCanvas()
    {
        InviteUsersCanvas.SetActive(false);
    }

    public void ShowUserProfileCanvas()
    {
        if (ThemeManager.instance.getSoundEffects() == 0)
        {
            myaudio.Play();
        }
        ProfileCanvas.SetActive(true);
    }

    public void HideUserProfileCanvas()
    {
        ProfileCanvas.SetActive(false);
    }


    public void LeaveChallenge()
    {
        StartCoroutine(LeaveChallengeCo());
    }


    /// <summary>
    /// Tells the server the team leaves the current contest, then tells chatManager and reloads the
    /// team. A network error only logs; the canvas and team data stay as they were.
    /// </summary>
    IEnumerator LeaveChallengeCo()
    {

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("contestid", UserManager.instance.currentContest.contest_data.team_constant_id);

        UnityWebRequest www = UnityWebRequest.Post(Constants.LEAVE_CONTEST, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            TeamsCanvas.SetActive(false);
            Debug.Log("Leave Challengr result " + www.downloadHandler.text);
            chatManager.LeaveChallenge(UserManager.instance.currentContest.contest_data.team_constant_id.ToString());
            UserManager.instance.loadTeam();
        }
        www.Dispose();
    }

    public void CollectAchievmentRewardButton()
    {
        StartCoroutine(CollectAchievmentReward());
    }
    IEnumerator CollectAchievmentReward()
    {
        // The achievement id comes from the UI object selected when the coroutine starts. That is
        // the clicked button, read before the first yield. A button outside an AchievmentItem
        // sends id 0.
        int achievmentID = 0;
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<AchievmentItem>() != null)
        {
            achievmentID = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<AchievmentItem>().data.achievement_id;
        }

        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("achievementid", achievmentID);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_COLLECT_PRIZE_PACKAGE, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("Collect Response " + www.downloadHandler.text);
            CollectAwardResponse res = JsonUtility.FromJson<CollectAwardResponse>(www.downloadHandler.text.ToString());

            // On status 0, the reward lives are added to the stored count and the server's user
            // data replaces the local copy. FillThemeData then redraws coins, experience, badge
            // and lives from it.
            if (res.status == 0)
            {
                PlayerPrefs.SetInt("p_lifes", PlayerPrefs.GetInt("p_lifes") + res.life);
                UserManager.instance.UserData.user_data = res.user_data;
                FillThemeData();
            }
            else
            {
                Debug.Log("Error \n " + www.downloadHandler.text);
            }
        }
        www.Dispose();
    }
}
