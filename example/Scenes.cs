// The scenes, built as Unity would load them from the scene files: only what the scene-data rule
// (Engine.FillSceneData gives every serialized field a scene would set an object) cannot know is
// set here: which object holds which of the game's components, the prefabs, tags, the board, array
// sizes and the few values a designer typed in.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// These five names are shared with ThemeManager through a copy. PlaySceneDesert is registered
    /// below but is not part of this list.
    /// </summary>
    public static readonly string[] PlaySceneNames = { "PlayScene", "PlaySceneSea", "PlaySceneForest", "PlaySceneSnow", "PlaySceneNight" };

    public static void Register()
    {
        // Maps each scene name to the method that builds it. Home and HomeNoLogin share one
        // builder.
        Engine.Scenes["LoginSceneiOS"] = Login;
        Engine.Scenes["ChooseLanguage"] = () => Add<ChooseLanguageManager>("ChooseLanguageManager");
        Engine.Scenes["Home"] = Home;
        Engine.Scenes["HomeNoLogin"] = Home;
        // Append adds PlaySceneDesert, so all six play scenes get the Play builder.
        foreach (string name in PlaySceneNames.Append("PlaySceneDesert")) Engine.Scenes[name] = Play;
        Engine.Scenes["UNetBoard"] = UNetBoard;
        Engine.Scenes["Basics"] = () => Add<Basics>("Basics");
        Engine.Scenes["Sequences"] = () => Add<Sequences>("Sequences");
        // UPersianExample builds three root objects, and the runtime input carries an
        // ArabicRunTime component.
        Engine.Scenes["UPersianExample"] = () => { Add<UPersian.Components.RtlText>("upText"); Add<UPersianTextExample>("UPersianTextExample"); Add<InputField>("ArabicRunTimeInput").gameObject.AddComponent<ArabicRunTime>(); };
    }

    // ---- building blocks ----

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The false argument keeps the local position at zero instead of preserving the world
        // position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // The active flag is set after parenting. An object built inactive still exists, so
        // Instance and `show` can find it.
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        // The new object takes the name, parent and active state, and the component is added to
        // it.
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static Text Label(string name, GameObject parent, string text, bool active = true)
    {
        Text label = Add<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    /// <summary>An input whose InputArabiScript keeps what was typed (its textChanged is the field's end-edit listener:
    /// as a change listener, the shaped text it sets would come back to it as typed).</summary>
    public static InputField ArabicInput(string name, GameObject parent)
    {
        InputField input = Add<InputField>(name, parent);
        InputArabiScript script = input.gameObject.AddComponent<InputArabiScript>();
        // The listener ignores the typed text, because the script reads the field itself.
        input.onEndEdit.AddListener(_ => script.textChanged());
        return input;
    }

    /// <summary>A label that follows the language (ArabicScript), as the scenes' captions do.</summary>
    public static void Caption(GameObject parent, string english, string arabic)
    {
        // Every caption is an object named "Caption" holding a Text with an ArabicScript.
        ArabicScript caption = Add<Text>("Caption", parent).gameObject.AddComponent<ArabicScript>();
        caption.englishWord = english;
        caption.arabicWord = arabic;
    }

    public static Sprite[] Sprites(string name, int count)
    {
        // Sprites("badge", 7) names them "badge 0" to "badge 6". A count of 0 gives an empty
        // array.
        return Enumerable.Range(0, count).Select(i => new Sprite { name = name + " " + i }).ToArray();
    }

    // ---- LoginSceneiOS ----

    private static void Login()
    {
        Add<Camera>("Main Camera");
        ThemeManager theme = Add<ThemeManager>("ThemeManager");
        // ToArray gives ThemeManager its own copy, so changes to it leave PlaySceneNames
        // unchanged.
        theme.playSceneNames = PlaySceneNames.ToArray();
        UserManager um = Add<UserManager>("UserManager");
        GameObject screen = Obj("Canvas");
        um.googleLogin = Add<Button>("googleLogin", screen);
        // loginButton and googleLogin are the same Button.
        um.loginButton = um.googleLogin;
        um.loginFacebookButton = Add<Button>("loginFacebookButton", screen);
        um.loginEmailButton = Add<Button>("loginEmailButton", screen);
        um.iosLogin = Add<Button>("iosLogin", screen);
        // Only the iOS login button gets a listener here.
        um.iosLogin.onClick.AddListener(um.loginWithGamecenter);
        um.skipButton = Add<Button>("skipButton", screen);
        Caption(screen, "Welcome", "أهلا بك");
        Add<ArabicUIScript>("EnglishLogo", screen).gameObject.AddComponent<Image>().sprite = new Sprite { name = "logo_en" };
        ArabicUIScript arabicLogo = Add<ArabicUIScript>("ArabicLogo", screen);
        // arabicItem marks this logo as the Arabic one. EnglishLogo keeps the default.
        arabicLogo.arabicItem = true;
        arabicLogo.gameObject.AddComponent<Image>().sprite = new Sprite { name = "logo_ar" };
        ArabicTexture banner = Add<ArabicTexture>("Banner", screen);
        banner.english = new Sprite { name = "banner_en" };
        banner.arabic = new Sprite { name = "banner_ar" };

        // All the login screens and their error labels start hidden.
        um.LanguageCanvas = Obj("LanguageCanvas", screen, false);
        Caption(um.LanguageCanvas, "Choose your language", "اختر لغتك");
        um.registerCanvas = Obj("registerCanvas", screen, false);
        um.rname = ArabicInput("rname", um.registerCanvas);
        um.remail = ArabicInput("remail", um.registerCanvas);
        um.rpassword = ArabicInput("rpassword", um.registerCanvas);
        um.r_wrong_name = Label("r_wrong_name", um.registerCanvas, "Name must have at least 3 letters", false);
        um.r_wrong_email = Label("r_wrong_email", um.registerCanvas, "Invalid email", false);
        um.r_wrong_email2 = Label("r_wrong_email2", um.registerCanvas, "This email can't be registered", false);
        um.r_wrong_password = Label("r_wrong_password", um.registerCanvas, "Password must have at least 8 characters", false);
        um.loadingRegister = Obj("loadingRegister", um.registerCanvas, false);
        um.loginCanvas = Obj("loginCanvas", screen, false);
        um.lemail = ArabicInput("lemail", um.loginCanvas);
        um.lpassword = ArabicInput("lpassword", um.loginCanvas);
        um.l_wrong_email = Label("l_wrong_email", um.loginCanvas, "Invalid email", false);
        um.l_wrong_password = Label("l_wrong_password", um.loginCanvas, "Wrong password", false);
        um.loadingLogin = Obj("loadingLogin", um.loginCanvas, false);
        um.forgotPasswordCanvas = Obj("forgotPasswordCanvas", screen, false);
        um.femail = ArabicInput("femail", um.forgotPasswordCanvas);
        um.f_wrong_email = Label("f_wrong_email", um.forgotPasswordCanvas, "Invalid email", false);
        um.loadingForgot = Obj("loadingForgot", um.forgotPasswordCanvas, false);
        // The progress bar starts hidden, together with its fill image and its text.
        um.progressBar = Add<Image>("progressBar", screen, false);
        um.progressBarPercentage = Add<Image>("progressBarPercentage", um.progressBar.gameObject);
        um.progressBarText = Add<Text>("progressBarText", um.progressBar.gameObject);
        um.Badges = Sprites("badge", 7);
    }
}
