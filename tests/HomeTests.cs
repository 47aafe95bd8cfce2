// What Home offers: the header and lives, news, top players, Google Play
// leaderboards, achievements, the store, settings, profile, share, the result screen's ad, the
// tween demos and the draggable window; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZalvoLia;

public class HomeTests
{
    /// <summary>
    /// Milliseconds in an hour, since the stamps made from Constants.GetCurrentMilli are compared
    /// in milliseconds.
    /// </summary>
    private const long Hour = 3600000;
    /// <summary>
    /// Per-process counters that keep each made-up name unique; the process id is added so names
    /// from another run against the same server also differ.
    /// </summary>
    private static int fillers, gpgPlayers;

    private static GameManager Gm { get { return Game.The<GameManager>(); } }
    /// <summary>
    /// Read anew on every use, so a UserData object the game has replaced is seen; PlayedComputer
    /// and the failure check rely on comparing these references.
    /// </summary>
    private static UserData Me { get { return UserManager.instance.UserData.user_data; } }
    /// <summary>
    /// Returns the server's own record, so a test can change coins or points on it directly before
    /// the game asks for them.
    /// </summary>
    private static WebApiServer.User OnServer(string email) { return Game.Api.Users.Find(u => u.sebar_user_email == email); }

    /// <summary>Presses the store item on that object (its handler reads no selection).</summary>
    private static void Buy(string item)
    {
        // First throws if no live store item has that name; the one frame afterwards lets the
        // handler's immediate effects land.
        Engine.LiveComponents().OfType<BuyStoreItem>().First(b => b.name == item).Buy();
        Engine.Frame();
    }

    private static string Popup()
    {
        StoreManager store = Game.The<StoreManager>();
        // Null while the popup is hidden, so callers can wait for a message to appear or assert
        // that none was shown.
        return store.MessagePopup.activeSelf ? store.message.text : null;
    }

    /// <summary>Runs the game's own report of a game against the computer, until the server answered.</summary>
    private static void PlayedComputer(bool win, int stones)
    {
        // Waits for two things: the server has stored one more result, and the client has replaced
        // its UserData with the answer; either one alone could pass before the round trip ends.
        int before = Game.Api.Results.Count;
        UserData old = Me;
        UserManager.instance.StartCoroutine(DataUtil.playWithComputer(win, stones));
        Game.Until(() => Game.Api.Results.Count > before && Me != old, 10, "the game's result sent");
    }

    /// <summary>
    /// One flag per life image, in order, so four lives read as four true values and then one
    /// false.
    /// </summary>
    private static bool[] Lives() { return Gm.lifesImages.Select(l => l.activeSelf).ToArray(); }

