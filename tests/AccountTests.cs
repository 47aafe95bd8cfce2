// Choosing the language, registering, signing in and out, the Arabic text and UserManager's public
// calls; then the rules they rest on: the login and register field checks and ArabicFixer's shaping.
using System;
using System.Collections.Generic;
using System.Linq;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvoLia;

public class AccountTests
{
    /// <summary>
    /// Each use gives a new number, and the tests join it with the process id, so the ids and
    /// emails they make differ between tests and between test processes.
    /// </summary>
    private static int ids;
    /// <summary>
    /// Read back from PlayerPrefs; the sign-out checks expect an empty string here.
    /// </summary>
    private static string Token { get { return PlayerPrefs.GetString(Constants.PLAYER_TOKEN); } }
    private static UserManager Um { get { return UserManager.instance; } }
    /// <summary>
    /// List.Find gives null when no server user has that email; the registration check relies on
    /// this to wait until the account appears.
    /// </summary>
    private static Server.WebApiServer.User ServerUser(string email) { return Game.Api.Users.Find(u => u.sebar_user_email == email); }

    /// <summary>The login screen of a player who chose the language before (no sign-in yet).</summary>
    private static void LoginScreen()
    {
        Game.Start(prefs: new Dictionary<string, object> { ["first_time"] = 1 });
    }

    /// <summary>A returning player with that login type and token: Start signs in.</summary>
    private static void ComeBack(int type, string token)
    {
        // The saved login type is one of the numbers the tests expect after each sign-in: 1
        // Facebook, 2 Google Play, 3 email, 4 Game Center, and -1 when nobody is signed in.
        Game.Start(prefs: new Dictionary<string, object> { ["first_time"] = 1, [Constants.PLAYER_LOGIN_TYPE] = type, [Constants.PLAYER_TOKEN] = token });
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Game.Do("wait 0.3");
    }

    /// <summary>
    /// activeInHierarchy, so a flag counts as hidden when it or any of its parents is inactive.
    /// </summary>
    private static bool Shown(GameObject go) { return go.activeInHierarchy; }

    [Fact]
    public void FirstRunLanguageChoiceShapesTheTexts()
    {
        Game.Start("ChooseLanguage");
        Game.Do("click ChooseLanguageManager.setArabic");
        Game.Until(() => Game.InScene("LoginSceneiOS"), 5, "the login scene");
        Game.Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("arabic"));
        string arabic = Game.Show();
        Assert.Contains("Caption \"\uFEDA\uFE91 \uFEFC\uFEEB\uFE83\"", arabic);
        Assert.Contains("<banner_ar>", arabic);
        Assert.Contains("ArabicLogo <logo_ar>", arabic);
        Assert.DoesNotContain("logo_en", arabic);
        // After choosing Arabic on the first-run screen the language canvas is still shown; only
        // the English choice hides it and shows the login buttons.
        Assert.True(Shown(Um.LanguageCanvas));

        Game.Do("click UserManager.setEnglish", "wait 0.1");
        Assert.Equal(0, PlayerPrefs.GetInt("arabic"));
        string english = Game.Show();
        Assert.Contains("Caption \"Welcome\"", english);
        Assert.Contains("<banner_en>", english);
        Assert.Contains("EnglishLogo <logo_en>", english);
        Assert.DoesNotContain("logo_ar", english);
        Assert.False(Shown(Um.LanguageCanvas));
        Assert.True(Shown(Um.loginEmailButton.gameObject) && Shown(Um.skipButton.gameObject) && Shown(Um.loginFacebookButton.gameObject));

