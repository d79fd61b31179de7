// Stand-in for the Facebook SDK: sign-in with one local account (the session kept in a file on the device), its Graph answers, and the SDK's JSON helpers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return Convert(doc.RootElement);
        }

        static object Convert(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out long l) ? (object)l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }

    class Result : IGraphResult, ILoginResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }

        public Result(object body)
        {
            RawResult = JsonSerializer.Serialize(body);
            ResultDictionary = (IDictionary<string, object>)MiniJSON.Json.Deserialize(RawResult);
        }
    }

    public static class Utilities
    {
        public static string ToJson(this IDictionary<string, object> dictionary) => JsonSerializer.Serialize(dictionary);
    }

    public static class FB
    {
        public static string AccountId = "10001";
        public static string AccountFirstName = "Alex";
        public static List<KeyValuePair<string, string>> AccountFriends = new List<KeyValuePair<string, string>>
        {
            new("10002", "Sam"), new("10003", "Robin")
        };

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        static string Session => Path.Combine(Application.persistentDataPath, "facebook-session");

        /// <summary>
        /// Unlike the SDK, whose init finishes later, this calls onInitComplete before returning,
        /// never calls onHideUnity, and counts as logged in whenever the session file exists.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Debug.Log("[Facebook] init");
            IsInitialized = true;
            IsLoggedIn = File.Exists(Session);
            onInitComplete();
        }

        /// <summary>
        /// No login dialog appears and the permissions are only logged; with any network it signs
        /// in as the fixed account at once, where the SDK asks the user.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("[Facebook] log in (" + string.Join(", ", permissions) + ")");
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                callback(new Result(new { }) { Error = "No internet connection" });
                return;
            }
            IsLoggedIn = true;
            File.WriteAllText(Session, AccountId);
            callback(new Result(new Dictionary<string, string> { ["user_id"] = AccountId }));
        }

        /// <summary>
        /// The method is ignored and no request is sent: /me/friends gives the fixed friend list,
        /// any other query the fixed profile, where the SDK asks the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Debug.Log("[Facebook] API " + method + " " + query);
            if (!IsLoggedIn)
                callback(new Result(new { }) { Error = "Not logged in" });
            else if (query.StartsWith("/me/friends"))
                callback(new Result(new { data = AccountFriends.Select(f => new { id = f.Key, name = f.Value }) }));
            else
                callback(new Result(new { first_name = AccountFirstName, id = AccountId }));
        }

        public static void LogOut()
        {
            Debug.Log("[Facebook] log out");
            IsLoggedIn = false;
            File.Delete(Session);
        }
    }
}
