// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init, ActivateApp, login with read
// permissions and the Graph API's "me" node, for one test user named by the settings FB_USER_ID,
// FB_USER_FIRST_NAME, FB_USER_LAST_NAME and FB_USER_EMAIL. With FB_USER_ID unset the user cancels
// the login. Callbacks run at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }

        internal static Result FromDictionary(Dictionary<string, object> values, string error)
        {
            return new Result { Error = error, RawResult = JsonSerializer.Serialize(values), ResultDictionary = values };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        private static string Setting(string name) { return Environment.GetEnvironmentVariable(name) ?? ""; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>The app-activation event: there is no analytics service here, so nothing is sent.</summary>
        public static void ActivateApp() { }

        /// <summary>The test user grants the permissions asked for ("public_profile" when none).</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string id = Setting("FB_USER_ID");
            Result result;
            if (id == "")
            {
                AccessToken.CurrentAccessToken = null;
                result = Result.FromDictionary(new Dictionary<string, object> { { "cancelled", true } }, null);
            }
            else
            {
                List<string> granted = (permissions ?? new[] { "public_profile" }).ToList();
                AccessToken.CurrentAccessToken = new AccessToken { UserId = id, Permissions = granted };
                result = Result.FromDictionary(new Dictionary<string, object>
                {
                    { "user_id", id },
                    { "permissions", string.Join(",", granted) }
                }, null);
            }
            callback?.Invoke(result);
        }

        /// <summary>
        /// Answers the "me" node (leading slash optional) with the fields asked for, "id,name" when
        /// none, and always the id; a field the test user has no value for is left out, as the
        /// Graph API does. Without a login it answers the Graph API's error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            callback?.Invoke(Graph(query));
        }

        private static Result Graph(string query)
        {
            if (!IsLoggedIn)
                return Error("An active access token must be used to query information about the current user.", "OAuthException", 2500);
            string[] parts = query.TrimStart('/').Split('?');
            string fields = "id,name";
            if (parts.Length > 1)
                foreach (string pair in parts[1].Split('&'))
                    if (pair.StartsWith("fields=")) fields = Uri.UnescapeDataString(pair.Substring(7));
            string first = Setting("FB_USER_FIRST_NAME"), last = Setting("FB_USER_LAST_NAME");
            Dictionary<string, string> user = new Dictionary<string, string>
            {
                { "id", AccessToken.CurrentAccessToken.UserId },
                { "first_name", first },
                { "last_name", last },
                { "name", (first + " " + last).Trim() },
                { "email", Setting("FB_USER_EMAIL") }
            };
            Dictionary<string, object> answer = new Dictionary<string, object>();
            foreach (string field in fields.Split(',').Select(f => f.Trim()))
                if (user[field] != "") answer[field] = user[field];
            answer["id"] = user["id"];
            return Result.FromDictionary(answer, null);
        }

        private static Result Error(string message, string type, int code)
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } } }
            };
            return Result.FromDictionary(body, message);
        }
    }
}
