// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): Social
// forwards to the active platform, which is the Google Play Games stand-in once
// PlayGamesPlatform.Activate() has run; before that a local platform where nobody can sign in.
using System;

namespace UnityEngine
{
    public static class Social
    {
        private static SocialPlatforms.ISocialPlatform active;

        public static SocialPlatforms.ISocialPlatform Active
        {
            get { return active ?? (active = new SocialPlatforms.LocalPlatform()); }
            set { active = value; }
        }

        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void LoadUsers(string[] userIDs, Action<SocialPlatforms.IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    /// <summary>UserManager only declares a field of this type.</summary>
    public interface ILeaderboard { }

    /// <summary>The platform before any other is activated: no account, so every call fails or finds nobody.</summary>
    internal class LocalPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
    }
}