        // From the settings: ThemeManager reloads the login scene in the language chosen.
        UserManager before = Um;
        Game.Do("click ThemeManager.setArabic");
        Game.Until(() => Um != before && Game.Show().Contains("<banner_ar>"), 5, "the Arabic login scene");
        Assert.Equal(1, PlayerPrefs.GetInt("arabic"));
        Assert.False(Shown(Um.LanguageCanvas));
        Assert.True(Shown(Um.loginEmailButton.gameObject));
    }

    [Fact]
    public void RegisterByEmailReachesHome()
    {
        string email = Game.RegisterToHome();
        Assert.Equal(email, Um.UserData.user_data.sebar_user_email);
        // A sign-up by email saves login type 3, the same type a sign-in by email saves.
        Assert.Equal(3, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal(ServerUser(email).token, Token);
        Assert.Contains("CashText \"500\"", Game.Show("GameManager"));
        // SignedInOnly appears only for a signed-in player; the guest test checks that it is
        // absent.
        Assert.Contains("SignedInOnly", Game.Show());

        // The same email again is refused with the "can't be registered" flag.
        Game.Start();
        Game.Do("click UserManager.setEnglish", "click UserManager.OpenRegister", "type UserManager.rname Again",
            "type UserManager.remail " + email, "type UserManager.rpassword secret123", "click UserManager.RegisterNow");
        Game.Until(() => Shown(Um.r_wrong_email2.gameObject), 10, "the taken-email flag");
        // The server still holds a single account for the email, so the refused attempt created
        // nothing.
        Assert.Equal(1, Game.Api.Users.Count(u => u.sebar_user_email == email));
        Assert.True(Game.InScene("LoginSceneiOS"));
    }

    [Fact]
    public void SignInByEmailFlagsThenReachesHome()
    {
        string email = Game.RegisterToHome();
        LoginScreen();
        // Replacing the @ makes the email fail the form check; the flag is asserted at once, with
        // no wait and no loading panel, because nothing is sent to the server.
        Game.Do("click UserManager.OpenLogin", "type UserManager.lemail " + email.Replace("@", " at "),
            "type UserManager.lpassword secret123", "click UserManager.LoginNow");
        Assert.True(Shown(Um.l_wrong_email.gameObject));
        Assert.False(Shown(Um.loadingLogin));

        // The corrected email clears its flag straight away, but the wrong password is caught only
        // by the server, so the test waits for that flag.
        Game.Do("type UserManager.lemail " + email, "type UserManager.lpassword wrongpass1", "click UserManager.LoginNow");
        Assert.False(Shown(Um.l_wrong_email.gameObject));
        Game.Until(() => Shown(Um.l_wrong_password.gameObject) && !Shown(Um.loadingLogin), 10, "the wrong-password flag");
        // A failed sign-in leaves the saved login type at -1.
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));

        Game.Do("type UserManager.lpassword secret123", "click UserManager.LoginNow");
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Assert.Equal(email, Um.UserData.user_data.sebar_user_email);
        Assert.Equal(3, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal(ServerUser(email).token, Token);
    }

    [Fact]
    public void ForgotPasswordAsksTheServerAndOpensLogin()
    {
        string email = Game.RegisterToHome();
        LoginScreen();
        // "nobody" fails the form check at once; only the real email reaches the server, which
        // records it in PasswordResets.
        Game.Do("click UserManager.OpenForgotPassword", "type UserManager.femail nobody", "click UserManager.ForgotPasswordNow");
        Assert.True(Shown(Um.f_wrong_email.gameObject));
        Game.Do("type UserManager.femail " + email, "click UserManager.ForgotPasswordNow");
        Assert.False(Shown(Um.f_wrong_email.gameObject));
        Game.Until(() => Shown(Um.loginCanvas), 10, "the login form");
        Assert.False(Shown(Um.forgotPasswordCanvas));
        Assert.Contains(email, Game.Api.PasswordResets);
    }

    [Fact]
    public void FacebookSignInReachesHomeAndCancelledStays()
    {
        LoginScreen();
        // Before this test sets the FB_USER_* variables, the click leaves the player on the login
        // scene without saving a login type.
        Game.Do("click UserManager.loginWithFaceBook", "wait 0.3");
        Assert.True(Game.InScene("LoginSceneiOS"));
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));

        string id = "fb" + ++ids + "x" + Environment.ProcessId;
        Environment.SetEnvironmentVariable("FB_USER_ID", id);
        Environment.SetEnvironmentVariable("FB_USER_FIRST_NAME", "Fay");
        Environment.SetEnvironmentVariable("FB_USER_LAST_NAME", "Book");
        Environment.SetEnvironmentVariable("FB_USER_EMAIL", id + "@example.com");
        Game.Do("click UserManager.loginWithFaceBook");
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        // The profile name is the first and last names joined with a space.
        Assert.Equal("Fay Book", Um.UserData.user_data.sebar_user_name);
        Server.WebApiServer.User user = ServerUser(id + "@example.com");
        Assert.Equal(id, user.sebar_user_facebook_id);
        Assert.Equal(user.token, Token);
    }

    [Fact]
    public void GooglePlaySignInLoadsBothLeaderboards()
    {
        LoginScreen();
        string id = "g" + ++ids + "x" + Environment.ProcessId;
        Environment.SetEnvironmentVariable("GPG_PLAYER_ID", id);
        Environment.SetEnvironmentVariable("GPG_PLAYER_NAME", "Gia");
        Environment.SetEnvironmentVariable("GPG_PLAYER_EMAIL", id + "@example.com");
        // A score this player reported after an earlier game (as DataUtil.AddScore does).
        Social.localUser.Authenticate(ok => Social.ReportScore(4321, Um.LeaderboardID, _ => { }));
        Game.Do("click UserManager.login");
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Assert.Equal(2, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal(id, ServerUser(id + "@example.com").sebar_user_google_id);
        Assert.Equal("Gia", Um.UserData.user_data.sebar_user_name);
        // Each board must hold exactly one entry for this player (Single throws otherwise), with
        // the reported score and the Google Play name.
        foreach (List<LeaderBoardItem> board in new[] { Um.publicLeaderboard, Um.socialLeaderboard })
        {
            LeaderBoardItem mine = board.Single(i => i.data.userID == id);
            Assert.Equal(4321, mine.data.value);
            Assert.Equal("Gia", mine.user_name);
        }
    }

    [Fact]
    public void GameCenterSignInAndReturningPlayer()
    {
        LoginScreen();
        Game.Do("click UserManager.loginWithGamecenter", "wait 0.2");
        Assert.True(Game.InScene("LoginSceneiOS"));

        string id = "gc" + ++ids + "x" + Environment.ProcessId;
        Environment.SetEnvironmentVariable("GPG_PLAYER_ID", id);
        Environment.SetEnvironmentVariable("GPG_PLAYER_NAME", "Cen");
        // The Game Center sign-in is started through iosLogin's click listeners, invoked directly
        // rather than through a Game.Do click.
        Um.iosLogin.onClick.Invoke();
        Game.Until(() => Game.InScene("Home"), 15, "Home");
        Assert.Equal(4, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Server.WebApiServer.User user = Game.Api.Users.Single(u => u.gamecenter_id == id);
        Assert.Equal("Cen", user.sebar_user_name);
        Assert.Equal(user.sebar_user_id, Um.UserData.user_data.sebar_user_id);

        // A returning player with type 4 and the saved token is signed in as the same server user.
        ComeBack(4, Token);
        Assert.Equal(user.sebar_user_id, Um.UserData.user_data.sebar_user_id);
    }

    [Fact]
    public void GuestPlaysWithTheLocalProfile()
    {
        int users = Game.Api.Users.Count;
        // The seeded coins and name are what a guest's home screen shows, since no server profile
        // exists.
        Game.Start(prefs: new Dictionary<string, object> { [Constants.PLAYER_USER_COINS] = 250, [Constants.PLAYER_USER_NAME] = "Gus" });
        Game.Do("click UserManager.setEnglish", "click UserManager.skipLogin");
        Game.Until(() => Game.InScene("HomeNoLogin"), 10, "HomeNoLogin");
        Game.Do("wait 0.3");
        // A guest's user id is -1, and the check on the user count shows that no server account
        // was made.
        Assert.Equal(-1, Um.UserData.user_data.sebar_user_id);
        Assert.Equal("Gus", Um.UserData.user_data.sebar_user_name);
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal("", Token);
        string home = Game.Show();
        Assert.Contains("CashText \"250\"", home);
        Assert.DoesNotContain("SignedInOnly", home);
        Assert.Equal(users, Game.Api.Users.Count);
    }

    [Fact]
    public void SavedTokenSignsInAndRejectedTokenSignsOut()
    {
        string email = Game.RegisterToHome();
        string token = Token;
        ComeBack(3, token);
        Assert.Equal(email, Um.UserData.user_data.sebar_user_email);
        // A network error while loading the team invitations still reaches Home.
        string invitations = Constants.URL_GET_INVITATIONS_LIST;
        Constants.URL_GET_INVITATIONS_LIST = "http://127.0.0.1:1/";
        try { ComeBack(3, token); }
        finally { Constants.URL_GET_INVITATIONS_LIST = invitations; }

        // Checked every 30 s: still valid, then rejected once the server gave out another token.
        Engine.Skip(31);
        Game.Do("wait 0.5");
        Assert.True(Game.InScene("Home"));
        // Giving the server user another token makes the saved one stale, so the next check signs
        // the player out and clears the type and token.
        ServerUser(email).token = "signed-in-elsewhere";
        Engine.Skip(31);
        Game.Until(() => Game.InScene("LoginSceneiOS"), 10, "the login scene");
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal("", Token);

        // A rejected saved token leaves the returning player at the login buttons.
        Game.Start(prefs: new Dictionary<string, object> { ["first_time"] = 1, [Constants.PLAYER_LOGIN_TYPE] = 3, [Constants.PLAYER_TOKEN] = token });
        Game.Until(() => Shown(Um.loginEmailButton.gameObject), 10, "the login buttons");
        Game.Do("wait 0.5");
        Assert.True(Game.InScene("LoginSceneiOS"));
    }

    [Fact]
    public void LogOutAndExit()
    {
        string email = Game.RegisterToHome();
        string token = Token;
        // Game.Warp is read under a lock because the chat connection updates it from other
        // threads; the wait makes sure there is a connection for the sign-out to close.
        Game.Until(() => { lock (Game.Warp) return Game.Warp.Users.ContainsKey(email); }, 10, "the chat connection");
        Game.Do("click GameManager.onExitClicked");
        Assert.True(Shown(Game.The<GameManager>().ExitCanvas));
        // HideExitCanvas ends in the login scene with the player signed out and removed from the
        // chat users.
        Game.Do("click GameManager.HideExitCanvas");
        Game.Until(() => Game.InScene("LoginSceneiOS"), 5, "the login scene");
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal("", Token);
        lock (Game.Warp) Assert.False(Game.Warp.Users.ContainsKey(email));

        ComeBack(3, token);
        // Setting 2 lives before signing out shows that returning to the login screen resets
        // p_lifes to 5.
        PlayerPrefs.SetInt("p_lifes", 2);
        Game.Until(() => { lock (Game.Warp) return Game.Warp.Users.ContainsKey(email); }, 10, "the chat connection");
        Game.Do("click GameManager.goToLoginScreen");
        // Waiting for Um != null as well makes sure the new scene's UserManager exists before its
        // buttons are checked.
        Game.Until(() => Game.InScene("LoginSceneiOS") && Um != null, 5, "the login scene");
        lock (Game.Warp) Assert.False(Game.Warp.Users.ContainsKey(email));
        Assert.Equal(-1, PlayerPrefs.GetInt(Constants.PLAYER_LOGIN_TYPE));
        Assert.Equal("", Token);
        Assert.Equal(5, PlayerPrefs.GetInt("p_lifes"));
        Game.Do("wait 0.2");
        Assert.True(Shown(Um.loginEmailButton.gameObject));

        ComeBack(3, token);
        // ExitApp requests the quit and shows the exit message; the test can still inspect the
        // scene because the engine only records the request.
        Game.Do("click GameManager.onExitClicked", "click GameManager.ExitApp");
        Assert.True(Engine.QuitRequested);
        Assert.True(Shown(Game.The<GameManager>().ExitCanvasMessage));
    }

    [Fact]
    public void ArabicAndPersianTextShownShaped()
    {
        // The Persian example: RtlText shows its text shaped, line by line.
        Game.Start("UPersianExample");
        UPersian.Components.RtlText up = Game.The<UPersian.Components.RtlText>();
        // BaseText keeps the text as written, while text holds the shaped form, written in reverse
        // order for right-to-left display.
        Assert.Equal("سلام بدون نیاز به تغییر متن!", up.BaseText);
        Assert.StartsWith("!\uFEE6\uFE98\uFEE3 ", up.text);
        Assert.EndsWith(" \uFEE5\uFEED\uFEAA\uFE91 \uFEE1\uFEFC\uFEB3", up.text);
        up.text = "سلام\nپیام";
        // With a newline, each line is shaped on its own and the lines keep their order.
        Assert.Equal("\uFEE1\uFEFC\uFEB3\n\uFEE1\uFE8E\uFBFF\uFB58", up.text);

        // ArabicRunTime reshapes its field on each change (and keeps what it shows).
        Game.Do("type ArabicRunTime.input بلا");
        Assert.Equal("\uFEFC\uFE91", Game.The<ArabicRunTime>().GetComponent<InputField>().text);
        // Typing on after the shaped text shapes what was typed, not the shown text again.
        Game.Do("type ArabicRunTime.input \uFEFC\uFE91ب");
        // The field already shows shaped text, so the expected value is the shaping of the letters
        // as typed, which shows that the script keeps what was typed.
        Assert.Equal(ArabicFixer.Fix("بلاب", false, false), Game.The<ArabicRunTime>().GetComponent<InputField>().text);

        // InputArabiScript shows the typed text shaped and keeps it as typed for the server.
        Game.Start();
        Game.Do("click UserManager.setArabic", "click UserManager.OpenRegister", "type UserManager.rname سلام");
        Assert.Equal("\uFEE1\uFEFC\uFEB3", Um.rname.text);
        // originalText keeps the name as typed for the server, while the field shows the shaped
        // form.
        Assert.Equal("سلام", Um.rname.GetComponent<InputArabiScript>().originalText);
        Game.Do("type UserManager.rname \uFEE1\uFEFC\uFEB3 ب");
        Assert.Equal("سلام ب", Um.rname.GetComponent<InputArabiScript>().originalText);
        Assert.Equal(ArabicFixer.Fix("سلام ب", false, false), Um.rname.text);
    }

    [Fact]
    public void DeviceTokenAndInvitationReachTheServer()
    {
        string email = Game.RegisterToHome();
        Server.WebApiServer.User me = ServerUser(email);
        // The word after the method name is passed to updateUserDeviceToken as its argument; a
        // token built from the user id makes the server-side check unique.
        Game.Do("click UserManager.updateUserDeviceToken fcm-" + me.sebar_user_id);
        Game.Until(() => me.fcm_token == "fcm-" + me.sebar_user_id, 5, "the device token");
        // The invitation coroutine is started directly on UserManager, and the test waits until
        // the server holds an invitation from this user.
        Um.StartCoroutine(Um.sendUserInvitation("friend@example.com", "room7"));
        Game.Until(() => Game.Api.GameInvitations.Any(i => i.user_id == me.sebar_user_id), 5, "the invitation");
        Server.WebApiServer.GameInvitation sent = Game.Api.GameInvitations.Single(i => i.user_id == me.sebar_user_id);
        Assert.Equal("friend@example.com", sent.email);
        Assert.Equal("room7", sent.room);
    }

    // ---- rules ----

    [Fact]
    public void FieldChecksFlagEachBadFieldAndSendNothing()
    {
        Game.Start();
        Game.Do("click UserManager.setEnglish", "click UserManager.OpenRegister");
        // The order of the flags matches each case's bad index: 0 name, 1 email, 2 password.
        Text[] flags = { Um.r_wrong_name, Um.r_wrong_email, Um.r_wrong_password };
        // Each case has one bad field: the name, the email or the password.
        (int bad, string name, string email, string password)[] cases =
        {
            (0, "Al", "al@example.com", "secret123"),
            (1, "Alice", "alice.example.com", "secret123"),
            (2, "Alice", "alice@example.com", "short12"),
        };
        int users = Game.Api.Users.Count;
        foreach (var c in cases)
        {
            Game.Do("type UserManager.rname " + c.name, "type UserManager.remail " + c.email, "type UserManager.rpassword " + c.password,
                "click UserManager.RegisterNow", "wait 0.1");
            // Exactly the flag of the bad field must be shown; for bad = 1 the expected pattern is
            // false, true, false.
            Assert.Equal(new[] { 0, 1, 2 }.Select(i => i == c.bad), flags.Select(f => Shown(f.gameObject)));
        }
        Assert.Equal(users, Game.Api.Users.Count);

        // Three letters and eight characters are enough.
        string email = "ali" + ++ids + "x" + Environment.ProcessId + "@example.com";
        // Three letters and an eight-character password lie just past the limits that "Al" and
        // "short12" fail.
        Game.Do("type UserManager.rname Ali", "type UserManager.remail " + email, "type UserManager.rpassword 12345678", "click UserManager.RegisterNow");
        Assert.DoesNotContain(flags, f => Shown(f.gameObject));
        Game.Until(() => ServerUser(email) != null, 5, "the registration");

        // Signing in checks the email's form and the password's length before asking the server.
        Game.Start();
        // "ali@example" fails the email check and a seven-character password fails the length
        // check, so both flags show together.
        Game.Do("click UserManager.setEnglish", "click UserManager.OpenLogin", "type UserManager.lemail ali@example", "type UserManager.lpassword 1234567",
            "click UserManager.LoginNow");
        Assert.True(Shown(Um.l_wrong_email.gameObject) && Shown(Um.l_wrong_password.gameObject));
        // The password field still holds the seven characters, so its flag stays, the loading
        // panel stays hidden and the scene does not change.
        Game.Do("type UserManager.lemail " + email, "click UserManager.LoginNow", "wait 0.3");
        Assert.False(Shown(Um.l_wrong_email.gameObject));
        Assert.True(Shown(Um.l_wrong_password.gameObject));
        Assert.False(Shown(Um.loadingLogin));
        Assert.True(Game.InScene("LoginSceneiOS"));
    }

    [Fact]
    public void ArabicFixerShapesJoinsAndOrders()
    {
        // Joining forms: initial, medial, final, isolated; letters that join only the one before.
        Assert.Equal("\uFE96\uFEF4\uFE91", ArabicFixer.Fix("بيت", false, false));
        Assert.Equal("\uFEAD\uFE8D\uFEA9", ArabicFixer.Fix("دار", false, false));
        // Lam-alef: isolated, and final after a joining letter.
        Assert.Equal("\uFEFB", ArabicFixer.Fix("لا", false, false));
        Assert.Equal("\uFEF8\uFEB3", ArabicFixer.Fix("سلأ", false, false));

        // Tashkeel dropped, or kept after its letter without breaking the joins.
        Assert.Equal("\uFEAE\uFEE3", ArabicFixer.Fix("مَرْ", false, false));
        // The second argument keeps the harakat, each after its own letter.
        Assert.Equal("\uFEAE\u0652\uFEE3\u064E", ArabicFixer.Fix("مَرْ", true, false));

        // Digits: Hindu or European, a number's run kept in order with its separators.
        Assert.Equal("\uFEEE\uFEC0\uFECB 3/5", ArabicFixer.Fix("3/5 عضو", false, false));
        // The third argument writes digits in Hindu form; with it false, Hindu digits in the input
        // come out European.
        Assert.Equal("\u0661\u0662.\u0665% \uFEE1\uFEFC\uFEB3", ArabicFixer.Fix("سلام 12.5%", false, true));
        Assert.Equal("12 \uFEE1\uFEFC\uFEB3", ArabicFixer.Fix("سلام ١٢", false, false));

        // Latin runs keep their order inside the right-to-left line; brackets are mirrored.
        Assert.Equal("3h:4m:5s ,\uFEE1\uFEEE\uFEF3 2", ArabicFixer.Fix("2 يوم, 3h:4m:5s", false, false));
        Assert.Equal("def 123 \uFEE1\uFEFC\uFEB3 abc", ArabicFixer.Fix("abc سلام 123 def", false, false));
        Assert.Equal("(\uFEE1\uFEFC\uFEB3)", ArabicFixer.Fix("(سلام)", false, false));
        // A line with no Arabic comes back unchanged, with its brackets not mirrored.
        Assert.Equal("Hello (world) 42", ArabicFixer.Fix("Hello (world) 42", false, false));

        // Each line on its own.
        Assert.Equal("\uFEE1\uFEFC\uFEB3" + Environment.NewLine + "ok", ArabicFixer.Fix("سلام\nok", false, false));
    }
}
