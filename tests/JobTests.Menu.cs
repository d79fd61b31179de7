/*
 * Checks the menu side of the game: legal and info popups, level set-up, buying starting
 * followers, skins, the tutorial, analytics lines, the FPS text and the back key. Popups are
 * opened by clicking '<name>Button' and closed with '<name>CloseButton', and the GameState value
 * read by State is compared after each step. Several tests relaunch on the same save folder to see
 * what a fresh start keeps. A launch with toMenu false stops before the menu, so the legal screen
 * or the tutorial comes first.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameStates;

public partial class JobTests
{
    private static GameStates State => GameState.Instance.GetState();

    /// <summary>
    /// Works through the popups in turn from one base state. Each open must switch to the popup's
    /// own state and show '&lt;name&gt;Popup'; each close must hide it and return to back before
    /// the next pair is tried.
    /// </summary>
    private static void OpenAndClose(GamePlay game, GameStates back, params (string name, GameStates state)[] popups)
    {
        foreach (var (name, state) in popups)
        {
            game.Do($"click {name}Button");
            Assert.Equal(state, State);
            Assert.True(GamePlay.Active(name + "Popup"));
            game.Do($"click {name}CloseButton");
            Assert.Equal(back, State);
            Assert.False(GamePlay.Active(name + "Popup"));
        }
    }

    [Fact]
    public void LegalAndInfoPopupsReturnToTheStateBefore()
    {
        // With nothing accepted, the legal screen is up 3 s after launch, and its four links each
        // open a LEGAL_ state of their own.
        using var game = new GamePlay(toMenu: false);
        game.Do("wait 3");
        OpenAndClose(game, LEGAL, ("Disclaimer", LEGAL_DISCLAIMER), ("Eula", LEGAL_EULA), ("Terms", LEGAL_TERMS), ("Privacy", LEGAL_PRIVACY));

        // From the info popup, the same documents plus About Us open under separate states that
        // return to INFO_POPUP.
        using var menu = game.Relaunch();
        var before = State;
        menu.Do("click InfoButton");
        OpenAndClose(menu, INFO_POPUP, ("AboutUs", ABOUT_US), ("Disclaimer", DISCLAIMER), ("Eula", EULA), ("Terms", TERMS), ("Privacy", PRIVACY));
        menu.Do("click InfoCloseButton");
        Assert.Equal(before, State);
        Assert.False(GamePlay.Active("InfoPopup"));
    }

    [Fact]
    public void LevelSetUpGivesRivalsTheirOwnSkinsNamesPlacesAndEggs()
    {
        using var game = new GamePlay();
        var parents = GamePlay.Level.parents;
        Assert.Equal(parents.Length, parents.Select(p => p.skin.colorId).Distinct().Count());
        Assert.Equal(parents.Length, parents.Select(p => p.transform.position).Distinct().Count());
        Assert.Equal(new[] { "Enemy1", "Enemy2", "Enemy3", "Enemy4" }, parents.Skip(1).Select(p => LayerMask.LayerToName(p.gameObject.layer)));
        // A newline is appended to the name and to the end of the list, so a name matches only as
        // a whole line, the last one included.
        Assert.All(parents.Skip(1), p => Assert.Contains(p.nameAndIcon.name + "\n", PlayerNameAndIconsList.Instance.indianGirlsNamesString + "\n" + PlayerNameAndIconsList.Instance.indianBoysNamesString + "\n"));
        Assert.All(parents, p => Assert.Equal(p.skin.color, p.rankingInfo.bg.color));
        Assert.Equal(BackendVariables.Instance.initialNumEggs, Object.FindObjectsOfType<Egg>().Length);
        Assert.Contains("[Store] connected", game.Output);

        // Ten shells, enough for the first follower, make the next launch show
        // ExtraFanTutorialPopup; once it is closed, the launch after that no longer shows it.
        GamePlay.Level.AddShells(10);
        using var again = game.Relaunch();
        Assert.True(GamePlay.Active("ExtraFanTutorialPopup"));
        again.Do("click ExtraFanTutorialCloseButton");
        using var third = again.Relaunch();
        Assert.False(GamePlay.Active("ExtraFanTutorialPopup"));
    }

    [Fact]
    public void StartingFollowersCostDoubleEveryTwoAndAreRefundedAboveTheMaximum()
    {
        using var game = new GamePlay();
        // The price doubles every two followers: two buys from 50 leave 30 with 20 as the next
        // price, a third leaves 10, and the fourth fails with a toast.
        GamePlay.Level.AddShells(50);
        game.Do("click BuyFollowerButton", "click BuyFollowerButton");
        Assert.Equal("20", GamePlay.Text("ExtraFanCostText"));
        Assert.Equal(2, GamePlay.Player.childrenList.Count);
        game.Do("click BuyFollowerButton", "click BuyFollowerButton", "wait 1.2");
        Assert.Equal("10", GamePlay.Text("ShellsText"));
        Assert.Contains("[Toast] Not enough coconuts", game.Output);

        // Twelve saved followers are two over the maximum of 10. Followers 11 and 12 would cost
        // 320 each, so 640 is refunded, shells go from 10 to 650, and 320 remains the next price.
        PlayerPrefs.SetInt("startingBabies", 12);
        game.Do("scene Main", "wait 0.5");
        Assert.Equal("640", GamePlay.Text("CoconutRefundText"));
        game.Do("click CoconutRefundCloseButton", "wait 1.2");
        Assert.Equal("650", GamePlay.Text("ShellsText"));
        Assert.Equal("320", GamePlay.Text("ExtraFanCostText"));
        Assert.Equal(10, GamePlay.Player.childrenList.Count);
    }

    [Fact]
    public void PickedSkinIsWornAndRivalsAreReskinnedSoNoColourIsShared()
    {
        using var game = new GamePlay();
        var parents = GamePlay.Level.parents;
        var skin = parents[2].skin;
        // The button name is the skinId with its first letter capitalised, so 'green' gives
        // SkinGreenButton.
        game.Do($"click Skin{char.ToUpper(skin.skinId[0])}{skin.skinId.Substring(1)}Button", "wait 0.5");
        Assert.Same(skin, GamePlay.Player.skin);
        Assert.NotSame(skin, parents[2].skin);
        Assert.Equal(parents.Length, parents.Select(p => p.skin.colorId).Distinct().Count());
        Assert.Equal("Not Used Yet", GamePlay.Text("WinCountText"));
        Assert.Equal(skin.index, PlayerPrefs.GetInt("selectedSkinIndex"));
    }

    [Fact]
    public void TutorialPlaysOnFirstLaunchAndFromTheMenu()
    {
        // Terms are accepted but the tutorial is not watched, so 3.5 s in the tutorial replaces
        // the main canvas, and 15 s later it hands back to MENU_SCREEN.
        using var game = new GamePlay(toMenu: false);
        PlayerPrefs.SetInt("LegalAgreementAccepted", 1);
        game.Do("wait 3.5");
        Assert.False(GamePlay.Active("MainCanvas"));
        Assert.Equal("Move with the joystick", GamePlay.Text("TutorialText"));
        game.Do("wait 15");
        Assert.True(GamePlay.Active("MainCanvas"));
        Assert.False(GamePlay.Active("TutorialText"));
        Assert.Equal(MENU_SCREEN, State);

        // The relaunch keeps both prefs, so the menu shows at once.
        using var again = game.Relaunch(toMenu: false);
        again.Do("wait 3.5");
        Assert.True(GamePlay.Active("MainCanvas"));
        again.Do("click TutorialButton", "wait 0.2");
        Assert.False(GamePlay.Active("MainCanvas"));
        Assert.Equal("Move with the joystick", GamePlay.Text("TutorialText"));
    }

    [Fact]
    public void ButtonClicksAreReportedToAnalytics()
    {
        using var game = new GamePlay();
        game.Do("click InfoButton", "click InfoCloseButton", "click LeaderboardButton", "click LeaderboardCloseButton", "click PlayButton");
        // The reported names differ from the button names: LeaderboardButton reports
        // 'Leaderboards' and its close button reports 'CloseLeaderboards'.
        foreach (var name in new[] { "Info", "Leaderboards", "CloseLeaderboards", "Play" })
            Assert.Contains($"[Analytics] {name} clicked", game.Output);
    }

    [Fact]
    public void FpsTextShowsTheFrameRate()
    {
        using var game = new GamePlay();
        game.Do("wait 1.1");
        Assert.Matches("^FPS : (59|60)$", GamePlay.Text("FPSText"));
    }

    [Fact]
    public void BackClosesWhatGameStateNamesButNotDuringAMatch()
    {
        using var game = new GamePlay(toMenu: false);
        game.Do("wait 3", "click DisclaimerButton", "back");
        Assert.Equal(LEGAL, State);
        Assert.False(GamePlay.Active("DisclaimerPopup"));

        using var menu = game.Relaunch();
        menu.Do("click InfoButton", "click TermsButton", "back");
        Assert.Equal(INFO_POPUP, State);
        menu.Do("back", "click SpinButton", "back");
        Assert.Equal(MENU_SCREEN, State);
        Assert.False(GamePlay.Active("InfoPopup") || GamePlay.Active("SpinWheelPopup"));
        // Right after the gift opens, back is ignored and GIFT_BOX remains; 4 s later back closes
        // the reward, and after a second gift click it closes the timer popup.
        menu.Do("click GiftButton", "back");
        Assert.Equal(GIFT_BOX, State);
        menu.Do("wait 4", "back", "click GiftButton", "back");
        Assert.False(GamePlay.Active("GiftRewardScreen") || GamePlay.Active("GiftTimerPopup"));

        // During a match back is ignored; on the result screen it acts as Continue.
        menu.Do("click PlayButton", "wait 0.5", "back");
        Assert.True(GamePlay.Level.gameRunning && GamePlay.Active("HudScreen"));
        GamePlay.Level.playTimeRemaining = 0;
        menu.Do("wait 1.1", "back", "wait 0.5");
        Assert.Contains("[Analytics] Continue clicked", menu.Output);
        Assert.Equal(MENU_SCREEN, State);
    }
}
