/*
 * Checks the spin wheel, the gift box and levelling by XP. Each reward is looked up in
 * SpinWheelManager.rewardItems and checked through Held, both when it is first given and after the
 * ad that doubles it. Each test starts from a fresh save, so the amount held equals the amount
 * given.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameStates;

public partial class JobTests
{
    /// <summary>
    /// Any other type counts as total XP, 100 for each level already passed plus curXp, so a
    /// level-up does not hide a gain: level 2 with 30 XP gives 130.
    /// </summary>
    private static int Held(RewardType type) => type switch
    {
        RewardType.COCONUTS => GamePlay.Level.curShells,
        RewardType.SPEED => GamePlay.Level.speedPowerCount,
        RewardType.SHIELD => GamePlay.Level.shieldPowerCount,
        _ => ProgressManager.Instance.curXp + 100 * (ProgressManager.Instance.curLevel - 1),
    };

    [Fact]
    public void SpinWheelGivesTheRewardWhereItStopsDoublesByAdAndSpinsAgainByAd()
    {
        using var game = new GamePlay();
        var spin = SpinWheelManager.Instance;
        game.Do("click SpinButton", "click TurnButton", "wait 1");
        Assert.Equal(SPIN_WHEEL_SPINNING, State);
        game.Do("wait 6.5");
        Assert.Equal(SPIN_WHEEL_REWARD, State);
        // The wheel has eight 45-degree slots, and the reward is the slot under the final angle;
        // for example, 359 degrees rounds to 8, which wraps to slot 0.
        var item = spin.rewardItems[Mathf.RoundToInt(spin.Circle.transform.eulerAngles.z / 45) % 8];
        Assert.Equal($"{item.amount} {item.text}", GamePlay.Text("SpinRewardText"));
        Assert.Equal(item.amount, Held(item.type));
        game.Do("click SpinDoubleRewardButton", "wait 1.1");
        Assert.Equal($"{item.amount * 2} {item.text}", GamePlay.Text("SpinRewardText"));
        Assert.Equal(item.amount * 2, Held(item.type));

        game.Do("click SpinRewardCloseButton");
        // The next free spin is eight hours off, so the countdown already reads 07:59, and
        // spinning again goes through a rewarded ad.
        Assert.StartsWith("07:59:", GamePlay.Text("NextSpinAvailableAfterText"));
        game.Do("click TurnButton");
        Assert.Contains("[Ads] rewarded ad 'FreeSpin' shown", game.Output);
        Assert.Equal(SPIN_WHEEL_SPINNING, State);
    }

    [Fact]
    public void GiftBoxGivesARewardDoublesByAdAndTakesAnHourOffItsCountdownByAd()
    {
        using var game = new GamePlay();
        game.Do("click GiftButton", "wait 2.5");
        Assert.Equal(GIFT_BOX, State);
        // Single fails unless exactly one item's text matches the reward shown.
        var item = SpinWheelManager.Instance.rewardItems.Single(i => GamePlay.Text("GiftRewardText") == $"{i.amount} {i.text}");
        Assert.Equal(item.amount, Held(item.type));
        game.Do("click GiftDoubleRewardButton", "wait 1.5");
        Assert.Equal($"{item.amount * 2} {item.text}", GamePlay.Text("GiftRewardText"));
        Assert.Equal(item.amount * 2, Held(item.type));

        game.Do("click TapAnywhereToClose", "click GiftButton");
        Assert.Equal(GIFT_BOX_POPUP, State);
        Assert.StartsWith("07:59:", GamePlay.Text("GiftTimerPopupText"));
        // The ad takes one hour off the countdown, from 07:59 to 06:59.
        game.Do("click ReduceTimerButton", "wait 1.1");
        Assert.StartsWith("06:59:", GamePlay.Text("GiftTimerPopupText"));
        game.Do("click GiftTimerCloseButton");
        Assert.False(GamePlay.Active("GiftTimerPopup"));
        Assert.Equal(MAIN_MENU, State);
    }

    [Fact]
    public void XpRaisesTheLevelAndTheLevelTutorialShowsFromLevelTwo()
    {
        using var game = new GamePlay();
        // 99 XP plus the match reward crosses into level 2.
        ProgressManager.Instance.curXp = 99;
        game.Do("click PlayButton");
        GamePlay.Level.playTimeRemaining = 0;
        game.Do("wait 1.1", "click ContinueButton", "wait 0.5");
        Assert.Equal(2, ProgressManager.Instance.curLevel);
        Assert.True(GamePlay.Active("LevelTutorialPopup"));
        game.Do("click LevelTutorialCloseButton", "scene Main", "wait 0.5");
        Assert.False(GamePlay.Active("LevelTutorialPopup"));
    }
}
