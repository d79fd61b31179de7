/*
 * Checks the services the game talks to, through the lines it prints and what its screens show:
 * Facebook log-in and leaderboards, Google Play leaderboards, notifications, saving, the blur
 * scene and the device information registered at the splash. FB.AccountId and the internet
 * reachability are static across launches, so tests that change them set them back in finally.
 * Output keeps growing over a launch, so a test that wants only newer lines cuts it at a saved
 * length.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using ZalreLia.Utilities;

public partial class JobTests
{
    /// <summary>
    /// Returns the texts of every TMP_Text under the i-th child of the named object, in hierarchy
    /// order, such as rank, name and score.
    /// </summary>
    private static string[] Row(string parent, int i) =>
        GameObject.Find(parent).transform.GetChild(i).GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();

    [Fact]
    public void FacebookLogInRewardsOnceSubmitsScoresAndFillsLeaderboards()
    {
        // The static account id makes two save folders log in as one account.
        FB.AccountId = "17017";
        try
        {
            using var phone = new GamePlay();
            phone.Do("click FBLogInButton", "wait 1.5");
            Assert.False(GamePlay.Active("FBLogInButton"));
            Assert.Contains("[Leaderboard server] submitScore id=17017 point=0", phone.Output);
            phone.Do("quit");

            // A second device with its own save folder raises the account's score to 497, then
            // logs out.
            using (var tablet = new GamePlay())
            {
                GamePlay.Level.totalScore = 497;
                tablet.Do("click FBLogInButton", "wait 0.1", "click FBLogOutButton");
            }
            using var again = new GamePlay(saveDir: phone.SaveDir);
            Assert.True(GamePlay.Active("FBLogOutButton"));
            again.Do("click FBLogOutButton");
            Assert.True(GamePlay.Active("FBLogInButton"));
            Assert.False(GamePlay.Active("FBBonus"));
            again.Do("click FBLogInButton", "wait 1.2");
            Assert.Equal("50", GamePlay.Text("ShellsText"));
            again.Do("click LeaderboardButton", "wait 0.5");
            // The leaderboard pulls 497 back from the account, reports it to Google and lists it
            // among both friends and global scores; [1..] skips the global rank.
            Assert.Equal(497, GamePlay.Level.totalScore);
            Assert.Contains("[Google] report score 497", again.Output);
            Assert.Equal(new[] { "1", "Alex", "497" }, Row("FriendsContent", 0));
            Assert.Contains(Enumerable.Range(0, GameObject.Find("GlobalContent").transform.childCount), i => Row("GlobalContent", i)[1..].SequenceEqual(new[] { "Alex", "497" }));
        }
        finally
        {
            FB.AccountId = "10001";
        }
    }

    [Fact]
    public void GoogleLeaderboardGetsScoresKeepsSignInAndLogsOutOnResume()
    {
        GooglePlayGames.PlayGamesPlatform.Authenticated = false;
        using var game = new GamePlay();
        var before = State;
        // With no internet, the Google popup does not open and the state is unchanged.
        Application.internetReachability = NetworkReachability.NotReachable;
        try { game.Do("click GoogleButton", "pause", "resume"); }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        Assert.Equal((false, before), (GamePlay.Active("GooglePopup"), State));
        game.Do("click GoogleButton", "click GoogleCloseButton", "click PlayButton");
        GamePlay.Level.playTimeRemaining = 0;
        game.Do("wait 1.5");
        Assert.Contains("[Google] report score " + GamePlay.Level.totalScore, game.Output);

        using var again = game.Relaunch();
        // After the relaunch, sign-in is kept and the popup stays open across pause and resume.
        Assert.Contains("[Google] leaderboard init", again.Output);
        again.Do("click GoogleButton", "pause", "resume");
        Assert.Equal((true, GameStates.GOOGLE_POPUP), (GamePlay.Active("GooglePopup"), State));
    }

    [Fact]
    public void NotificationsAreSetOnPauseAndQuitAndCancelledOnResume()
    {
        using var game = new GamePlay();
        game.Do("click GiftButton", "wait 2.5", "pause");
        // Pausing after the gift is claimed sets id 1 in 10 minutes, id 2 in 24 hours, and id 4 in
        // 28,700,000 to 28,799,999 ms, just under the gift's eight hours.
        Assert.Contains("[Notification] set 1 in 600000 ms", game.Output);
        Assert.Contains("[Notification] set 2 in 86400000 ms", game.Output);
        Assert.Matches(@"\[Notification\] set 4 in 287\d{5} ms: .* / Free Gift", game.Output);
        int paused = game.Output.Length;
        game.Do("resume");
        // Resuming cancels the gift reminder and sets nothing; quitting sets id 1 again.
        Assert.Contains("[Notification] cancel 4", game.Output.Substring(paused));
        Assert.DoesNotContain("[Notification] set", game.Output.Substring(paused));
        game.Do("quit");
        Assert.Contains("[Notification] set 1", game.Output.Substring(paused));
    }

    [Fact]
    public void ProgressIsSavedAndLoadedAcrossLaunches()
    {
        using var game = new GamePlay();
        GamePlay.Level.AddShells(35);
        game.Do("click BuyFollowerButton", "click SkinGreenButton", "click GiftButton", "wait 2.5");
        var level = GamePlay.Level;
        var saved = (level.curShells, level.speedPowerCount, level.shieldPowerCount, ProgressManager.Instance.curLevel, ProgressManager.Instance.curXp);

        using var again = game.Relaunch();
        level = GamePlay.Level;
        Assert.Equal(saved, (level.curShells, level.speedPowerCount, level.shieldPowerCount, ProgressManager.Instance.curLevel, ProgressManager.Instance.curXp));
        Assert.Equal(level.curShells.ToString(), GamePlay.Text("ShellsText"));
        Assert.Equal("green", GamePlay.Player.skin.skinId);
        Assert.Single(GamePlay.Player.childrenList);
        // Since a follower was bought, the first relaunch shows ExtraFanTutorialPopup, and since
        // the gift was claimed, GiftButton opens its timer popup.
        Assert.True(GamePlay.Active("ExtraFanTutorialPopup"));
        again.Do("click ExtraFanTutorialCloseButton", "click GiftButton");
        Assert.True(GamePlay.Active("GiftTimerPopup"));

        using var third = again.Relaunch();
        Assert.False(GamePlay.Active("ExtraFanTutorialPopup"));
    }

    [Fact]
    public void HoldingUpRaisesTheBlurAndDownLowersItWithinZeroToTwenty()
    {
        using var game = new GamePlay(toMenu: false);
        game.Do("scene Blur");
        var material = Object.FindObjectOfType<BlurControl>().GetComponent<Renderer>().material;
        // Holding Up raises the blur about 1 per second; Down stops at 0, not -1, and 21 s of Up
        // stops at 20, the value show prints.
        game.Do("hold Up", "wait 2", "release Up");
        Assert.Equal(2, material.GetFloat("_blurSizeXY"), 1);
        game.Do("hold Down", "wait 3", "release Down");
        Assert.Equal(0, material.GetFloat("_blurSizeXY"));
        game.Do("hold Up", "wait 21", "show");
        Assert.Equal(20, material.GetFloat("_blurSizeXY"));
        Assert.Contains("Current value: 20", game.Output);
    }

    [Fact]
    public void SplashRegistersTheDeviceInformationAndCloudPrefs()
    {
        var cloud = PluginsCloudPref.instance;
        using var game = new GamePlay(toMenu: false);
        game.Do("wait 3");
        // The splash swaps in a ZalreLiaCloudPref and registers a DeviceInfo that copies
        // SystemInfo and Application and gives the Android platform and a 40-character lowercase
        // hex ODIN1.
        Assert.NotSame(cloud, PluginsCloudPref.instance);
        Assert.IsType<ZalreLiaCloudPref>(PluginsCloudPref.instance);
        var info = Assert.IsType<DeviceInfo>(DeviceInfoManager.DeviceInfo);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, info.GetDeviceUniqueIdentifier());
        Assert.Equal(SystemInfo.deviceModel, info.GetDeviceModel());
        Assert.Equal(Application.identifier, info.GetBundleIdentifier());
        Assert.Equal(ZalreLia.Plateform.ANDROID, info.GetPlatform());
        Assert.Matches("^[0-9a-f]{40}$", info.GetDeviceODIN1());

        var json = new ZalreLia.Location.LocationInfo { name = "Home", latitude = 12.5, country = "India" }.ToString();
        var root = System.Text.Json.JsonDocument.Parse(json).RootElement;
        Assert.Equal("Home", root.GetProperty("name").GetString());
        Assert.Equal(12.5, root.GetProperty("latitude").GetDouble());
    }
}