    private static string Printed(Action action)
    {
        // Console output is captured for the action only; the finally block restores the real
        // writer even if the action throws.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    // ---- one test a job ----

    [Fact]
    public void HomeHeaderShowsCoinsExperienceBadgeAndRefilledLives()
    {
        string email = Game.RegisterToHome();
        string token = PlayerPrefs.GetString(Constants.PLAYER_TOKEN);
        // Set on the server before login, so the login answer carries them. 45 of rank 2's 70
        // points is about 64.3%, shown as 64%.
        OnServer(email).sebar_user_coins = 777;
        OnServer(email).sebar_user_ex_points = 45; // rank 2, whose maximum is 70
        // 9.5 hours ago holds two whole 4-hour blocks, so 2 lives become 4.
        long left = Constants.GetCurrentMilli() - (long)(9.5 * Hour);
        Game.Start("LoginSceneiOS", new Dictionary<string, object>
        {
            ["first_time"] = 1, [Constants.PLAYER_LOGIN_TYPE] = 3, [Constants.PLAYER_TOKEN] = token,
            ["p_lifes"] = 2, [Constants.PLAYER_LAST_LOGIN] = left.ToString(),
        });
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Game.Do("wait 0.2");

        string header = Game.Show("GameManager");
        Assert.Contains("CashText \"777\"", header);
        Assert.Contains("ExpPercentageText \"64%\"", header);
        Assert.Contains("ExpPointsText \"45\"", header);
        Assert.Contains("Badge <badge 2>", header);
        Assert.Equal(4, PlayerPrefs.GetInt("p_lifes")); // two whole 4-hour blocks
        Assert.Equal(new[] { true, true, true, true, false }, Lives());
        // Later than nine hours after the old stamp, so the stamp was not moved on by just the two
        // blocks used, which would give the old stamp plus eight hours.
        Assert.True(long.Parse(PlayerPrefs.GetString(Constants.PLAYER_LAST_LOGIN)) > left + 9 * Hour);
    }

    [Fact]
    public void NewsListsTheServersNewsWithImagesFromTheUploads()
    {
        Game.RegisterToHome();
        Game.Do("click GameManager.ShowNewsScreen");
        // Waits for both news items and for each image to be loaded, since the items exist before
        // their downloads finish.
        Game.Until(() => Engine.LiveComponents().OfType<NewsItem>().Count() == 2
            && Engine.LiveComponents().OfType<NewsItem>().All(n => n.newsImage.sprite != null), 10, "the news images");

        string news = Game.Show("NewsScrollview");
        Assert.Contains("newsTitle \"Welcome\"", news);
        Assert.Contains("newsTitle \"Team contests\"", news);
        Assert.Contains("newsDetails \"Create a team, invite your friends and challenge another team.\"", news);
        // The uploads answer a 1 x 1 image; the item's own texture is 100 x 100 until it loads.
        Assert.All(Engine.LiveComponents().OfType<NewsItem>(), n => Assert.Equal(1, n.newsImage.sprite.texture.width));
    }

    /// <summary>More than 50 users, and not a whole number of pages, registered as players would.</summary>
    private static void EnoughPlayers()
    {
        using HttpClient http = new HttpClient();
        // Registers until there are more than 50 users and the count is not a multiple of 50, so
        // there are at least two pages and the last one is partly filled. For example, 50 users
        // leads to one more registration, giving 51: two pages, the last with 1 row.
        while (Game.Api.Users.Count <= 50 || Game.Api.Users.Count % 50 == 0)
        {
            string name = "Top" + ++fillers + "x" + Environment.ProcessId;
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                ["username"] = name, ["email"] = name + "@example.com", ["password"] = "secret123",
            };
            // Goes through the real register endpoint, so the fillers are made exactly as players'
            // accounts are; .Result blocks until the server answers.
            http.PostAsync(Constants.URL_PRE + "User/Register", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
        }
    }

    private static List<Transform> Rows(bool shownOnly = true)
    {
        // Only direct children named RankedPlayer count; passing false also counts hidden rows,
        // which shows whether rows are reused or built again.
        return Gm.leaderboardCanvas.transform.Cast<Transform>()
            .Where(t => t.name.StartsWith("RankedPlayer") && (t.gameObject.activeSelf || !shownOnly)).ToList();
    }

    /// <summary>
    /// The first child of a row holds the cells; the text is the first Text found under the named
    /// cell.
    /// </summary>
    private static string Cell(Transform row, string name) { return row.GetChild(0).Find(name).GetComponentInChildren<Text>().text; }

    private static void ShowsPage(int page, int rows)
    {
        // The first row's rank must match the page, for example "101." on page 3, so a page that
        // is still loading is not mistaken for the new one.
        Game.Until(() => Rows().Count == rows && Cell(Rows()[0], "Rank") == (page - 1) * 50 + 1 + ".", 10, "page " + page);
        Assert.Equal(page.ToString(), Gm.pageNumber.text);
    }

    [Fact]
    public void TopPlayersLastPageLocksNext()
    {
        Game.RegisterToHome();
        EnoughPlayers();
        // Rounds up to whole pages: 123 users give 3 pages.
        int users = Game.Api.Users.Count, last = (users + 49) / 50;
        List<WebApiServer.User> top = Game.Api.Users.OrderByDescending(u => u.sebar_user_ex_points).ToList();
        Game.Do("click GameManager.OnShowLeaderBoard");
        ShowsPage(1, 50);
        Assert.Equal(top[0].sebar_user_name, Cell(Rows()[0], "Name"));
        Assert.Equal(top[0].sebar_user_ex_points + " xp", Cell(Rows()[0], "Coins"));

        // A failed request for the next page leaves page 1 shown, no longer loading.
        string url = Constants.TOP_PLAYERS;
        // A broken address makes the next-page request fail. The static is restored in finally so
        // later tests get the real address.
        Constants.TOP_PLAYERS = url + "x";
        try { Game.Do("click GameManager.nextPage", "wait 1"); }
        finally { Constants.TOP_PLAYERS = url; }
        Assert.False(Gm.loading.activeSelf);
        Assert.True(Gm.nextBtn.enabled && !Gm.previousBtn.interactable);
        ShowsPage(1, 50);
        for (int page = 2; page <= last; page++)
        {
            Assert.True(Gm.nextBtn.interactable);
            Game.Do("click GameManager.nextPage");
            // The last page holds users % 50 rows, never zero because of EnoughPlayers.
            ShowsPage(page, page < last ? 50 : users % 50);
            Assert.True(Gm.previousBtn.interactable);
        }
        Assert.False(Gm.nextBtn.interactable);

        // Going back from the last page takes last - 1 clicks.
        for (int page = last - 1; page >= 1; page--) Game.Do("click GameManager.previousPage");
        ShowsPage(1, 50);
        Assert.False(Gm.previousBtn.interactable);
        Assert.True(Gm.nextBtn.interactable);

        // Counts hidden rows too. Moving forward again must not add rows, because pages already
        // seen are shown from the cache.
        int built = Rows(false).Count; // pages seen before come from the cache, and the last locks Next again
        for (int page = 2; page <= last; page++) Game.Do("click GameManager.nextPage");
        ShowsPage(last, users % 50);
        Assert.False(Gm.nextBtn.interactable);
        Assert.Equal(built, Rows(false).Count);

        Game.Do("click GameManager.hideLeaderBoard");
        Assert.False(Gm.leaderboardCanvas.activeSelf);
        // Hiding the board removes every row, shown or hidden.
        Assert.Empty(Rows(false));
    }

    [Fact]
    public void GooglePlayLeaderboardsShowTheScoreReportedAfterAGame()
    {
        Game.Start();
        string id = "gpg-home" + ++gpgPlayers + "x" + Environment.ProcessId;
        // These variables give the Google Play sign-in a new player identity for each test, so no
        // earlier score shows up.
        Environment.SetEnvironmentVariable("GPG_PLAYER_ID", id);
        Environment.SetEnvironmentVariable("GPG_PLAYER_NAME", "Gina Home");
        Environment.SetEnvironmentVariable("GPG_PLAYER_EMAIL", id + "@example.com");
        Game.Do("click UserManager.setEnglish", "click UserManager.login");
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Game.Do("wait 0.3");

        DataUtil.AddScore(5); // what a won game against another player reports
        // A new player starts with no points, so the reported 5 is the whole total.
        Assert.Equal(5, Me.sebar_user_ex_points);

        Game.Do("press LeaderboardsButton", "wait 0.1");
        LeaderBoardViewItem mine = Engine.LiveComponents().OfType<LeaderBoardViewItem>().Single(r => r.Name.text == "Gina Home");
        Assert.Equal("5", mine.Score.text);
        Assert.Equal("selected_global", Gm.GlobalButton.image.sprite.name);
        Assert.Equal("unselected_friends", Gm.FriendsButton.image.sprite.name);

        Game.Do("click GameManager.OnFriendsPressed", "wait 0.1");
        // Unity's bool check on a component is false once it is destroyed, which shows the old row
        // was removed and not reused.
        Assert.False(mine); // the friends' list is built anew
        Assert.Equal("5", Engine.LiveComponents().OfType<LeaderBoardViewItem>().Single(r => r.Name.text == "Gina Home").Score.text);
        Assert.Equal("unselected_global", Gm.GlobalButton.image.sprite.name);
        Assert.Equal("selected_friends", Gm.FriendsButton.image.sprite.name);
    }

    [Fact]
    public void AchievementRewardIsCollected()
    {
        string email = Game.RegisterToHome();
        // Three lives leave room for the prize's life to show as a fourth.
        PlayerPrefs.SetInt("p_lifes", 3);
        for (int i = 0; i < 3; i++) PlayedComputer(true, 0); // "Hat-trick": 3 wins in a row

        Game.Do("click GameManager.OnShowAchievements");
        AchievmentItem hatTrick = Game.The<AchievmentItem>(1);
        Assert.Equal("Hat-trick", hatTrick.achievementName.text);
        Assert.Equal("100%", hatTrick.progressText.text);
        Assert.True(hatTrick.collect.gameObject.activeSelf);
        Assert.False(Game.The<AchievmentItem>(2).collect.gameObject.activeSelf);

        // The collect handler acts on the selected item, so the Hat-trick item is selected first.
        Game.Do("select AchievmentItem#1", "click GameManager.CollectAchievmentRewardButton");
        // 500 starting coins plus the 100-coin prize.
        Game.Until(() => Me.sebar_user_coins == 600, 10, "the prize's coins");
        Assert.Equal(1, OnServer(email).achievements[0].completed);
        Assert.Equal(600, OnServer(email).sebar_user_coins);
        Assert.Equal(4, PlayerPrefs.GetInt("p_lifes")); // the prize's life
        Assert.Contains("CashText \"600\"", Game.Show("GameManager"));
        Assert.Equal(new[] { true, true, true, true, false }, Lives());
    }

    [Fact]
    public void StoreSellsPowersLivesAndCoinPacksToASignedInPlayer()
    {
        string email = Game.RegisterToHome();
        PlayerPrefs.SetInt("p_lifes", 3);
        Game.Do("click GameManager.ShowStoreScreen");

        // ChangeColor costs 300 of the 500 starting coins and raises the first power from 1 to 2.
        Buy("ChangeColor");
        Game.Until(() => Popup() != null, 10, "the store's message");
        Assert.Equal("The item has been bought Successfully.", Popup());
        Assert.Equal(2, Me.superpower[0].SuperpowerCount);
        Assert.Equal(2, OnServer(email).superpower[0].SuperpowerCount);
        Assert.Equal(200, OnServer(email).sebar_user_coins);
        Assert.Contains("CashText \"200\"", Game.Show("GameManager"));

        // The popup is closed so a later wait sees a new message and not the old one.
        Game.Do("click StoreManager.HideMessagePopup");
        Buy("Life");
        // A life costs 10 coins, taking 200 down to 190.
        Game.Until(() => PlayerPrefs.GetInt("p_lifes") == 4, 10, "the life");
        Assert.Equal(190, Me.sebar_user_coins);
        Assert.Equal(190, OnServer(email).sebar_user_coins);

        Game.Do("click StoreManager.HideMessagePopup");
        Buy("Coins"); // unpaid: nothing changes
        Game.Do("wait 0.3");
        Assert.Null(Popup());
        Assert.Equal(190, OnServer(email).sebar_user_coins);

        // Only an approved purchase pays; the 500-coin pack then takes 190 to 690.
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchase = true;
        Buy("StackOfCoins");
        Game.Until(() => Me.sebar_user_coins == 690, 10, "the pack's coins");
        Assert.Equal(690, OnServer(email).sebar_user_coins);
        Assert.Equal("The item has been bought Successfully.", Popup());
    }

    [Fact]
    public void StoreSellsAGuestLivesAndPowersForItsOwnCoins()
    {
        // A guest has no token; its coins and lives live in PlayerPrefs, set here before Home
        // starts.
        Game.GuestHome(new Dictionary<string, object>
        {
            [Constants.PLAYER_USER_COINS] = 400, ["p_lifes"] = 2, [Constants.PLAYER_LAST_LOGIN] = Constants.GetCurrentMilli().ToString(),
        });
        Game.Do("click GameManager.ShowStoreScreen");

        // No waiting is needed: after each Buy's one frame, the guest's balance is already changed
        // locally. 400 minus 10 minus 300 leaves 90.
        Buy("Life");
        Buy("ChangeColor");
        Assert.Equal(3, PlayerPrefs.GetInt("p_lifes"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PLAYER_USER_SUPERPOWER1));
        Assert.Equal(90, PlayerPrefs.GetInt(Constants.PLAYER_USER_COINS));
        Assert.Contains("CashText \"90\"", Game.Show("GameManager"));
    }

    [Fact]
    public void SettingsTurnMusicSoundLanguageAndTheme()
    {
        Game.GuestHome();
        Assert.True(Game.The<PlayMusic>().GetComponent<AudioSource>().isPlaying);
        // Each setting is clicked once, turning music and sounds off, switching to Arabic and
        // picking the third theme.
        Game.Do("click GameManager.ShowSettingsScreen", "click SettingsScript.onMusicClick", "click SettingsScript.onSoundsEffectsClick",
            "click SettingsScript.onLanguageClick", "click SettingsScript.onTheme3Click", "wait 0.1");

        Assert.Equal(1, PlayerPrefs.GetInt(Scenes.MusicKey));
        Assert.Equal(1, PlayerPrefs.GetInt(Scenes.SoundKey));
        Assert.True(ThemeManager.instance.isArabic());
        // The third theme is stored as 2.
        Assert.Equal(2, PlayerPrefs.GetInt(Constants.PLAYER_THEME));
        string settings = Game.Show("SettingsScript");
        foreach (string off in new[] { "music", "musicAR", "soundEffect", "soundEffectAR", "theme1", "theme2AR" }) Assert.Contains("\n  " + off + " <off>", settings);
        foreach (string on in new[] { "theme3", "theme3AR" }) Assert.Contains("\n  " + on + " <on>", settings);
        // The caption is compared with the same ArabicFixer call and arguments that produce the
        // shown text.
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("الرئيسية", false, false), Gm.transform.Find("Caption").GetComponent<Text>().text);
        Assert.Equal("themeBackGrounds 2", Game.The<BackgroundScript>().GetComponent<SpriteRenderer>().sprite.name);

        // With sound effects off, opening the store must not start the click sound, which is
        // stopped first so only a new play would show.
        AudioSource click = Gm.GetComponent<AudioSource>();
        click.Stop();
        Game.Do("click GameManager.ShowStoreScreen");
        Assert.False(click.isPlaying);

        // The play scene keeps the silenced music and the chosen theme's background.
        Game.Do("click GameManager.onEasy", "wait 0.2");
        Assert.True(Game.InScene("PlaySceneForest"));
        Assert.False(Game.The<PlayMusic>().GetComponent<AudioSource>().isPlaying);
        Assert.Equal("themeBackGrounds 2", Game.The<BackgroundScript>().GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ProfileShowsThePlayerAndLinksFacebook()
    {
        string email = Game.RegisterToHome();
        int id = Me.sebar_user_id;
        // These variables give the Facebook link the identity it attaches; the id includes the
        // player's id, so it is unique.
        Environment.SetEnvironmentVariable("FB_USER_ID", "fb-home" + id);
        Environment.SetEnvironmentVariable("FB_USER_FIRST_NAME", "Fay");
        Environment.SetEnvironmentVariable("FB_USER_LAST_NAME", "Book");
        Game.Do("click GameManager.ShowUserProfileCanvas");

        string profile = Game.Show("ProfileUIScript");
        Assert.Contains("rank \"New Player\"", profile);
        Assert.Contains("user_name \"Hi, " + Me.sebar_user_name + "(" + id + ")\"", profile);
        Assert.Contains("mindNumber \"1\"", profile);
        Assert.Contains("facebookText \"Disconnected\"", profile);

        Game.Do("click ProfileUIScript.onFacebookClicked");
        Game.Until(() => OnServer(email).sebar_user_facebook_id == "fb-home" + id, 10, "the link");
        // Linking replaces the server's user name with the Facebook first and last names.
        Assert.Equal("Fay Book", OnServer(email).sebar_user_name);
        profile = Game.Show("ProfileUIScript");
        Assert.Contains("facebookText \"Connected\"", profile);
        Assert.Contains("user_name \"Hi, Fay Book(" + id + ")\"", profile);
    }

    [Fact]
    public void ShareTellsWhatItShares()
    {
        Game.GuestHome();
        // The share call only prints what it would share, so the captured console text is checked.
        string log = Printed(() => Game.Do("click GameManager.ShareGame"));
        Assert.Contains("Share: title \"Play ZalvoLia now!\", text \"https://play.google.com/store/apps/details?id=", log);
    }

    [Fact]
    public void AdIsAskedForAndShownUnderTheResult()
    {
        Game.GuestHome();
        string log = Printed(() =>
        {
            Game.Do("click GameManager.onEasy");
            // The ad request happens while the play scene opens, inside the capture, and the ad
            // stays hidden until the game ends.
            Game.Until(() => Game.InScene("PlayScene") && !Game.The<DGameManager>().ad.activeSelf, 10, "the play scene");
        });
        Assert.Contains("NativeAdTest: ad requested", log);
        DGameManager game = Game.The<DGameManager>();
        // Calling the game-over path directly with a loss shows the ad under the loser screen.
        game.gameOverAction(DGameManager.WinState.lose);
        Assert.True(game.ad.activeSelf);
        Assert.True(game.LosserUI.activeSelf);
    }

    [Fact]
    public void TweenDemosMoveTheirTransforms()
    {
        Game.Start("Basics");
        Basics basics = Game.The<Basics>();
        // Time is moved on half a second, and one frame applies the tweens. The strict ranges
        // prove the objects are in motion, not at either end.
        Engine.Skip(0.5);
        Engine.Frame();
        foreach (Transform cube in new[] { basics.cubeA, basics.cubeB })
        {
            Assert.InRange(cube.position.x, -1.9f, -0.1f); // on the way to (-2, 2, 0) and back
            Assert.InRange(cube.position.y, 0.1f, 1.9f);
        }

        Game.Start("Sequences");
        Transform target = Game.The<Sequences>().target;
        Engine.Skip(0.5);
        Engine.Frame();
        Assert.InRange(target.position.y, 0.1f, 1.9f);
        Assert.InRange(target.position.x, 0.1f, 1.9f);
        Assert.InRange(target.eulerAngles.y, 1f, 134f);
    }

    [Fact]
    public void ChatWindowIsDragged()
    {
        Game.GuestHome();
        DragableWindow window = Game.The<DragableWindow>();
        Assert.Equal("ChatWindow", window.name);
        Vector3 start = window.transform.position;
        // The pointer moves by (100, 50) between the two events; the window must move by the same
        // amount with z unchanged.
        window.OnBeginDrag(new PointerEventData { position = new Vector2(10, 20) });
        window.OnDrag(new PointerEventData { position = new Vector2(110, 70) });
        Assert.Equal(start + new Vector3(100, 50, 0), window.transform.position);
    }

    // ---- the rules ----

    [Fact]
    public void LivesRefillByWholeFourHourBlocksUpToFive()
    {
        Game.GuestHome();
        long now = Constants.GetCurrentMilli();
        (int lives, double hoursAgo, int expected, bool stampKept)[] cases =
        {
            (1, 3.9, 1, true),   // no whole block yet: the time so far is kept
            (1, 7.9, 2, false),
            (3, 30, 5, false),   // at most 5
            (5, 100, 5, true),   // full: nothing to add
        };
        // Each case sets lives and a stamp, then runs the refill in FillThemeData. At 7.9 hours,
        // one block gives 1 + 1 = 2. At 30 hours, seven blocks would give 3 + 7, capped at 5. The
        // stamp is kept only when nothing was added.
        foreach (var c in cases)
        {
            string stamp = (now - (long)(c.hoursAgo * Hour)).ToString();
            PlayerPrefs.SetInt("p_lifes", c.lives);
            PlayerPrefs.SetString(Constants.PLAYER_LAST_LOGIN, stamp);
            Gm.FillThemeData();
            Assert.Equal(c.expected, PlayerPrefs.GetInt("p_lifes"));
            Assert.Equal(c.stampKept, PlayerPrefs.GetString(Constants.PLAYER_LAST_LOGIN) == stamp);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => i < c.expected), Lives());
        }
    }

