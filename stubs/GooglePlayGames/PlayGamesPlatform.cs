// Stand-in for the Google Play Games plugin for Unity's PlayGamesPlatform (GooglePlayGames): the
// social platform the game activates. The player who signs in is named by the settings
// GPG_PLAYER_ID, GPG_PLAYER_NAME and GPG_PLAYER_EMAIL (GPG_PLAYER_ID unset: sign-in fails).
// Scores are kept in the JSON file GPG_SCORES_FILE names (default gpg-scores.json in the working
// directory): one best score per player and leaderboard, with the player's name. Callbacks run at
// once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public string userName { get; internal set; } = "";
        public string id { get; internal set; } = "";
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        private string email = "";

        public bool authenticated { get; private set; }

        /// <summary>The player's email (the game's configuration asks for it).</summary>
        public string Email { get { return authenticated ? email : ""; } }

        public void Authenticate(Action<bool> callback)
        {
            string playerId = Environment.GetEnvironmentVariable("GPG_PLAYER_ID") ?? "";
            authenticated = playerId != "";
            id = playerId;
            userName = authenticated ? Environment.GetEnvironmentVariable("GPG_PLAYER_NAME") ?? "" : "";
            email = authenticated ? Environment.GetEnvironmentVariable("GPG_PLAYER_EMAIL") ?? "" : "";
            PlayGamesPlatform.Log(authenticated ? "Authenticated " + id + " (" + userName + ")" : "Authentication failed: no player signed in");
            callback(authenticated);
        }
    }

    public class PlayGamesScore : IScore
    {
        public string userID { get; internal set; }
        public long value { get; internal set; }
        public int rank { get; internal set; }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        /// <summary>Once the platform exists the call is ignored, as the plugin does.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null) Log("PlayGamesPlatform already initialized. Ignoring this call.");
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled) Debug.Log(" *** [Play Games Plugin] " + message);
        }

        public ILocalUser localUser { get { return user; } }

        /// <summary>Keeps the signed-in player's best score on that leaderboard.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            List<ScoreEntry> entries = ScoresFile.Load();
            ScoreEntry mine = entries.FirstOrDefault(e => e.Board == board && e.Id == user.id);
            if (mine == null) entries.Add(mine = new ScoreEntry { Board = board, Id = user.id, Score = score });
            mine.Score = Math.Max(mine.Score, score);
            foreach (ScoreEntry e in entries.Where(e => e.Id == user.id)) e.Name = user.userName;
            ScoresFile.Save(entries);
            Log("Reported " + score + " on " + board + " for " + user.id);
            callback(true);
        }

        /// <summary>
        /// The leaderboard's scores, best first, ranked (equal scores share a rank): from the top,
        /// or a window of rowCount around the signed-in player. Social answers the same players as
        /// Public (there is no friends graph); every time span answers the all-time bests.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            List<ScoreEntry> board = user.authenticated
                ? ScoresFile.Load().Where(e => e.Board == leaderboardId).OrderByDescending(e => e.Score).ToList()
                : new List<ScoreEntry>();
            int first = 0;
            int mine = board.FindIndex(e => e.Id == user.id);
            if (start == LeaderboardStart.PlayerCentered && mine >= 0)
                first = Math.Max(0, Math.Min(mine - rowCount / 2, board.Count - rowCount));
            IScore[] scores = board.Skip(first).Take(rowCount).Select(e => (IScore)new PlayGamesScore
            {
                userID = e.Id,
                value = e.Score,
                rank = 1 + board.Count(o => o.Score > e.Score)
            }).ToArray();
            callback(new LeaderboardScoreData { Scores = scores });
        }

        /// <summary>The profiles of those ids that have a score in the file, in the order asked.</summary>
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            List<ScoreEntry> entries = ScoresFile.Load();
            IUserProfile[] users = userIDs.Select(id => entries.FirstOrDefault(e => e.Id == id)).Where(e => e != null)
                .Select(e => (IUserProfile)new PlayGamesUserProfile { id = e.Id, userName = e.Name }).ToArray();
            callback(users);
        }
    }

    internal class ScoreEntry
    {
        public string Board { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public long Score { get; set; }
    }

    internal static class ScoresFile
    {
        private static string Path { get { return Environment.GetEnvironmentVariable("GPG_SCORES_FILE") ?? "gpg-scores.json"; } }

        internal static List<ScoreEntry> Load()
        {
            return File.Exists(Path) ? JsonSerializer.Deserialize<List<ScoreEntry>>(File.ReadAllText(Path)) : new List<ScoreEntry>();
        }

        internal static void Save(List<ScoreEntry> entries)
        {
            File.WriteAllText(Path, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
