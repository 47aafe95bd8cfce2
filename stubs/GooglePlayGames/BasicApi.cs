// Stand-in for the Google Play Games plugin for Unity's GooglePlayGames.BasicApi: the client
// configuration and the leaderboard request and answer types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    /// <summary>Social is "the player's circles"; there is no friends graph here, so it holds the same players as Public.</summary>
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    /// <summary>Only best scores of all time are kept, so every span answers those.</summary>
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        public IScore[] Scores { get; internal set; }
    }

    public struct PlayGamesClientConfiguration
    {
        internal bool requestEmail;

        public class Builder
        {
            private bool requestEmail;

            /// <summary>Saved games are not used by the game; the call is accepted and changes nothing here.</summary>
            public Builder EnableSavedGames() { return this; }
            public Builder RequestEmail() { requestEmail = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { requestEmail = requestEmail }; }
        }
    }
}
