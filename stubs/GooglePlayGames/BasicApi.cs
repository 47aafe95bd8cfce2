// Stand-in for the Google Play Games plugin for Unity's GooglePlayGames.BasicApi: the client
// configuration and the leaderboard request and answer types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        PlayerCentered = 2
    }

    /// <summary>Social is "the player's circles"; there is no friends graph here, so it holds the same players as Public.</summary>
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    /// <summary>Only best scores of all time are kept.</summary>
    public enum LeaderboardTimeSpan
    {
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        public IScore[] Scores { get; internal set; }
    }

    /// <summary>The game asks for saved games and the email; the email is always given here.</summary>
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }
            public Builder RequestEmail() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}
