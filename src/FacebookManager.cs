/*
 * Handles Facebook login through the Facebook Unity SDK, fetches friends and global leaderboards
 * from a web service, and submits scores. Login stores the user id and first name in PlayerPrefs,
 * and the userID and playerName setters copy them into the request-body objects friends, global
 * and score. GetLeaderboardData reads the friend list from the Graph API, joins the ids into
 * friends.friendList, then posts both leaderboard requests through GetValue; Processjson fills the
 * two lists and asks UiManager to redraw. isLoadingLeaderboards blocks overlapping loads and is
 * cleared when global results arrive, on a request error or on logout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One leaderboard row built from the service's JSON; playerImage is not set by the constructor.
/// </summary>
[System.Serializable]
public class LeaderboardDataItem
{
    public string id;
    public string packageName;
    public long point;
    public string name;
    public string picture;
    public string lan;
    public Texture2D playerImage;

    public LeaderboardDataItem(string _id, string _packageName, long _point, string _name, string _picture, string _lan)
    {
        id = _id;
        packageName = _packageName;
        point = _point;
        name = _name;
        picture = _picture;
        lan = _lan;
    }

}
/// <summary>
/// Pairs a friend's name with their user id.
/// </summary>
[System.Serializable]
public class FriendsData
{
    public string friendsName;
    public string friendsUserID;

    public FriendsData(string _friendName, string _friendsUserID)
    {
        friendsName = _friendName;
        friendsUserID = _friendsUserID;
    }
}

/// <summary>
/// Request body for the global leaderboard; JsonUtility serialises its public fields as the POST
/// body in GetValue.
/// </summary>
[System.Serializable]
public class GlobalClass
{
    public string packageName = "com.example.cricketworldcup2019";
    public string apId;
    public void PrintClass()
    {
    }
}
/// <summary>
/// Request body for the friends leaderboard; friendList carries the comma-joined friend ids built
/// in GetLeaderboardData.
/// </summary>
[System.Serializable]

public class FriendsClass
{
    public string packageName = "com.example.cricketworldcup2019";
    public string apId;
    public string friendList;
    public void PrintClass()
    {
    }
}
/// <summary>
/// Request body for score submission; point is sent as a string, and id and name come from the
/// userID and playerName setters.
/// </summary>
[System.Serializable]
public class SubmitScore
{
    public string packageName = "com.example.cricketworldcup2019";
    public string lan = "en";
    public string name;
    public string point;
    public string id;
    public void PrintClass()
    {
    }
}
/// <summary>
/// Links a user id to a sprite; FacebookManager keeps these in fbSprites.
/// </summary>
[System.Serializable]
public class FBSprites
{
    public string id;
    public Sprite sprite;

    public FBSprites(string _id, Sprite _sprite)
    {
        id = _id;
        sprite = _sprite;
    }
}

public class FacebookManager : MonoBehaviour
{
    public static FacebookManager Instance { get; set; }

    public List<LeaderboardDataItem> globalLeaderboard;

    public List<LeaderboardDataItem> friendsLeaderboards;

    /// <summary>
    /// Endpoints posted to by GetValue, one per request type.
    /// </summary>
    public string GlobalURL = "https://leaderboard.game.example/api/getGlobalLeaderboard";

    public string SubmitScoreURL = "https://leaderboard.game.example/api/submitScore";

    public string FriendsURL = "https://leaderboard.game.example/api/getFriendsLeaderboard";


    /// <summary>
    /// The getter reads PlayerPrefs, not _userID; the setter also writes the id into all three
    /// request bodies so later posts carry it.
    /// </summary>
    public string userID
    {
        get
        {
            return PlayerPrefs.GetString("FBUserId");
        }
        set
        {
            _userID = value;
            friends.apId = value;
            global.apId = value;
            score.id = value;
            PlayerPrefs.SetString("FBUserId", value);
        }
    }
    public string _userID;
    /// <summary>
    /// Stored in PlayerPrefs; setting it also fills the name sent with score submissions.
    /// </summary>
    public string playerName
    {
        get
        {
            return PlayerPrefs.GetString("FBPlayerName");
        }
        set
        {
            PlayerPrefs.SetString("FBPlayerName", value);
            score.name = value;
        }
    }

    public bool isLoadingLeaderboards = false;
    public bool isFirstTimeLogIn = false;

    public List<FBSprites> fbSprites;

    public List<FriendsData> FriendsData;

    public FriendsClass friends;
    public GlobalClass global;
    public SubmitScore score;

    private bool isLoginPressed;

    public List<object> friendlist;

    void Awake()
    {
        // Keeps the first instance across scene loads and destroys any later copy, so SDK
        // initialisation is started from the first instance only.
        if (Instance == null)
        {
            Instance = this;
            fbSprites = new List<FBSprites>();
            FB.Init(SetInit, OnHideUnity);
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void SetInit()
    {
        if (FB.IsLoggedIn)
        {
            // Reassigning the stored values runs the setters, which copy the id and name into the
            // request bodies for this session.
            if (PlayerPrefs.GetInt("FBLoggedIn") == 1)
            {
                userID = PlayerPrefs.GetString("FBUserId");
                playerName = PlayerPrefs.GetString("FBPlayerName");
            }
            else
            {
                // An SDK session without the saved login flag, or no session at all, is treated as
                // logged out.
                FB_LogOutBtn();
            }
        }
        else
        {
            FB_LogOutBtn();
        }

        if (UiManager.Instance != null)
        {
            UiManager.Instance.FB_SetButtonStatus();
        }
    }

    public void FB_LogInBtn()
    {
        // Blocks repeat taps while a login is pending; AuthCallBack clears the flag.
        if (isLoginPressed)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ToastPlugin.ToastHelper.ShowToast("No Internet Connectivity", false);
            return;
        }

        isLoginPressed = true;
        if (!FB.IsInitialized)
        {
            FB.Init(SetInit, OnHideUnity);
        }

        // user_friends is needed for the /me/friends call in GetLeaderboardData.
        List<string> permissions = new List<string>() { "public_profile", "user_friends" };
        FB.LogInWithReadPermissions(permissions, AuthCallBack);
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    void AuthCallBack(IResult result)
    {
        isLoginPressed = false;

        if (result.Error != null)
        {
            ToastPlugin.ToastHelper.ShowToast("Error Logging into Facebook. Try again later.", false);
            return;
        }

        if (FB.IsLoggedIn)
        {
            // The login reward is granted once, guarded by hasTakenFBReward.
            if (!LevelManager.Instance.hasTakenFBReward)
            {
                LevelManager.Instance.hasTakenFBReward = true;
                UiManager.Instance.fbBonus.SetActive(false);
                LevelManager.Instance.AddShells(BackendVariables.Instance.facebookLoginReward);
            }

            // An account different from the stored one marks a first-time login, which makes
            // PlayerNameCallback submit the local total score.
            if (userID != result.ResultDictionary["user_id"].ToString())
            {
                userID = result.ResultDictionary["user_id"].ToString();
                isFirstTimeLogIn = true;
            }
            FB.API("/me?fields=first_name", HttpMethod.GET, PlayerNameCallback);

            ToastPlugin.ToastHelper.ShowToast("Logged into Facebook. You can now open Leaderboards.", false);
            PlayerPrefs.SetInt("FBLoggedIn", 1);
            PlayerPrefs.SetString("FBUserId", userID);

            IsLogIn();

            if (UiManager.Instance != null)
            {
                UiManager.Instance.FB_SetButtonStatus();
            }
        }
        else
        {
            ToastPlugin.ToastHelper.ShowToast("Error Logging into Facebook. Try again later.", false);
        }
    }

    internal void GetLeaderboardData()
    {
        if (isLoadingLeaderboards)
        {
            return;
        }
        if (!IsLogIn())
        {
            return;
        }
        else
        {
            isLoadingLeaderboards = true;
            friends.friendList = "";
            // The callback joins the friend ids with commas: ids 11 and 22 become "11,22," and the
            // trailing comma is then cut to "11,22". With no friends the list stays empty.
            FB.API("/me/friends", HttpMethod.GET, delegate (IGraphResult results)
            {
                var data = Facebook.MiniJSON.Json.Deserialize(results.RawResult) as Dictionary<string, object>;
                SimpleJSON.JSONNode myData = SimpleJSON.JSONNode.Parse(Facebook.Unity.Utilities.ToJson(data));

                friendlist = (List<object>)data["data"];
                for (int i = 0; i < myData["data"].Count; i++)
                {
                    friends.friendList += (string)myData["data"][i]["id"] + ",";
                }

                if (friends.friendList.Length > 0)
                {
                    friends.friendList = friends.friendList.Substring(0, friends.friendList.Length - 1);
                }

                GetFriendsLeaderboardData();

                GetGlobalLeaderboardData();

            });
        }

    }

    public void PlayerNameCallback(IGraphResult result)
    {
        System.Collections.IDictionary resultDictionary = result.ResultDictionary as System.Collections.IDictionary;
        // Setting playerName also updates score.name, so the submission below carries the name.
        playerName = resultDictionary["first_name"].ToString();
        if (isFirstTimeLogIn)
        {
            ReportScore(LevelManager.Instance.totalScore);
        }
        // Invoke finds the method by its name string, so renaming GetLeaderboardData breaks this
        // one-second delayed load.
        Invoke("GetLeaderboardData", 1);
    }

    public void GetGlobalLeaderboardData()
    {
        // Clears the stored rows and the on-screen entries before the request, so stale rows are
        // not shown while it runs.
        globalLeaderboard.Clear();
        if (UiManager.Instance != null)
        {
            foreach (Transform child in UiManager.Instance.globalContentParent)
            {
                Destroy(child.gameObject);
            }
        }

        StartCoroutine(GetValue(GlobalURL, FacebookAPIType.Global));
    }

    public void ReportScore(int score)
    {
        if (IsLogIn())
        {
            StartCoroutine(GetValue(SubmitScoreURL, FacebookAPIType.SubmitScore, score));
        }
    }

    public void GetFriendsLeaderboardData()
    {
        friendsLeaderboards.Clear();

        if (UiManager.Instance != null)
        {
            foreach (Transform child in UiManager.Instance.friendsContentParent)
            {
                Destroy(child.gameObject);
            }
        }

        StartCoroutine(GetValue(FriendsURL, FacebookAPIType.Friends));
    }

    IEnumerator GetValue(string URL, FacebookAPIType apiType, int scoreToSubmit = 0 )
    {
        string json = "";
        // Picks the request body by type; the score is written in as text just before serialising.
        switch (apiType)
        {
            case FacebookAPIType.Friends:
                json = JsonUtility.ToJson(friends);
                break;
            case FacebookAPIType.Global:
                json = JsonUtility.ToJson(global);
                break;
            case FacebookAPIType.SubmitScore:
                score.PrintClass();
                score.point = scoreToSubmit.ToString();
                json = JsonUtility.ToJson(score);
                break;
        }

        

        using UnityWebRequest www = new UnityWebRequest(URL, "POST");
        www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        // On failure only the loading flag is reset; lists already cleared stay empty.
        if (www.isNetworkError || www.isHttpError)
        {
            isLoadingLeaderboards = false;
        }
        else
        {
            // Submission responses are not read.
            if (apiType == FacebookAPIType.Global || apiType == FacebookAPIType.Friends)
            {
                Processjson(www.downloadHandler.text, apiType);
            }
        }
    }

    void Processjson(string jsonString, FacebookAPIType apiType)

    {
        // A logout during the request discards the response.
        if (!IsLogIn())
        {
            isLoadingLeaderboards = false;
            return;
        }

        switch(apiType)
        {
            case FacebookAPIType.Global:
                globalLeaderboard.Clear();
                break;
            case FacebookAPIType.Friends:
                friendsLeaderboards.Clear();
                break;
        }
        var jsonNode = SimpleJSON.JSON.Parse(jsonString);
        for (int i = 0; i < jsonNode["result"].Count; i++)
        {
            if (apiType == FacebookAPIType.Global)
            {
                globalLeaderboard.Add(new LeaderboardDataItem(jsonNode["result"][i]["id"],
                   jsonNode["result"][i]["packageName"],
                   jsonNode["result"][i]["point"].AsLong,
                   jsonNode["result"][i]["name"],
                   jsonNode["result"][i]["picture"],
                   jsonNode["result"][i]["lan"]));
            }
            else
            {
                // For the player's own row, a higher server total replaces the local one: a local
                // 120 and a server 300 set totalScore to 300 and refresh the leaderboard values. A
                // point that fails to parse counts as 0.
                if (jsonNode["result"][i]["id"] == userID)
                {
                    int totalPoints;
                    int.TryParse(jsonNode["result"][i]["point"], out totalPoints);
                    if (LevelManager.Instance.totalScore < totalPoints)
                    {
                        LevelManager.Instance.totalScore = totalPoints;
                        LevelManager.Instance.SetLeaderboardValues();
                    }
                    
                }
                friendsLeaderboards.Add(new LeaderboardDataItem(jsonNode["result"][i]["id"],
                 jsonNode["result"][i]["packageName"],
                 jsonNode["result"][i]["point"].AsLong,
                 jsonNode["result"][i]["name"],
                 jsonNode["result"][i]["picture"],
                 jsonNode["result"][i]["lan"]));
            }
            
        }
        if (apiType == FacebookAPIType.Global)
        {
            if (UiManager.Instance != null)
            {
                UiManager.Instance.PopulateGlobalUI();
            }
            // Only the global branch clears the loading flag, so a load counts as finished when
            // the global results are processed.
            isLoadingLeaderboards = false;
        }
        else if (apiType == FacebookAPIType.Friends)
        {
            if (UiManager.Instance != null)
            {
                UiManager.Instance.PopulateFriendsUI();
            }
        }
    }

    public bool IsLogIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    public void FB_LogOutBtn()
    {
        // Clears the stored id and login flag so that SetInit treats the next start as logged out.
        isLoadingLeaderboards = false;
        PlayerPrefs.DeleteKey("FBUserId");
        PlayerPrefs.SetInt("FBLoggedIn", 0);
        FB.LogOut();
    }
}
