/*
 * Ranking tests: Fans forces each leader's fan count and survival time, SetRanking orders the
 * leaders, and the tests read ranks, the conch and the live ranking rows. After time runs out they
 * read the result screen rows and the shells paid. Leaders reads the level's parents array, which
 * the other RuleTests files also stage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    private static ParentController[] Leaders => GamePlay.Level.parents;

    /// <summary>
    /// A survivalTime of -1 marks a leader still in play and keeps it active; any other value
    /// deactivates it as knocked out at that time.
    /// </summary>
    private static void Fans(ParentController pc, int health, int survivalTime = -1)
    {
        pc.curHealth = health;
        pc.survivalTime = survivalTime;
        pc.gameObject.SetActive(survivalTime == -1);
    }

    [Fact]
    public void LiveRankingGoesByFansThenSurvivalTimeAndTheLeaderHoldsTheConch()
    {
        using var game = new GamePlay();
        game.Do("click PlayButton");
        var p = Leaders;
        // Live leaders rank by fans (p4 9, p1 7, p3 3), then knocked-out ones by longer survival
        // (p0 at 35 before p2 at 20), which gives ranks 4, 2, 5, 3, 1.
        Fans(p[0], 0, 35); Fans(p[1], 7); Fans(p[2], 0, 20); Fans(p[3], 3); Fans(p[4], 9);
        GamePlay.Level.SetRanking();

        Assert.Equal(new[] { 4, 2, 5, 3, 1 }, p.Select(x => x.rank));
        Assert.Equal(new[] { false, false, false, false, true }, p.Select(x => x.conch.activeSelf));
        // The player, p0, is 4th, so its own row hides and the separate outside-top-three row
        // shows.
        Assert.Equal((false, true), (p[0].rankingInfo.gameObject.activeSelf, UiManager.Instance.playerOutSideTopThreeRankingInfo.gameObject.activeSelf));
        string Row(RankingInfo r) => $"{r.rankText.text} {r.nameText.text} {r.healthText.text}";
        // Collects only the active rows under the ranking parent: the top three plus the player's
        // row.
        var shown = UiManager.Instance.rankingInfos[0].transform.parent.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => Row(t.GetComponent<RankingInfo>()));
        var name = p.Select(x => x.nameAndIcon.name).ToArray();
        Assert.Equal(new[] { $"1 {name[4]} 9", $"2 {name[1]} 7", $"3 {name[3]} 3", $"4 {name[0]} 0" }, shown);
    }

    [Theory]
    [InlineData(false, 2, 21)]
    [InlineData(true, 3, 0)]
    public void TheFinalRankPaysItsShareOnlyToAPlayerStillStanding(bool playerOut, int rank, int shells)
    {
        using var game = new GamePlay();
        game.Do("click PlayButton");
        var p = Leaders;
        Fans(p[1], 500); Fans(p[2], 100); Fans(p[3], 0, 40); Fans(p[4], 0, 20);
        // Standing with 300, the player ranks 2nd behind 500 and earns 21. Out at 50, it ranks 3rd
        // ahead of those out at 40 and 20, yet earns 0.
        if (playerOut) Fans(p[0], 0, 50); else Fans(p[0], 300);
        GamePlay.Level.SetRanking();
        // Zeroing the remaining time ends the match within the following wait.
        GamePlay.Level.playTimeRemaining = 0;
        game.Do("wait 1.1");

        Assert.Equal(new[] { 30, 21, 15, 9, 6, 3, 3, 3 }, GamePlay.Level.finalRewardsBasedOnRank);
        Assert.True(GamePlay.Active("ResultScreen"));
        var rows = UiManager.Instance.finalRankingParent.Cast<Transform>().Select(t => t.GetComponent<FinalRankingInfo>()).ToArray();
        // Shell amounts show as two digits, and only the top three rows show a rank icon; the rows
        // below show ordinal text instead.
        Assert.Equal(new[] { "30", "21", "15", "09", "06" }, rows.Select(r => r.shellRewardText.text));
        Assert.Equal(new[] { true, true, true, false, false }, rows.Select(r => r.rankIcon.enabled));
        Assert.Equal(new[] { "4th", "5th" }, rows.Skip(3).Select(r => r.curRankText.text));
        Assert.Equal(p[0].nameAndIcon.name, rows[rank - 1].nameText.text);
        Assert.Equal(p[0].skin.parentIcon, rows[rank - 1].flagIcon.sprite);
        Assert.Equal(rank, p[0].rank);
        Assert.Equal(shells, GamePlay.Level.curShells);
        Assert.Equal(shells, ProgressManager.Instance.curXp);
    }
}