    private static Dictionary<int, (float percentage, int progress)> Sent()
    {
        // The result's achievements field is a JSON string. Its array is mapped by AchievementId,
        // and a repeated id would make ToDictionary throw.
        JsonElement sent = JsonDocument.Parse(Game.Api.Results.Last().achievements).RootElement.GetProperty("Achievements");
        return sent.EnumerateArray().ToDictionary(a => a.GetProperty("AchievementId").GetInt32(),
            a => (a.GetProperty("percentage").GetSingle(), a.GetProperty("progress").GetInt32()));
    }

    [Fact]
    public void GamesAgainstTheComputerSendTheAchievementsProgress()
    {
        Game.RegisterToHome();
        PlayedComputer(true, 2);
        Assert.Equal("Win", Game.Api.Results.Last().condition);
        // A win with 2 stones: row of 3 gives 1 of 3, about 33.333%; row of 10 gives 10%; stones
        // of 20 give 2, which is 10%; stones of 100 give 2%.
        var sent = Sent(); // wins in a row of 3 and 10, stones taken of 20 and 100
        Assert.Equal(1, sent[1].progress);
        Assert.Equal(100f / 3, sent[1].percentage, 3);
        Assert.Equal((10f, 1), sent[2]);
        Assert.Equal((10f, 2), sent[3]);
        Assert.Equal((2f, 2), sent[4]);
        // Index 2 of the player's list is the achievement with id 3, the one for 20 stones.
        Assert.Equal(2, Me.achievements[2].progress);

        PlayedComputer(false, 3); // a loss ends the row; stones add up
        Assert.Equal("Lose", Game.Api.Results.Last().condition);
        sent = Sent();
        Assert.Equal((0f, 0), sent[1]);
        Assert.Equal((0f, 0), sent[2]);
        // The loss sets both rows back to 0, but stones add up: 2 + 3 = 5 of 20, which is 25%.
        Assert.Equal((25f, 5), sent[3]);

        UserData me = Me; // a failed answer keeps the player's data, against the computer or a player
        string computer = Constants.URL_PLAY_COMPUTER, person = Constants.URL_PLAY_MULTIPLAYING;
        // Both endpoints are broken, so both report paths fail. They are restored in finally.
        Constants.URL_PLAY_COMPUTER = computer + "x";
        Constants.URL_PLAY_MULTIPLAYING = person + "x";
        try
        {
            UserManager.instance.StartCoroutine(DataUtil.playWithComputer(true, 1));
            UserManager.instance.StartCoroutine(DataUtil.playWithPlayer(true, 1));
            Game.Do("wait 1");
        }
        finally
        {
            Constants.URL_PLAY_COMPUTER = computer;
            Constants.URL_PLAY_MULTIPLAYING = person;
        }
        // The same object means neither failed answer replaced the player's data, and the coins
        // stay at 500.
        Assert.Same(me, Me);
        Assert.Equal(500, Me.sebar_user_coins);

        // Marks the id-3 achievement as done, so only ids 1, 2 and 4 are sent with the next
        // result.
        Me.achievements[2].completed = 1; // a finished achievement is not sent again
        PlayedComputer(true, 1);
        Assert.Equal(new[] { 1, 2, 4 }, Sent().Keys.OrderBy(k => k));

        int results = Game.Api.Results.Count; // nothing is sent without a token (a guest)
        // With an empty token the report is skipped, so the server's result count stays the same.
        PlayerPrefs.SetString(Constants.PLAYER_TOKEN, "");
        UserManager.instance.StartCoroutine(DataUtil.playWithComputer(true, 1));
        Game.Do("wait 0.3");
        Assert.Equal(results, Game.Api.Results.Count);
    }

