// The tests' harness: the server stand-ins on free loopback ports (settings pointed at them before
// the game reads them), a fresh game per test with its own PlayerPrefs file, and the player's
// commands. The engine is one per process, so the tests run one at a time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using com.shephertz.app42.gaming.multiplayer.client;
using Server;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static WebApiServer Api;
    public static AppWarpServer Warp;
    private static readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void StartServers()
    {
        Api = WebApiServer.Start(0);
        Warp = AppWarpServer.Start(0);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + Api.Port + "/ZalvoLia/api/v1/");
        Environment.SetEnvironmentVariable("GAME_UPLOADS_URL", "http://127.0.0.1:" + Api.Port + "/uploads");
        Environment.SetEnvironmentVariable("APPWARP_SERVER", "127.0.0.1:" + Warp.Port);
        Environment.SetEnvironmentVariable("GPG_SCORES_FILE", Path.Combine(dir, "scores.json"));
    }

    private static int runs;

    /// <summary>A fresh game at that scene, with a new PlayerPrefs file holding the given keys.</summary>
    public static void Start(string scene = "LoginSceneiOS", Dictionary<string, object> prefs = null)
    {
        string file = Path.Combine(dir, "prefs" + ++runs + ".json");
        File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(prefs ?? new Dictionary<string, object>()));
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
        foreach (string key in new[] { "FB_USER_ID", "FB_USER_FIRST_NAME", "FB_USER_LAST_NAME", "FB_USER_EMAIL", "GPG_PLAYER_ID", "GPG_PLAYER_NAME", "GPG_PLAYER_EMAIL" })
            Environment.SetEnvironmentVariable(key, null);
        // With no player set, signing in again signs out whoever an earlier test signed in; and a
        // new AppWarp client (one a process, as in one Unity run), so that no listener of an
        // earlier test's destroyed objects hears this one.
        Social.localUser.Authenticate(_ => { });
        Facebook.Unity.FB.LogInWithReadPermissions(null, _ => { });
        WarpClient.GetInstance()?.Disconnect();
        typeof(WarpClient).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Player.Start(scene);
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Player.Do(c);
    }

    public static string Show(string type = "") { return Player.Show(type); }

    public static T The<T>(int n = 1) where T : Component { return (T)Player.Instance(typeof(T).Name + "#" + n); }

    /// <summary>Runs frames until the condition holds; fails the test after the timeout.</summary>
    public static void Until(Func<bool> condition, double seconds = 10, string what = "the condition")
    {
        bool held = Engine.RunUntil(() => { try { return condition(); } catch (NullReferenceException) { return false; } }, seconds);
        if (!held) throw new TimeoutException("timed out waiting for " + what + "\n" + Show());
    }

    /// <summary>Runs a frame for each second, the clock skipped on by a second before each.</summary>
    public static void Seconds(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Skip(1.01);
            Engine.Frame();
        }
    }

    public static bool InScene(string name) { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name; }

    private static int users;

    /// <summary>A new player registered by email (the first run's language chosen first), in Home.</summary>
    public static string RegisterToHome(string name = null)
    {
        name = name ?? "Player" + ++users + "x" + Environment.ProcessId;
        string email = name.ToLowerInvariant() + "@example.com";
        Start();
        Do("click UserManager.setEnglish", "click UserManager.OpenRegister", "type UserManager.rname " + name,
            "type UserManager.remail " + email, "type UserManager.rpassword secret123", "click UserManager.RegisterNow");
        Until(() => InScene("Home"), 15, "Home");
        Do("wait 0.5");
        return email;
    }

    /// <summary>A guest's Home (skipLogin).</summary>
    public static void GuestHome(Dictionary<string, object> prefs = null)
    {
        Start("LoginSceneiOS", prefs);
        Do("click UserManager.setEnglish", "click UserManager.skipLogin");
        Until(() => InScene("HomeNoLogin"), 10, "HomeNoLogin");
        Do("wait 0.3");
    }

    /// <summary>Another player: the example run as a separate process (one engine a process), fed commands on stdin.</summary>
    public sealed class OtherPlayer : IDisposable
    {
        private readonly Process process;
        public readonly List<string> Output = new List<string>();

        public OtherPlayer()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            };
            foreach (string key in new[] { "GAME_API_URL", "GAME_UPLOADS_URL", "APPWARP_SERVER" }) info.Environment[key] = Environment.GetEnvironmentVariable(key);
            info.Environment["PLAYERPREFS_FILE"] = Path.Combine(dir, "other" + ++runs + ".json");
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public void Do(params string[] commands)
        {
            foreach (string c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.Flush();
        }

        /// <summary>Runs this game's frames until the other player has printed a line containing the text.</summary>
        public void Saw(string text, double seconds = 20)
        {
            Until(() => { lock (Output) return Output.Any(l => l.Contains(text)); }, seconds, "the other player to print " + text);
        }

        public void Dispose()
        {
            try { process.StandardInput.WriteLine("quit"); process.WaitForExit(3000); } catch (Exception) { }
            if (!process.HasExited) process.Kill(true);
        }
    }
}
