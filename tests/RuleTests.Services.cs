/*
 * Tests for the Facebook login reward, the friends and global leaderboards fetched over HTTP, and
 * the game-state changes behind popups. Scores are posted straight to the leaderboard service with
 * HttpClient before the game requests them, and Rows reads the UI rows back as text to compare.
 * FB.AccountFriends and Application.internetReachability are process-wide, so the tests restore
 * each one they change in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    /// <summary>
    /// Reads each child of a leaderboard content parent as "rank name score"; an empty parent gives
    /// an empty array.
    /// </summary>
    private static string[] Rows(Transform content) => content.Cast<Transform>()
        .Select(t => t.GetComponent<FBLeaderboardPlayerDisplay>()).Select(r => $"{r.rankText.text} {r.nameText.text} {r.ScoreText.text}").ToArray();

    [Fact]
    public async System.Threading.Tasks.Task LeaderboardRowsFollowTheServersOrderAndAFailedRequestShowsNone()
    {
        var friends = FB.AccountFriends;
        // The two friend ids match the ids whose scores are posted below.
        FB.AccountFriends = new List<KeyValuePair<string, string>> { new("rule-1", "Sam"), new("rule-2", "Robin") };
        try
        {
            using var game = new GamePlay();
            var fb = FacebookManager.Instance;
            // The point goes as a JSON string; EnsureSuccessStatusCode throws on a failing status,
            // which fails the test before the game is touched.
            using (var http = new HttpClient())
                foreach (var (id, name, point) in new[] { ("rule-1", "Sam", 500), ("rule-2", "Robin", 900) })
                    (await http.PostAsync(fb.SubmitScoreURL, new StringContent($"{{\"id\":\"{id}\",\"name\":\"{name}\",\"point\":\"{point}\"}}"))).EnsureSuccessStatusCode();
            var ui = UiManager.Instance;
            // Before logging in, opening the leaderboard fills no friend rows.
            game.Do("click LeaderboardButton", "wait 0.2", "click LeaderboardCloseButton");
            Assert.Empty(Rows(ui.friendsContentParent));

            game.Do("click FBLogInButton", "wait 1.5", "click LeaderboardButton", "wait 0.2");
            // Friend rows are sorted by points in descending order, 900, 500, then 0.
            Assert.Equal(new[] { "1 Robin 900", "2 Sam 500", "3 Alex 0" }, Rows(ui.friendsContentParent));
            var points = fb.globalLeaderboard.Select(e => e.point).ToArray();
            // The global list must already be in descending order, and its rows must match it one
            // to one, numbered from 1.
            Assert.Equal(points.OrderByDescending(x => x), points);
            Assert.Equal(fb.globalLeaderboard.Select((e, i) => $"{i + 1} {e.name} {e.point}"), Rows(ui.globalContentParent));
            Assert.Contains(fb.globalLeaderboard, e => e.name == "Robin" && e.point == 900);
            Assert.False(fb.isLoadingLeaderboards);

            // With both URLs pointing at an unreachable local port, both requests fail; the
            // loading flag must still clear and both lists must end up empty.
            fb.GlobalURL = fb.FriendsURL = "http://127.0.0.1:1/api/closed";
            game.Do("click LeaderboardCloseButton", "click LeaderboardButton", "wait 0.2");
            Assert.False(fb.isLoadingLeaderboards);
            Assert.Empty(Rows(ui.friendsContentParent));
            Assert.Empty(Rows(ui.globalContentParent));
        }
        finally
        {
            FB.AccountFriends = friends;
        }
    }

    [Fact]
    public void TheFacebookRewardIsPaidOnceAndLogInNeedsTheNetwork()
    {
        using var game = new GamePlay();
        var reachability = Application.internetReachability;
        // Reachability is changed only around the first click, and the finally block restores it
        // even if the click throws.
        Application.internetReachability = NetworkReachability.NotReachable;
        try { game.Do("click FBLogInButton"); }
        finally { Application.internetReachability = reachability; }
        Assert.Contains("[Toast] No Internet Connectivity", game.Output);
        Assert.Equal((true, false, true, 0), (GamePlay.Active("FBLogInButton"), GamePlay.Active("FBLogOutButton"), GamePlay.Active("FBBonus"), GamePlay.Level.curShells));

        game.Do("click FBLogInButton", "wait 0.2");
        Assert.Equal((false, true, false, 50), (GamePlay.Active("FBLogInButton"), GamePlay.Active("FBLogOutButton"), GamePlay.Active("FBBonus"), GamePlay.Level.curShells));
        // A second login in the same launch, and another after a relaunch, both leave the shells
        // at 50, so the bonus is paid once and remembered across launches.
        game.Do("click FBLogOutButton", "click FBLogInButton", "wait 0.2");
        Assert.Equal(50, GamePlay.Level.curShells);
        using var again = game.Relaunch();
        again.Do("click FBLogOutButton", "click FBLogInButton", "wait 0.2");
        Assert.Equal((true, false, 50), (GamePlay.Active("FBLogOutButton"), GamePlay.Active("FBBonus"), GamePlay.Level.curShells));
    }

    private static GameStates State => GameState.Instance.GetState();

    [Fact]
    public void EveryPopupClosesBackToTheStateBeforeIt()
    {
        // With toMenu false the game starts at the splash, where the legal screen is up after 3
        // seconds.
        using var game = new GamePlay(toMenu: false);
        game.Do("wait 3");
        foreach (var name in new[] { "Disclaimer", "Eula", "Terms", "Privacy" })
        {
            game.Do($"click {name}Button");
            // Each legal page has its own LEGAL_ state named after its button, and closing the
            // page returns to LEGAL.
            Assert.Equal(Enum.Parse<GameStates>("LEGAL_" + name.ToUpperInvariant()), State);
            game.Do($"click {name}CloseButton");
            Assert.Equal(GameStates.LEGAL, State);
        }

        // Marking the agreement and the tutorial as done lets Main go straight to the menu, whose
        // state is recorded rather than assumed.
        PlayerPrefs.SetInt("LegalAgreementAccepted", 1);
        PlayerPrefs.SetInt("watchedGameTutorial", 1);
        game.Do("scene Main", "wait 0.5");
        var menu = State;
        game.Do("click GoogleButton");
        Assert.Equal(GameStates.GOOGLE_POPUP, State);
        game.Do("click GoogleCloseButton");
        Assert.Equal(menu, State);
        game.Do("click InfoButton");
        Assert.Equal(GameStates.INFO_POPUP, State);
        // Pages opened from the info popup return to INFO_POPUP rather than the menu, and each
        // page's popup object hides when it closes.
        foreach (var (name, state) in new[] { ("Disclaimer", GameStates.DISCLAIMER), ("Eula", GameStates.EULA), ("Terms", GameStates.TERMS),
            ("Privacy", GameStates.PRIVACY), ("AboutUs", GameStates.ABOUT_US) })
        {
            game.Do($"click {name}Button");
            Assert.Equal((state, true), (State, GamePlay.Active(name + "Popup")));
            game.Do($"click {name}CloseButton");
            Assert.Equal((GameStates.INFO_POPUP, false), (State, GamePlay.Active(name + "Popup")));
        }
        game.Do("click InfoCloseButton");
        Assert.Equal((menu, false), (State, GamePlay.Active("InfoPopup")));
    }
}
