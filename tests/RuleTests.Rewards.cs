/*
 * Tests for spending and earning shells: starting-fan purchases and their refund, the spin wheel
 * and the gift timer. Purchases and spins are made by clicking named buttons through GamePlay,
 * then checked against the level's counts, ProgressManager's XP and the logged toasts and ads. Age
 * backdates the saved times that the countdowns read, and Timers reads both countdowns, claiming
 * whichever reward is available. Relaunch keeps saved values, so the refund and countdown tests
 * check what survives a restart.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    [Fact]
    public void AStartingFanCostsDoubleEveryTwoUpToTheLastPriceAndNeedsTheShells()
    {
        using var game = new GamePlay();
        var level = GamePlay.Level;
        // Prices double every two purchases and stop rising at 320. All fourteen cost 1900, so the
        // extra 5 is what remains after the last one.
        int[] costs = { 10, 10, 20, 20, 40, 40, 80, 80, 160, 160, 320, 320, 320, 320 };
        level.AddShells(costs.Sum() + 5);
        for (int i = 0; i < costs.Length; i++)
        {
            // After ten purchases the default limit refuses the eleventh with a toast; raising the
            // backend limit to 14 lets the loop go on.
            if (i == 10)
            {
                game.Do("click BuyFollowerButton");
                Assert.Contains("[Toast] You have the most starting fans already", game.Output);
                BackendVariables.Instance.maxStartingFollowerBuyCount = 14;
            }
            Assert.Equal(costs[i].ToString(), GamePlay.Text("ExtraFanCostText"));
            int before = level.curShells;
            game.Do("click BuyFollowerButton");
            Assert.Equal(before - costs[i], level.curShells);
        }
        // At 15 the limit no longer blocks, so the refusal that follows comes from 5 shells being
        // short of 320.
        BackendVariables.Instance.maxStartingFollowerBuyCount = 15;
        game.Do("click BuyFollowerButton", "wait 0.5");
        Assert.Contains("[Toast] Not enough coconuts", game.Output);
        // curHealth is one above startingBabies here (14 and 15), as in the refund test (10 and
        // 11).
        Assert.Equal((5, 14, 15), (level.curShells, level.startingBabies, GamePlay.Player.curHealth));
    }

    [Fact]
    public void FansAboveTheMaximumAreRefundedOnceOnTheNextLaunch()
    {
        using var game = new GamePlay();
        // 13 is three above the default limit of 10, and the refund of 960 is those three fans at
        // 320 each.
        GamePlay.Level.startingBabies = 13;
        using var again = game.Relaunch();
        Assert.True(GamePlay.Active("CoconutRefundPopup"));
        Assert.Equal("960", GamePlay.Text("CoconutRefundText"));
        Assert.Equal((960, 10), (GamePlay.Level.curShells, GamePlay.Level.startingBabies));
        again.Do("click CoconutRefundCloseButton", "wait 0.5");
        Assert.Equal((960, 11), (GamePlay.Level.curShells, GamePlay.Player.curHealth));
        using var third = again.Relaunch();
        // The third launch shows no popup and pays nothing more, since startingBabies is already
        // 10.
        Assert.False(GamePlay.Active("CoconutRefundPopup"));
        Assert.Equal(960, GamePlay.Level.curShells);
    }

    /// <summary>
    /// The order matters: slots 0 to 3 are compared with (int)item.type, so each reward type's
    /// value is its slot in this array.
    /// </summary>
    private static int[] Wallet() => new[] { GamePlay.Level.curShells, GamePlay.Level.speedPowerCount, GamePlay.Level.shieldPowerCount, ProgressManager.Instance.curXp };

    [Fact]
    public void TheSpinGivesTheItemUnderTheStoppingAngleAndFurtherSpinsNeedAnAd()
    {
        using var game = new GamePlay();
        var spin = SpinWheelManager.Instance;
        game.Do("click SpinButton");
        var sectors = new bool[8];
        for (int pick = 0; pick < 8; pick++)
        {
            int seed = 0;
            // Finds the first seed whose first Random.Range(0, 8) equals pick, then reseeds so the
            // spin starts from that state.
            for (; ; seed++) { UnityEngine.Random.InitState(seed); if (UnityEngine.Random.Range(0, 8) == pick) break; }
            UnityEngine.Random.InitState(seed);
            var before = Wallet();
            game.Do("click TurnButton", "wait 7.2");
            // Reads the sector back from the wheel angle at 45 degrees each; the modulo turns 360
            // back into sector 0.
            int sector = Mathf.RoundToInt(spin.Circle.transform.eulerAngles.z / 45f) % 8;
            sectors[sector] = true;
            var item = spin.rewardItems[sector];
            Assert.Equal(item.amount + " " + item.text, GamePlay.Text("SpinRewardText"));
            var gained = Wallet().Zip(before, (a, b) => a - b).ToArray();
            // Only the slot for the item's type may change, and only by its amount.
            Assert.Equal(Enumerable.Range(0, 4).Select(t => t == (int)item.type ? item.amount : 0), gained);
            game.Do("click SpinRewardCloseButton");
        }
        Assert.All(sectors, Assert.True);
        // Eight spins need seven rewarded ads: the first spin is free and each later one needs an
        // ad.
        Assert.Equal(7, game.Output.Split("[Ads] rewarded ad 'FreeSpin' shown").Length - 1);
    }

    /// <summary>
    /// Backdates a saved reward time by the given hours, as if the reward had been taken that long
    /// ago.
    /// </summary>
    private static void Age(string key, double hours) =>
        PlayerPrefs.SetString(key, DateTime.Now.AddHours(-hours).ToString());

    /// <summary>
    /// Opens the spin wheel and the gift and reads their countdowns; an empty text means available.
    /// </summary>
    private static (string spin, string gift) Timers(GamePlay game)
    {
        game.Do("click SpinButton");
        var spin = GamePlay.Active("SpinAvailable") ? "" : GamePlay.Text("NextSpinAvailableAfterText");
        game.Do("click SpinBackButton", "click GiftButton");
        var gift = GamePlay.Active("GiftTimerPopup") ? GamePlay.Text("GiftTimerPopupText") : "";
        // When the gift is available, waiting and tapping to close claims it, so calling Timers
        // starts the gift's countdown as a side effect.
        game.Do(gift == "" ? "wait 4" : "", gift == "" ? "click TapAnywhereToClose" : "click GiftTimerCloseButton");
        return (spin, gift);
    }

    [Fact]
    public void SpinAndGiftCountdownsRunFromTheSavedTimeAcrossRelaunches()
    {
        using var game = new GamePlay();
        Assert.Equal(("", ""), Timers(game));
        game.Do("click SpinButton", "click TurnButton", "wait 7.2", "click SpinRewardCloseButton", "click SpinBackButton");
        var (spin, gift) = Timers(game);
        // Both countdowns start from eight hours; seconds 40 to 59 allow for the time the clicks
        // and waits take.
        Assert.Matches(@"^07:59:[45]\d$", spin);
        Assert.Matches(@"^07:59:[45]\d$", gift);

        // Backdating by 7.5 hours before the relaunch leaves about half an hour on each countdown.
        Age("lastRewardTakenAt", 7.5);
        Age("lastGiftRewardTakenAt", 7.5);
        using var again = game.Relaunch();
        (spin, gift) = Timers(again);
        Assert.Matches(@"^00:29:[45]\d$", spin);
        Assert.Matches(@"^00:29:[45]\d$", gift);

        // 8.01 hours is past the eight-hour cooldown, so both rewards show as free on the menu and
        // in Timers.
        Age("lastRewardTakenAt", 8.01);
        Age("lastGiftRewardTakenAt", 8.01);
        using var third = again.Relaunch();
        Assert.Equal(("Free Spin", "Free Gift"), (GamePlay.Text("SpinTimerMenuText"), GamePlay.Text("GiftTimerMenuText")));
        Assert.Equal(("", ""), Timers(third));
    }
}
