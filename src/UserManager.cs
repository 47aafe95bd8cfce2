/*
 * Drives sign-in and start-up loading as a scene-persistent singleton. It picks a login route from
 * values saved in PlayerPrefs, authenticates through Google Play Games, Facebook, Game Center or
 * email and password, and stores the returned Reply and session token. Each successful login sets
 * loading and starts a chain of coroutines that fetch news and team or invitation data (and, on
 * the Google route, public and social leaderboards), each step raising processing toward 1. Update
 * mirrors processing onto the progress bar and loads a home scene once it reaches 1. While
 * checkOnToken is set, Update also revalidates the stored token every period seconds and returns
 * to the login scene if the server rejects it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AssemblyCSharp;
using com.shephertz.app42.gaming.multiplayer.client.events;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using ZalvoLia;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class UserManager : MonoBehaviour
{
    public enum PlayingLevel
    {
        Easy,
        Meduim,
        Hard,
        Multiplayer,
        Idel,
        FriendlyBattle
    }

    /// <summary>
    /// Points at the most recently awakened copy. Methods here reach state both through it and
    /// through this, which are the same object once Awake has run.
    /// </summary>
    public static UserManager instance;
    public PlayingLevel selectedPlayingMode;
    public string opponentName;
    public bool canStart;
    /// <summary>
    /// Server reply for the signed-in user, replaced by each login or token request. goHome and
    /// loadTeam read user_data from it, so it must be set before the loading chain reaches them.
    /// </summary>
    public Reply UserData;
    public UserTeam Team_Info;
    public NewsResponse news;
    /// <summary>
    /// Filled by loadNoTeamNotifications: this array when the user has no team, the next one
    /// otherwise. A parsed reply with a non-zero status leaves an empty array rather than null.
    /// </summary>
    public TeamInvitation[] noTeamInvitations;
    public TeamContestInvitation[] teamContestInvitations;
    /// <summary>
    /// Created empty in Start and appended to by the leaderboard callbacks; nothing in this class
    /// clears them.
    /// </summary>
    public List<LeaderBoardItem> publicLeaderboard;
    public List<LeaderBoardItem> socialLeaderboard;
    /// <summary>
    /// Passed as the leaderboard id to both Play Games LoadScores calls.
    /// </summary>
    public string LeaderboardID = "CgkI5tr4qOIaEAIQAQ";
    public string LeaderboardID_IOS = "com.sebar.leaderboard";
    public Sprite[] Badges;

    public Image progressBar;
    public Image progressBarPercentage;
    public Text progressBarText;
    public Button loginButton;
    public Button loginFacebookButton;
    public Button loginEmailButton;
    public Button iosLogin;
    public Button googleLogin;
    public GameObject LanguageCanvas;

    public string room_id;
    public RoomData currentRoom;
    public OnlineUser[] onlineUsers;
    public OnlineUser otherPlayer;
    public Members otherChallengPlayer;
    public string onlineEmails = string.Empty;
    /// <summary>
    /// Seconds between token checks in Update. The first check is due 30 seconds after Start
    /// whatever this value is.
    /// </summary>
    public float period = 30f;
    /// <summary>
    /// Set by a successful login. While true, Update hides the login buttons and redraws the
    /// progress bar every frame.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Load progress from 0 to 1, raised in fixed steps: 0.2 after login, 0.4 and 0.6 after the two
    /// leaderboards, 0.8 after news, 0.9 before the team request and 1 when that request ends.
    /// </summary>
    private float processing;
    public LastInvitation lastInvitation;
    /// <summary>
    /// Set by sendTeamPost only when the contest request succeeds with a status other than 1 and
    /// carries contest_data. loadTeam clears it for users without a team.
    /// </summary>
    public ContestResponse currentContest;


    #region TEST
    public Button skipButton;


    #endregion
    

    /// <summary>
    /// Keeps the newest copy. When one already exists, the older object is destroyed and this one
    /// takes instance, so state held by the previous copy is not carried over.
    /// </summary>
    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(instance.gameObject);
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    private ILeaderboard m_leaderboard;
    void Start()
    {
        // From here on loginButton refers to the Google button, so every show or hide of
        // loginButton below acts on it.
        loginButton = googleLogin;
        nextActionTime = Time.time + 30f;
        publicLeaderboard = new List<LeaderBoardItem>();
        socialLeaderboard = new List<LeaderBoardItem>();
        //Common
        FB.Init();
        // RequestEmail lets getEmail read the email from PlayGamesLocalUser after authentication.
        // Activate makes Play Games the Social.Active platform, which the LoadScores casts rely
        // on.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
.EnableSavedGames().RequestEmail().Build();


        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

        // recommended for debugging:
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();

        // Every login button starts hidden; only the branches that need the user to choose a route
        // show them again.
        loginButton.gameObject.SetActive(false);
        loginFacebookButton.gameObject.SetActive(false);
        loginEmailButton.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);

        // Seeds the login type with -1 so the checks below see "no route" instead of the GetInt
        // default of 0.
        if (!PlayerPrefs.HasKey(Constants.PLAYER_LOGIN_TYPE))
        {
            PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
            PlayerPrefs.Save();
        }
        // The very first launch only shows the language picker; setArabic or setEnglish then calls
        // activeLogin to show the buttons. The flag is saved at once, so later launches skip this
        // branch.
        if(!PlayerPrefs.HasKey("first_time")){
            LanguageCanvas.SetActive(true);
            PlayerPrefs.SetInt("first_time",1);
            PlayerPrefs.Save();
        }else if (PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE) == -1)
        {
            // A saved type of -1 means no route is remembered, so all four login choices are
            // offered.
            loginEmailButton.gameObject.SetActive(true);
            loginButton.gameObject.SetActive(true);
            skipButton.gameObject.SetActive(true);
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
            loginFacebookButton.gameObject.SetActive(true);
        }
        else if (PlayerPrefs.HasKey(Constants.PLAYER_TOKEN) && PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE) == 2)
        {
            // Type 2 (Google Play) with a saved token: Play Games is authenticated again, and only
            // on success is the stored token sent to the server.
            loginButton.gameObject.SetActive(false);
            loginFacebookButton.gameObject.SetActive(false);
            loginEmailButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);
            // On failure the saved type is reset to -1, so this and the next launch fall back to
            // showing the login buttons.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Login Sucess");
                    PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 2);
                    PlayerPrefs.Save();
                    StartCoroutine(UserLoginWithToken());
                }
                else
                {
                    PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
                    PlayerPrefs.Save();
                    Debug.Log("Login failed");
                    loginButton.gameObject.SetActive(true);
                    loginEmailButton.gameObject.SetActive(true);
                    skipButton.gameObject.SetActive(true);
                    if (!FB.IsInitialized)
                    {
                        // Initialize the Facebook SDK
                        FB.Init(InitCallback, OnHideUnity);
                    }
                    else
                    {
                        // Already initialized, signal an app activation App Event
                        FB.ActivateApp();
                    }
                    loginFacebookButton.gameObject.SetActive(true);
                }
            });
            // success == false if error during authentication or user is not logged in

        }
        else if (PlayerPrefs.HasKey(Constants.PLAYER_TOKEN) && PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE) == 1)
        {
            // Types 1 (Facebook), 3 (email) and 4 (Game Center) need no platform sign-in here.
            // Only the stored token is sent, with the buttons hidden until UserLoginWithToken
            // either succeeds or restores them.
            loginButton.gameObject.SetActive(false);
            loginFacebookButton.gameObject.SetActive(false);
            loginEmailButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);
            StartCoroutine(UserLoginWithToken());
        }
        else if (PlayerPrefs.HasKey(Constants.PLAYER_TOKEN) && PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE) == 3)
        {
            loginButton.gameObject.SetActive(false);
            loginFacebookButton.gameObject.SetActive(false);
            loginEmailButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);
            StartCoroutine(UserLoginWithToken());
        }
        else if (PlayerPrefs.HasKey(Constants.PLAYER_TOKEN) && PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE) == 4)
        {
            loginButton.gameObject.SetActive(false);
            loginFacebookButton.gameObject.SetActive(false);
            loginEmailButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);
            StartCoroutine(UserLoginWithToken());
        }
        else
        {
            // Any other combination, such as a saved type of 3 with no token key, falls back to
            // showing every login button as for a new user.
            loginEmailButton.gameObject.SetActive(true);
            loginButton.gameObject.SetActive(true);
            skipButton.gameObject.SetActive(true);
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
            loginFacebookButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Stores 1 under the "arabic" key (setEnglish stores 0), closes the picker and reveals the
    /// login buttons. This is how the first-launch branch of Start reaches the login screen.
    /// </summary>
    public void setArabic(){
        PlayerPrefs.SetInt("arabic",1);
        PlayerPrefs.Save();
        LanguageCanvas.SetActive(false);
        activeLogin();
    }

    public void setEnglish(){
        PlayerPrefs.SetInt("arabic",0);
        PlayerPrefs.Save();
        LanguageCanvas.SetActive(false);
        activeLogin();
    }

    /// <summary>
    /// Shows every login route and brings the Facebook SDK up if needed. The same sequence also
    /// appears inline in Start's button branches.
    /// </summary>
    public void activeLogin()
    {
        loginEmailButton.gameObject.SetActive(true);
        loginButton.gameObject.SetActive(true);
        skipButton.gameObject.SetActive(true);
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
        loginFacebookButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Continues without an account. UserData gets Reply.getFakeObject and the saved type returns
    /// to -1, so the next launch offers the login buttons again. The home scene loads directly,
    /// without running the loading chain.
    /// </summary>
    public void skipLogin(){
        instance.UserData = Reply.getFakeObject();
        PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
        PlayerPrefs.SetString(Constants.PLAYER_TOKEN, string.Empty);
        PlayerPrefs.Save();
        SceneManager.LoadScene("HomeNoLogin");
    }

    /// <summary>
    /// Callback for FB.Init; ActivateApp is sent only when initialisation actually succeeded.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Called by the Facebook SDK when its UI covers or uncovers the game. A timeScale of 0 freezes
    /// time-based updates while the game is hidden.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Latch so goHome is scheduled once, even though processing stays at 1 on later frames.
    /// </summary>
    private bool go;
    /// <summary>
    /// Time.time at which the next token check is due; it is advanced by period each time a check
    /// starts.
    /// </summary>
    private float nextActionTime;
    /// <summary>
    /// Gate for token checks. It is cleared while a ValidateToken request is in flight and set
    /// again on a valid token or a network error, so at most one check runs at a time.
    /// </summary>
    public bool checkOnToken;

    void Update()
    {
        // nextActionTime advances from its previous value, not from the current time. After a long
        // gap it lags Time.time, and checks then run back to back, each as soon as the previous
        // response re-sets checkOnToken.
        if (PlayerPrefs.HasKey(Constants.PLAYER_TOKEN) && PlayerPrefs.GetString(Constants.PLAYER_TOKEN) != null &&
            Time.time > nextActionTime && checkOnToken)
        {
            Debug.Log("Validating token");
            nextActionTime += period;
            checkOnToken = false;
            StartCoroutine(ValidateToken(PlayerPrefs.GetString(Constants.PLAYER_TOKEN)));
        }
        // Redrawn every frame while loading. For example, processing 0.6 gives fillAmount 0.6 and
        // the text "60%", with the int cast dropping any fraction.
        if (loading)
        {
            loginButton.gameObject.SetActive(false);
            loginFacebookButton.gameObject.SetActive(false);
            loginEmailButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(true);
            progressBarPercentage.fillAmount = processing;
            int i = (int)(processing * 100);
            progressBarText.text = "" + i + "%";
            // processing is private and is only ever assigned literal values, so the test for 1
            // holds once loadNoTeamNotifications or sendTeamPost sets it. goHome then runs one
            // second later, leaving "100%" on screen meanwhile.
            if (processing == 1 && !go)
            {
                go = true;
                loading = false;
                Invoke("goHome", 1);
            }
        }


    }

    /// <summary>
    /// Posts the token to the validation URL. A network error keeps the session and re-enables
    /// checks. Any reply with status 1 counts as a rejection; any other status is treated as a
    /// valid token.
    /// </summary>
    IEnumerator ValidateToken(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_VALIDTE_TOKEN, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("token check failed");
            Debug.Log("Error ValidateToken is "+www.error);
            checkOnToken = true;
        }
        else
        {
            // Parsed from every reply that is not a network error, HTTP error statuses included,
            // because only isNetworkError is tested.
            ErrorMessage error = JsonUtility.FromJson<ErrorMessage>(www.downloadHandler.text.ToString());
            if (error.status == 1)
            {
                Debug.Log("token rejected");
                Debug.Log("Error invlaid token: " + error.Error);
                Debug.Log("invalid token response " + www.downloadHandler.text.ToString());
                checkOnToken = false;
                // Rejection clears the saved route and token, destroys this persistent object and
                // loads the login scene. instance is nulled afterwards, so the next UserManager's
                // Awake takes its first branch.
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
                PlayerPrefs.Save();
                PlayerPrefs.SetString(Constants.PLAYER_TOKEN, null);
                PlayerPrefs.Save();
                Destroy(instance.gameObject);
                SceneManager.LoadScene("LoginSceneiOS");
                instance = null;
            }
            else
            {
                checkOnToken = true;
                Debug.Log("Valid token");
            }
        }

        www.Dispose();
    }

    private void CanvasUpdate()
    {
    }
    /// <summary>
    /// Invoked by name from Update one second after loading completes. A user id of -1 selects the
    /// no-login home scene; any other id selects the normal one.
    /// </summary>
    private void goHome()
    {
        if (instance.UserData.user_data.sebar_user_id ==-1)
        {
            SceneManager.LoadScene("HomeNoLogin");
        }
        else
        {
            SceneManager.LoadScene("Home");
        }
    }
    /// <summary>
    /// Reads the email from the Play Games user. This needs RequestEmail in the Start configuration
    /// and a prior successful Authenticate, and the cast assumes Play Games is the active Social
    /// platform.
    /// </summary>
    private void getEmail()
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("Local user's email is " + ((PlayGamesLocalUser)Social.localUser).Email);
            string email = ((PlayGamesLocalUser)Social.localUser).Email;
            StartCoroutine(UserLoginWithGoogleEmail(email));
        }
        else
            Debug.Log("not authenticated");
    }

    /// <summary>
    /// Google button handler. The saved type becomes 2 before the server login, so a later launch
    /// re-authenticates through Start's type 2 branch. On failure the type returns to -1.
    /// </summary>
    public void login()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Login Success");
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 2);
                PlayerPrefs.Save();
                getEmail();
            }
            else
            {
                Debug.Log("Login failed");
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, -1);
                PlayerPrefs.Save();
            }
        });
    }

    /// <summary>
    /// Authenticates and, only on success, saves type 4 and posts the Game Center identity. A
    /// failed attempt changes nothing.
    /// </summary>
    public void loginWithGamecenter()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 4);
                PlayerPrefs.Save();
                StartCoroutine(UserLoginWithGamecenter());
            }
        });
    }

    /// <summary>
    /// Sends the local user's name and id with a fixed placeholder picture. Any non-network reply
    /// is parsed as a Reply and its token saved, then the chain jumps straight to loadNews without
    /// loading leaderboards.
    /// </summary>
    IEnumerator UserLoginWithGamecenter()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", Social.localUser.userName);
        form.AddField("gamecenterid", Social.localUser.id.ToString());
        form.AddField("pictureurl", "noImage");
        Debug.Log(" Social.localUser.userName.ToString(): " + Social.localUser.userName.ToString());

        Debug.Log("username: " + Social.localUser.userName);
        Debug.Log("gamecenterId: " + Social.localUser.id.ToString());
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LOGIN_WITH_GAMECENTER, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            // loading is set before parsing so Update starts drawing the bar; 0.2 marks the login
            // step as done.
            loading = true;
            Debug.Log("www.downloadHandler.text.ToString() " + www.downloadHandler.text.ToString());
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            PlayerPrefs.SetString(Constants.PLAYER_TOKEN, UserData.token);
            PlayerPrefs.Save();
            checkOnToken = true;
            processing = 0.2f;
            StartCoroutine(loadNews());
            Debug.Log("user logged in " + www.downloadHandler.text.ToString());
            Debug.Log("user id " + UserData.user_data.sebar_user_id);
        }

        www.Dispose();
    }

    #region FACEBOOK_LOGIN

    /// <summary>
    /// Requests profile and email read permissions; AuthCallback runs when the login dialog closes.
    /// </summary>
    public void loginWithFaceBook()
    {
        List<String> perms = new List<String>() { "public_profile", "email" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }
    private void AuthCallback(ILoginResult result)
    {
        // Tests FB.IsLoggedIn rather than the result object, so cancellation and errors both reach
        // the else branch, which only logs.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            AccessToken aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log(aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }
            FetchFBProfile();
        }
        else
        {
            Debug.Log("User cancelled login");

        }
    }

    private void FetchFBProfile()
    {
        // Graph API request for the signed-in user's name and email fields; FetchProfileCallback
        // receives the reply.
        FB.API("/me?fields=first_name,last_name,email",
            Facebook.Unity.HttpMethod.GET,
            FetchProfileCallback,
            new Dictionary<string, string>());


    }

    private void FetchProfileCallback(IGraphResult result)
    {
        Debug.Log(result.RawResult);
        // Type 1 is saved before the result is read, so it is stored even if the lookups below
        // throw.
        PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 1);
        PlayerPrefs.Save();
        // Dictionary indexers throw KeyNotFoundException for an absent key. The login coroutine
        // therefore starts only when id, email, first_name and last_name are all present.
        var jsonResult = (Dictionary<string, object>)result.ResultDictionary;
        foreach (var kvPair in jsonResult)
        {
            Debug.Log(kvPair.Key + "  -  " + kvPair.Value);
        }

        Debug.Log("Profile: first name: " + jsonResult["first_name"]);
        Debug.Log("Profile: last name: " + jsonResult["last_name"]);
        Debug.Log("Profile: id: " + jsonResult["id"]);
        Debug.Log("Profile: email: " + jsonResult["email"]);
        // The display name joins the two name parts with a space; for example, "Ann" and "Lee"
        // give "Ann Lee".
        StartCoroutine(UserLoginWithFacebookEmail("" + jsonResult["id"], "" + jsonResult["email"], jsonResult["first_name"] + " " + jsonResult["last_name"]));
    }
    #endregion

    #region GOOGLE_LOGIN
    /// <summary>
    /// Only the Google route loads leaderboards. After saving the token it calls
    /// loadPublicLeaderBoards, which leads to loadSocialLeaderBoards and then loadNews, so progress
    /// passes 0.4 and 0.6 on this path.
    /// </summary>
    IEnumerator UserLoginWithGoogleEmail(string email)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", Social.localUser.userName);
        form.AddField("email", email);
        form.AddField("googleplusid", Social.localUser.id.ToString());
        Debug.Log(" Social.localUser.userName.ToString(): " + Social.localUser.userName.ToString());

        Debug.Log("username: " + Social.localUser.userName);
        Debug.Log("googleplusid: " + Social.localUser.id.ToString());
        Debug.Log("email: " + email);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LOGIN_WITH_GOOGLE, form);
        yield return www.Send();

        // On a network error the coroutine only logs; loading stays false and no progress is
        // shown.
        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            loading = true;
            Debug.Log("www.downloadHandler.text.ToString() " + www.downloadHandler.text.ToString());
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            PlayerPrefs.SetString(Constants.PLAYER_TOKEN, UserData.token);
            PlayerPrefs.Save();
            checkOnToken = true;
            processing = 0.2f;
            loadPublicLeaderBoards();
            Debug.Log("user logged in " + www.downloadHandler.text.ToString());
            Debug.Log("user id " + UserData.user_data.sebar_user_id);
        }

        www.Dispose();
    }
    #endregion

    #region FACEBOOK_LOGIN
    /// <summary>
    /// Posts the Facebook id, email and joined name with a fixed picture value. On success it
    /// behaves like the Game Center route, going straight to loadNews.
    /// </summary>
    IEnumerator UserLoginWithFacebookEmail(string fbid, string email, string name)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", name);
        form.AddField("email", email);
        form.AddField("facebookid", fbid);
        form.AddField("pictureurl", "no imagegggggggg");

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LOGIN_WITH_FACEBOOK, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            loading = true;
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            PlayerPrefs.SetString(Constants.PLAYER_TOKEN, UserData.token);
            PlayerPrefs.Save();
            checkOnToken = true;
            processing = 0.2f;
            StartCoroutine(loadNews());
            Debug.Log("user logged in " + www.downloadHandler.text.ToString());
            Debug.Log("user id " + UserData.user_data.sebar_user_id);
        }
        www.Dispose();
    }
    #endregion
    #region USER
    /// <summary>
    /// Exchanges the saved token for fresh user data. A network error or status "1" reveals the
    /// login buttons and leaves loading false. Any other status resumes loading at 0.2 and
    /// continues with loadNews.
    /// </summary>
    IEnumerator UserLoginWithToken()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_USER_DATA, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
            loading = false;
            loginButton.gameObject.SetActive(true);
            loginEmailButton.gameObject.SetActive(true);
            loginFacebookButton.gameObject.SetActive(true);
            skipButton.gameObject.SetActive(true);
        }
        else
        {
            // UserData is replaced even when the server refuses the token, so the refused reply
            // stays in UserData until another login succeeds.
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            Debug.Log("UserLoginWithToken: User data received");
            if (UserData.status.Equals("1"))
            {
                loading = false;
                loginButton.gameObject.SetActive(true);
                loginEmailButton.gameObject.SetActive(true);
                loginFacebookButton.gameObject.SetActive(true);
                skipButton.gameObject.SetActive(true);


            }
            else
            {
                loading = true;
                checkOnToken = true;
                processing = 0.2f;
                StartCoroutine(loadNews());
            }
        }
        www.Dispose();
    }

    #endregion

    #region NEWS
    /// <summary>
    /// Fetches up to 100 all-time public scores centred on the player. When the user is not
    /// authenticated nothing happens, and a null result only logs; in either case neither the
    /// social fetch nor loadNews is started from here.
    /// </summary>
    private void loadPublicLeaderBoards()
    {
        if (Social.localUser.authenticated)
        {
            LeaderboardCollection lConllection = LeaderboardCollection.Public;
            Debug.Log("Leaderboard ID:  " + LeaderboardID);

            (Social.Active as PlayGamesPlatform).LoadScores(

                                        LeaderboardID, LeaderboardStart.PlayerCentered, 100, lConllection,
                                        LeaderboardTimeSpan.AllTime, (data) =>
                                        {

                                            if (data != null)
                                            {
                                                loadPublicLeaderBoard(data);
                                                loadSocialLeaderBoards();
                                            }
                                            else
                                            {
                                                Debug.Log("Data Not Assigned");
                                            }
                                        }
                                    );

        }
    }

    private void loadSocialLeaderBoards()
    {
        if (Social.localUser.authenticated)
        {
            // Same query on the social collection. On the Google route, its callback is the step
            // that starts loadNews.
            LeaderboardCollection lConllection = LeaderboardCollection.Social;
            Debug.Log("Leaderboard ID:  " + LeaderboardID);

            (Social.Active as PlayGamesPlatform).LoadScores(

                                        LeaderboardID, LeaderboardStart.PlayerCentered, 100, lConllection,
                                        LeaderboardTimeSpan.AllTime, (data) =>
                                        {

                                            if (data != null)
                                            {
                                                loadSocialLeaderBoard(data);
                                                StartCoroutine(loadNews());
                                            }
                                            else
                                            {
                                                Debug.Log("Data Not Assigned");
                                            }
                                        }
                                    );

        }
    }

    /// <summary>
    /// Wraps each score in a LeaderBoardItem and appends it. Existing entries are kept, so a second
    /// login in the same session adds to them.
    /// </summary>
    private void loadPublicLeaderBoard(LeaderboardScoreData data)
    {
        foreach (var item in data.Scores)
        {
            publicLeaderboard.Add(new LeaderBoardItem(item));
        }
        processing = 0.4f;
    }
    private void loadSocialLeaderBoard(LeaderboardScoreData data)
    {
        foreach (var item in data.Scores)
        {
            socialLeaderboard.Add(new LeaderBoardItem(item));
        }

        processing = 0.6f;
    }

    /// <summary>
    /// Fetches news with a GET. Whatever the outcome, lastInvitation is reset, progress moves to
    /// 0.9 and loadTeam runs, so a news failure does not stop the loading chain. In that case news
    /// keeps its previous value.
    /// </summary>
    IEnumerator loadNews()
    {
        UnityWebRequest www = UnityWebRequest.Get(Constants.URL_GET_NEWS);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            news = JsonUtility.FromJson<NewsResponse>(www.downloadHandler.text.ToString());
            processing = 0.8f;
            Debug.Log("news: " + www.downloadHandler.text.ToString());
        }
        instance.lastInvitation = null;
        processing = 0.9f;
        loadTeam();
     
        www.Dispose();
    }

    /// <summary>
    /// Public coroutine, so callers must run it with StartCoroutine. It sends the saved session
    /// token with the device token as "fcmtoken"; the reply is only logged.
    /// </summary>
    public IEnumerator updateUserDeviceToken(string device_token)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("fcmtoken", device_token);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_UPDATE_USER, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("updateUserDeviceToken: Error www is " + www.error);
        }
        else
        {
            Debug.Log("updateUserDeviceToken result " + www.downloadHandler.text.ToString());
        }
        www.Dispose();
    }

    /// <summary>
    /// The user_id argument is sent in the "email" field. The room_id parameter hides the class
    /// field of the same name, so the argument is what gets posted, not the field.
    /// </summary>
    public IEnumerator sendUserInvitation(string user_id,string room_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("room", room_id);
        form.AddField("email", user_id);
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_SEND_INVITATION, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("sendUserInvitation result " + www.downloadHandler.text.ToString());
        }
        www.Dispose();
    }


    /// <summary>
    /// Branches on the team number in UserData. Non-zero fetches the team and its contest; zero
    /// clears currentContest and fetches invitations. Both paths end by setting processing to 1,
    /// which lets Update leave the loading screen.
    /// </summary>
    public void loadTeam()
    {
        Debug.Log("loadTeam");
        if (UserData.user_data.user_team!= 0)
        {
            StartCoroutine(sendTeamPost());
        }
        else
        {
            currentContest = null;
            StartCoroutine(loadNoTeamNotifications());
        }
    }

    /// <summary>
    /// Chooses the endpoint from the team number. Called from loadTeam the team is always 0, so the
    /// invitation list is used; a caller whose user has a team gets the contest invitation list
    /// instead.
    /// </summary>
    public IEnumerator loadNoTeamNotifications()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        string url = Constants.URL_LIST_CONTEST_INVITATIONS;
        if (instance.UserData.user_data.user_team == 0)
        {
            url = Constants.URL_GET_INVITATIONS_LIST;
        }
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            if (instance.UserData.user_data.user_team == 0)
            {
                TeamInvitationsRespons responce = JsonUtility.FromJson<TeamInvitationsRespons>(www.downloadHandler.text.ToString());
                // Status 0 means success here; any other status stores an empty array. On a
                // network error both arrays keep their previous values.
                if (responce.status == 0)
                {
                    noTeamInvitations = responce.ListOfInvitation;
                }
                else
                {
                    noTeamInvitations = new TeamInvitation[0];
                }
            }
            else
            {
                TeamInvitationsRespons2 responce = JsonUtility.FromJson<TeamInvitationsRespons2>(www.downloadHandler.text.ToString());
                if (responce.status == 0)
                {
                    teamContestInvitations = responce.ListOfInvitation;
                }
                else
                {
                    teamContestInvitations = new TeamContestInvitation[0];
                }
            }
        }
        // Set on every outcome, so a failed request still completes loading.
        processing = 1;
        www.Dispose();

    }


    /// <summary>
    /// Two requests in sequence: the team is loaded first, and the contest request is sent only if
    /// that succeeds. currentContest is stored for a status other than 1 with contest_data present
    /// and cleared otherwise; on a network error in the second request it keeps its old value.
    /// </summary>
    private IEnumerator sendTeamPost()
    {
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
        form.AddField("teamid", UserData.user_data.user_team.ToString());
        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_GET_TEAM, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
        }
        else
        {
            Debug.Log("loaded team " + www.downloadHandler.text.ToString());
            // Team_Info is parsed from any reply that is not a network error.
            instance.Team_Info = JsonUtility.FromJson<UserTeam>(www.downloadHandler.text.ToString());

            WWWForm form2 = new WWWForm();
            form2.AddField("token", PlayerPrefs.GetString(Constants.PLAYER_TOKEN));
            UnityWebRequest www2 = UnityWebRequest.Post(Constants.URL_TEAM_CONTEST, form2);
            yield return www2.Send();

            if (www2.isNetworkError)
            {
                Debug.Log("Error www is " + www2.error);
            }
            else
            {
                Debug.Log("response team " + www2.downloadHandler.text.ToString());
                ContestResponse responce = JsonUtility.FromJson<ContestResponse>(www2.downloadHandler.text.ToString());
                if (responce.status != 1)
                {
                    if (responce.contest_data!=null)
                    {
                        currentContest = responce;
                        Debug.Log("currentContest status "+currentContest.contest_data.team_constant_status);

                    }else{
                        currentContest = null;

                    }

                }
                else
                {
                    currentContest = null;
                }

            }
            // www2 is disposed inside this branch because it exists only when the team request
            // succeeded.
            www2.Dispose();
        }
        // Reached on every outcome, including a failed team request, so loading still completes.
        processing = 1;
        www.Dispose();

    }


    #endregion

    #region REGISTER/LOGIN/FORGOT_PASSWORD

    /// <summary>
    /// The three panels of the email flow. Each Open method below shows exactly one of them, and
    /// CloseLoginCanvas hides all three.
    /// </summary>
    public GameObject registerCanvas;
    public GameObject loginCanvas;
    public GameObject forgotPasswordCanvas;
    public InputField remail;
    public InputField rname;
    public InputField rpassword;
    public InputField lemail;
    public InputField lpassword;
    public InputField femail;
    /// <summary>
    /// Busy indicators shown while a request runs and hidden when its coroutine ends, on success or
    /// failure.
    /// </summary>
    public GameObject loadingLogin;
    public GameObject loadingRegister;
    public GameObject loadingForgot;
    /// <summary>
    /// Validation and error labels. r_wrong_email2 is the one shown when the server refuses a
    /// registration or the request fails.
    /// </summary>
    public Text r_wrong_email;
    public Text r_wrong_email2;

    public Text r_wrong_name;
    public Text r_wrong_password;
    public Text l_wrong_email;
    public Text l_wrong_password;
    public Text f_wrong_email;

    public void OpenForgotPassword()
    {
        registerCanvas.SetActive(false);
        loginCanvas.SetActive(false);
        forgotPasswordCanvas.SetActive(true);
    }
    public void OpenRegister()
    {
        registerCanvas.SetActive(true);
        loginCanvas.SetActive(false);
        forgotPasswordCanvas.SetActive(false);
    }

    public void OpenLogin()
    {
        registerCanvas.SetActive(false);
        loginCanvas.SetActive(true);
        forgotPasswordCanvas.SetActive(false);
    }
    public void CloseLoginCanvas()
    {
        registerCanvas.SetActive(false);
        loginCanvas.SetActive(false);
        forgotPasswordCanvas.SetActive(false);
    }

    /// <summary>
    /// Validation runs first and updates the error labels. The originalText of each field's
    /// InputArabiScript component is then sent, rather than the InputField text.
    /// </summary>
    public void RegisterNow()
    {
        if (!isValidRegister())
        {
            return;
        }
        loadingRegister.SetActive(true);
        InputArabiScript i_email = remail.gameObject.GetComponent<InputArabiScript>();
        InputArabiScript i_password = rpassword.gameObject.GetComponent<InputArabiScript>();
        InputArabiScript i_name = rname.gameObject.GetComponent<InputArabiScript>();
        StartCoroutine(UserRegisterWithEmailAndPassword(i_name.originalText, i_email.originalText, i_password.originalText));
    }

        /// <summary>
        /// Posts name, email and password. Success saves type 3 and the token and continues the
        /// loading chain at loadNews.
        /// </summary>
        IEnumerator UserRegisterWithEmailAndPassword(string name, string email, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", name);
        form.AddField("email", email);
        form.AddField("password", password);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_REGISTER, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
            r_wrong_email2.gameObject.SetActive(true);
            r_wrong_email.gameObject.SetActive(false);
        }
        else
        {            
            Debug.Log("user status "+UserData.status);
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            Debug.Log("user status " + UserData.status);
            // A status longer than one character counts as a refusal. For example, "0" continues
            // as a success, while any longer status string shows the refusal label.
            if (UserData.status.Length>1)
            {
                r_wrong_email2.gameObject.SetActive(true);
                r_wrong_email.gameObject.SetActive(false);

            }
            else
            {
                // CloseLoginCanvas hides the form so the progress bar drawn by Update is visible.
                loading = true;
                CloseLoginCanvas();
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 3);
                PlayerPrefs.Save();

                PlayerPrefs.SetString(Constants.PLAYER_TOKEN, UserData.token);
                PlayerPrefs.Save();
                checkOnToken = true;
                processing = 0.2f;
                StartCoroutine(loadNews());
                Debug.Log("user logged in " + www.downloadHandler.text.ToString());
                Debug.Log("user id " + UserData.user_data.sebar_user_id);
            }
            
        }
        loadingRegister.SetActive(false);
        www.Dispose();
    }


    /// <summary>
    /// Same pattern as RegisterNow for the login form: validate, then post the originalText values.
    /// </summary>
    public void LoginNow()
    {
        if (!isValidLogin())
        {
            return;
        }
        loadingLogin.SetActive(true);
        InputArabiScript i_email = lemail.gameObject.GetComponent<InputArabiScript>();
        InputArabiScript i_password = lpassword.gameObject.GetComponent<InputArabiScript>();
        StartCoroutine(UserLoginWithEmailAndPassword(i_email.originalText, i_password.originalText));
    }

        /// <summary>
        /// Unlike registration, only status "1" counts as a refusal here. The wrong-password label
        /// is shown for that and for network errors. Success stores type 3, the same type used
        /// after registration.
        /// </summary>
        IEnumerator UserLoginWithEmailAndPassword(string email, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", password);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_LOGIN_WITH_EMAIL, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
            l_wrong_password.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("user status " + UserData.status);
            UserData = JsonUtility.FromJson<Reply>(www.downloadHandler.text.ToString());
            Debug.Log("user status " + UserData.status);
            if (UserData.status.Equals("1"))
            {
                l_wrong_password.gameObject.SetActive(true);

            }
            else
            {
                loading = true;
                CloseLoginCanvas();
                PlayerPrefs.SetInt(Constants.PLAYER_LOGIN_TYPE, 3);
                PlayerPrefs.Save();

                PlayerPrefs.SetString(Constants.PLAYER_TOKEN, UserData.token);
                PlayerPrefs.Save();
                checkOnToken = true;
                processing = 0.2f;
                StartCoroutine(loadNews());
                Debug.Log("user logged in " + www.downloadHandler.text.ToString());
                Debug.Log("user id " + UserData.user_data.sebar_user_id);
            }

        }
        loadingLogin.SetActive(false);
        www.Dispose();
    }


    /// <summary>
    /// On a validation failure the email label is shown and nothing is sent; on success the label
    /// is hidden before the request starts.
    /// </summary>
    public void ForgotPasswordNow()
    {
        if (!isValidForgot())
        {
            f_wrong_email.gameObject.SetActive(true);
            return;            
        }
        f_wrong_email.gameObject.SetActive(false);

        loadingForgot.SetActive(true);
        InputArabiScript i_email = femail.gameObject.GetComponent<InputArabiScript>();

        StartCoroutine(UserForogotHisPassword(i_email.originalText));
    }


     /// <summary>
     /// Any reply that is not a network error returns to the login form, whatever its content. Only
     /// network errors show the email label again.
     /// </summary>
     IEnumerator UserForogotHisPassword(string email)
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email);

        UnityWebRequest www = UnityWebRequest.Post(Constants.URL_FORGOT_PASSWORD, form);
        yield return www.Send();

        if (www.isNetworkError)
        {
            Debug.Log("Error www is " + www.error);
            f_wrong_email.gameObject.SetActive(true);
        }
        else
        {
            CloseLoginCanvas();
            OpenLogin();
        }
        loadingForgot.SetActive(false);
        www.Dispose();
    }

    /// <summary>
    /// Both checks always run, so both labels update in one pass. Passwords need at least 8
    /// characters: "abc12345" passes, "abc1234" fails.
    /// </summary>
    private bool isValidLogin(){
         InputArabiScript i_email = lemail.gameObject.GetComponent<InputArabiScript>();
        
        bool isValid = true;
        if (!IsValidEmailAddress(i_email.originalText))
        {
            l_wrong_email.gameObject.SetActive(true);
            isValid = false;
        }
        else
        {
            l_wrong_email.gameObject.SetActive(false);
        }

        InputArabiScript i_password = lpassword.gameObject.GetComponent<InputArabiScript>();
        if (i_password.originalText.Length < 8)
        {
            l_wrong_password.gameObject.SetActive(true);
            isValid = false;
        }
        else
        {
            l_wrong_password.gameObject.SetActive(false);
        }
        return isValid;
    }

    /// <summary>
    /// Same approach for three fields. Names need at least 3 characters, so "Al" fails and "Ali"
    /// passes.
    /// </summary>
    private bool isValidRegister(){
        InputArabiScript i_email = remail.gameObject.GetComponent<InputArabiScript>();
        InputArabiScript i_password = rpassword.gameObject.GetComponent<InputArabiScript>();
        InputArabiScript i_name = rname.gameObject.GetComponent<InputArabiScript>();

        bool isValid = true;
        if (!IsValidEmailAddress(i_email.originalText))
        {
            r_wrong_email.gameObject.SetActive(true);
            isValid = false;
        }
        else
        {
            r_wrong_email.gameObject.SetActive(false);
        }
        if (i_password.originalText.Length < 8)
        {
            r_wrong_password.gameObject.SetActive(true);
            isValid = false;
        }
        else
        {
            r_wrong_password.gameObject.SetActive(false);
        }
        if (i_name.originalText.Length < 3)
        {
            r_wrong_name.gameObject.SetActive(true);
            isValid = false;
        }
        else
        {
            r_wrong_name.gameObject.SetActive(false);
        }
        return isValid;
    }


    /// <summary>
    /// Only the email format is checked; ForgotPasswordNow shows the label when this returns false.
    /// </summary>
    private bool isValidForgot()
    {
        InputArabiScript i_email = femail.gameObject.GetComponent<InputArabiScript>();
        return IsValidEmailAddress(i_email.originalText);
    }

    private bool IsValidEmailAddress(string s)
    {
        Regex regex = new Regex(@"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
        return regex.IsMatch(s);
    }
    #endregion
}