    [Fact]
    public void StoreBuysNothingWithoutEnoughCoins()
    {
        string email = Game.RegisterToHome();
        Game.Do("click GameManager.ShowStoreScreen");
        // 1000 coins needed against 500 is refused before any request, so the message is shown
        // within Buy's single frame.
        Buy("ShuffleTwoStones"); // 1000 of 500 coins: the game's own check
        Assert.Equal("There is no enough coins.", Popup());
        Assert.Equal(1, OnServer(email).superpower[2].SuperpowerCount);

        // The client still thinks it has 500 coins, so its own check passes; the server refuses
        // each buy.
        OnServer(email).sebar_user_coins = 5; // spent elsewhere: the server says status 1
        foreach (string item in new[] { "RemoveStone", "Life" })
        {
            Game.Do("click StoreManager.HideMessagePopup");
            Buy(item);
            Game.Until(() => Popup() != null, 10, "the store's message");
            Assert.Equal("You don't have Enough Coins", Popup());
        }
        // After the refusals, the client's power count, coins and lives are unchanged, and the
        // server keeps its 5 coins.
        Assert.Equal(1, Me.superpower[1].SuperpowerCount);
        Assert.Equal(500, Me.sebar_user_coins);
        Assert.Equal(5, PlayerPrefs.GetInt("p_lifes"));
        Assert.Equal(5, OnServer(email).sebar_user_coins);
    }
}
