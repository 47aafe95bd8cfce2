// Home and HomeNoLogin: the menus, the store, settings, profile, news, leaderboards and
// achievements, with the teams screens (SceneHomeTeams.cs) and, signed in, the chat client.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The settings toggles' PlayerPrefs keys (ThemeManager reads the same keys).</summary>
    public const string MusicKey = "mussic_state", SoundKey = "sound_effects_state", LanguageKey = "arabic";

    /// <summary>
    /// Builds both Home and HomeNoLogin. Only the active scene name tells them apart, and only
    /// "Home" gets the chat client.
    /// </summary>
    private static void Home()
    {
        bool signedIn = SceneManagerName() == "Home";
        Camera cam = Add<Camera>("Main Camera");
        Add<PlayMusic>("Music");
        Add<BackgroundScript>("Background");
        GameManager gm = Add<GameManager>("GameManager");
        gm.CM = cam;
        gm.Badges = Sprites("badge", 7);
        gm.lifesImages = new GameObject[5];
        // Five life images, each a child of the GameManager whose Image sprite is named "life".
        for (int i = 0; i < 5; i++) (gm.lifesImages[i] = Obj("lifesImages " + i, gm.gameObject)).AddComponent<Image>().sprite = new Sprite { name = "life" };
        Caption(gm.gameObject, "Home", "الرئيسية");
        // The Text gives `show` something to print for this object.
        Add<HideAtNoLogin>("SignedInOnly", gm.gameObject).gameObject.AddComponent<Text>().text = "Profile and teams";
        Add<DragableWindow>("ChatWindow", gm.gameObject);
        gm.ExitCanvas = Obj("ExitCanvas", gm.gameObject);
        Caption(gm.ExitCanvas, "Do you want to exit?", "هل تريد الخروج؟");
        // The closing message starts hidden inside the exit canvas.
        gm.ExitCanvasMessage = Obj("ExitCanvasMessage", gm.ExitCanvas, false);
        Caption(gm.ExitCanvasMessage, "Closing the game ...", "جاري إغلاق اللعبة ...");

        gm.StoreCanvas = Obj("StoreCanvas", gm.gameObject);
        StoreManager store = gm.StoreCanvas.AddComponent<StoreManager>();
        store.manager = gm;
        store.purchaser = gm.StoreCanvas.AddComponent<Purchaser>();
        store.MessagePopup = Obj("MessagePopup", gm.StoreCanvas, false);
        store.message = Label("message", store.MessagePopup, "");
        // id: a superpower's index (-1 a life) when bought with coins, else the coin pack.
        StoreItem(store, "ChangeColor", true, 0, 300);
        StoreItem(store, "RemoveStone", true, 1, 500);
        StoreItem(store, "ShuffleTwoStones", true, 2, 1000);
        StoreItem(store, "MindIce", true, 3, 1000);
        // A life costs 10 coins. Price is a double, so the same field holds coin prices here and
        // money amounts for the packs below.
        StoreItem(store, "Life", true, -1, 10);
        // Coin packs use ids 10 to 40, and their prices are in money, not coins.
        StoreItem(store, "Coins", false, 10, 0.99);
        StoreItem(store, "StackOfCoins", false, 20, 3.99);
        StoreItem(store, "PotteryOfCoins", false, 30, 6.99);
        StoreItem(store, "TreasureOfCoins", false, 40, 19.99);

        gm.SettingsCanvas = Obj("SettingsCanvas", gm.gameObject);
        SettingsScript settings = gm.SettingsCanvas.AddComponent<SettingsScript>();
        // Each setting has an English and an AR toggle that share one PlayerPrefs key, so both
        // show the same state. Both default to 0.
        settings.music = Toggle("music", gm.SettingsCanvas, MusicKey, 0);
        settings.musicAR = Toggle("musicAR", gm.SettingsCanvas, MusicKey, 0);
        settings.soundEffect = Toggle("soundEffect", gm.SettingsCanvas, SoundKey, 0);
        settings.soundEffectAR = Toggle("soundEffectAR", gm.SettingsCanvas, SoundKey, 0);
        settings.language = Toggle("language", gm.SettingsCanvas, LanguageKey, 0);
        settings.languageAR = Toggle("languageAR", gm.SettingsCanvas, LanguageKey, 0);
        OnOffButtonScript[] themes = new OnOffButtonScript[10];
        // Ten toggles are built: i from 0 to 4 gives theme1 to theme5, and i from 5 to 9 gives the
        // AR copies. For i = 6 the name is "theme2AR", the key is "theme2" and the default is 1;
        // only theme1 defaults to 0.
        for (int i = 0; i < 10; i++) themes[i] = Toggle("theme" + (i % 5 + 1) + (i < 5 ? "" : "AR"), gm.SettingsCanvas, "theme" + (i % 5 + 1), i % 5 == 0 ? 0 : 1);
        settings.theme1 = themes[0]; settings.theme2 = themes[1]; settings.theme3 = themes[2]; settings.theme4 = themes[3]; settings.theme5 = themes[4];
        settings.theme1AR = themes[5]; settings.theme2AR = themes[6]; settings.theme3AR = themes[7]; settings.theme4AR = themes[8]; settings.theme5AR = themes[9];

        gm.ProfileCanvas = Obj("ProfileCanvas", gm.gameObject);
        ProfileUIScript profile = gm.ProfileCanvas.AddComponent<ProfileUIScript>();
        profile.ranks = Sprites("rank", 7);
        profile.facebookText = Label("facebookText", gm.ProfileCanvas, "Disconnected");

        gm.NewsCanvas = Obj("NewsCanvas", gm.gameObject);
        NewsScrollview news = gm.NewsCanvas.AddComponent<NewsScrollview>();
        // Prefabs come from Engine.NewPrefab, and the item component is added afterwards.
        news.News_Prefab = Engine.NewPrefab("NewsItem");
        news.News_Prefab.AddComponent<NewsItem>();

        gm.AchievmentsCanvas = Obj("AchievmentsCanvas", gm.gameObject);
        AchievementScrollView achievements = gm.AchievmentsCanvas.AddComponent<AchievementScrollView>();
        achievements.AchievementsImages = Sprites("achievement", 12);
        achievements.AchievmentItem_Prefab = Engine.NewPrefab("AchievmentItem");
        achievements.AchievmentItem_Prefab.AddComponent<AchievmentItem>();

        gm.LeaderboardCanvas = Obj("LeaderboardCanvas", gm.gameObject);
        gm.GlobalScrollView = Obj("GlobalScrollView", gm.LeaderboardCanvas);
        LeaderBoardScrollView board = gm.GlobalScrollView.AddComponent<LeaderBoardScrollView>();
        gm.leaderBoardScrollView = board;
        board.LeaderBoard_Prefab = Engine.NewPrefab("LeaderBoardItem");
        board.LeaderBoard_Prefab.AddComponent<LeaderBoardViewItem>();
        // The menu's leaderboards button opens the canvas at the global list.
        Button leaderboards = Add<Button>("LeaderboardsButton", gm.gameObject);
        // Listeners run in the order they were added, so the canvas is active before
        // OnGlobalPressed runs.
        leaderboards.onClick.AddListener(() => gm.LeaderboardCanvas.SetActive(true));
        leaderboards.onClick.AddListener(gm.OnGlobalPressed);

        // leaderboardCanvas (TopPlayersCanvas) and LeaderboardCanvas are two separate fields that
        // differ only in case. This one starts hidden.
        gm.leaderboardCanvas = Obj("TopPlayersCanvas", gm.gameObject, false);
        gm.leaderboardCanvas.AddComponent<ContentSizeFitter>();
        gm.pageNumber = Label("pageNumber", gm.leaderboardCanvas, "1");
        gm.previousBtn = Add<Button>("previousBtn", gm.leaderboardCanvas);
        // The list starts on page 1, so the previous button starts off.
        gm.previousBtn.interactable = false;
        gm.nextBtn = Add<Button>("nextBtn", gm.leaderboardCanvas);
        gm.rankedPlayerPrefab = Engine.NewPrefab("RankedPlayer");
        // Each ranked row holds Name and Rank texts, plus a Value text under a Coins child.
        GameObject row = Obj("Row", gm.rankedPlayerPrefab);
        Add<Text>("Name", row);
        Add<Text>("Rank", row);
        Add<Text>("Value", Obj("Coins", row));

        // The teams screens are built before the online screens. The online step uses signedIn to
        // decide whether to add the chat client.
        HomeTeams(gm, cam);
        HomeOnline(gm, cam, signedIn);
    }

    /// <summary>
    /// Reads the active scene's name, so it depends on the scene having been loaded before Home
    /// runs.
    /// </summary>
    private static string SceneManagerName() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

    private static void StoreItem(StoreManager store, string name, bool withCoins, int id, double price)
    {
        // Each item is its own child object of the store and points back to the store as its
        // manager.
        BuyStoreItem item = Add<BuyStoreItem>(name, store.gameObject);
        item.buyWithCoins = withCoins;
        item.id = id;
        item.price = price;
        item.manager = store;
    }

    /// <summary>
    /// The toggle takes its state from the PlayerPrefs key and falls back to defaultState. It gets
    /// two sprites named "on" and "off".
    /// </summary>
    private static OnOffButtonScript Toggle(string name, GameObject parent, string key, int defaultState)
    {
        OnOffButtonScript toggle = Add<OnOffButtonScript>(name, parent);
        toggle.state = key;
        toggle.defaultState = defaultState;
        toggle.ON = new Sprite { name = "on" };
        toggle.OFF = new Sprite { name = "off" };
        return toggle;
    }
}
