/*
 * Plays matches end to end. Each test launches a fresh game at the menu and places players, eggs,
 * pickups and counts by writing straight into LevelManager, EggSpawner and PowerSpawner. It then
 * drives time and input with typed commands such as click, stick and wait, and reads back texts,
 * positions, active flags and printed lines. GamePlay.Player is parents[0], with the rivals after
 * it. Shell amounts are chosen to buy an exact number of starting followers, which cost 10 each
 * for the first two and 20 each for the next two.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public partial class JobTests
{
    /// <summary>
    /// Rivals are parents 1 and up; with five parents, i runs from 1 to 4.
    /// </summary>
    private static ParentController Rival(int i) => GamePlay.Level.parents[i];

    [Fact]
    public void MatchRunsTheTimerAndMovesPlayerTrailRivalsAndCamera()
    {
        using var game = new GamePlay();
        // Ten shells buy exactly one follower, so childrenList[0] exists as the trail to watch.
        GamePlay.Level.AddShells(10);
        GamePlay.Player.transform.position = new Vector3(0, 0, -9);
        game.Do("click BuyFollowerButton", "click PlayButton", "wait 0.1");
        // The clock shows whole seconds rounded up: 0.1 s into the minute leaves 59.9, shown as
        // 1:00, and 2 s later 57.9 is shown as 0:58.
        Assert.Equal("1:00", GamePlay.Text("RemainingTimeText"));
        var player = GamePlay.Player.transform;
        var start = player.position;
        var trail = GamePlay.Player.childrenList[0].transform;
        var trailStart = trail.position;
        var rivals = GamePlay.Level.parents.Skip(1).Select(p => p.transform.position).ToArray();
        // stick 0 1 pushes the joystick straight up, which must carry the player toward +z by more
        // than 5 units in 2 s; the follower lags and need only pass 4.
        game.Do("stick 0 1", "wait 2");
        Assert.Equal("0:58", GamePlay.Text("RemainingTimeText"));
        Assert.True(player.position.z > start.z + 5);
        Assert.True(trail.position.z > trailStart.z + 4);
        Assert.All(rivals.Select((p, i) => Vector3.Distance(p, Rival(i + 1).transform.position)), d => Assert.True(d > 1));
        Assert.True(Vector3.Distance(CameraFollow.Instance.transform.position, player.position + CameraFollow.Instance.offset) < 3);

        // A quarter turn of the player must leave the on-screen marker unturned; Unity's
        // quaternion == allows a small tolerance.
        player.rotation = Quaternion.Euler(0, 90, 0);
        game.Do("wait 0.1");
        Assert.True(Quaternion.identity == GamePlay.Player.onScreenIndicatorPos.rotation);
    }

    [Fact]
    public void NormalEggAddsOneFollowerAndGoldenEggTen()
    {
        using var game = new GamePlay();
        game.Do("click PlayButton", "wait 0.5");
        var egg = Object.FindObjectsOfType<Egg>().First(e => !e.isGoldenEgg);
        foreach (var other in Object.FindObjectsOfType<Egg>())
            other.gameObject.SetActive(other == egg);
        var wandered = egg.transform.position;
        game.Do("wait 0.2");
        Assert.NotEqual(wandered, egg.transform.position);
        egg.transform.position = GamePlay.Player.transform.position;
        game.Do("wait 0.5");
        // One normal egg brings the badge to 2, and the golden egg below brings it to 12, ten
        // more.
        Assert.Equal("2", GamePlay.Player.indicatorInfo.onScreenPlayerHealthText.text);
        Assert.Contains("[Sound] eggCollected", game.Output);

        foreach (var other in Object.FindObjectsOfType<Egg>())
            other.gameObject.SetActive(false);
        // The golden egg comes straight from the pooler, not from a spawn call, so the test
        // switches it on and adds it to spawnedEggs itself.
        var golden = EggSpawner.Instance.eggGolderPooler.GetPooledObject();
        golden.transform.position = GamePlay.Player.transform.position;
        golden.SetActive(true);
        EggSpawner.Instance.spawnedEggs.Add(golden.GetComponent<Egg>());
        game.Do("wait 1");
        Assert.Equal("12", GamePlay.Player.indicatorInfo.onScreenPlayerHealthText.text);
        Assert.Contains("[Sound] goldenEggCollected", game.Output);
        game.Do("wait 1");
        // GetComponentsInChildren skips inactive objects by default, so an empty result means no
        // +10 effect is still playing a second later.
        Assert.Empty(GamePlay.Level.plusTenPooler.GetComponentsInChildren<ParticleSystem>());
    }

    [Fact]
    public void RivalsFleeBiggerChaseSmallerAndGoForEggs()
    {
        using var game = new GamePlay();
        foreach (var e in Object.FindObjectsOfType<Egg>())
            e.gameObject.SetActive(false);
        GamePlay.Player.transform.position = new Vector3(15, 0, 15);
        Rival(1).transform.position = new Vector3(0, 0, 0);
        Rival(2).transform.position = new Vector3(-3, 0, 0);
        Rival(3).transform.position = new Vector3(12, 0, -15);
        Rival(4).transform.position = new Vector3(-15, 0, 15);
        // Rival 1, raised to 20, starts 3 units east of rival 2: the bigger one must head west
        // after it and the smaller one west away from it. Rival 3, 2 units east of the egg at (10,
        // 0, -15), must reach it and end on 2.
        Rival(1).curHealth = 20;
        EggSpawner.Instance.SpawnNormalEgg(new Vector3(10, 0, -15));
        game.Do("click PlayButton", "wait 2");
        Assert.True(Rival(1).transform.position.x < -0.5f, "the bigger one chases");
        Assert.True(Rival(2).transform.position.x < -3.5f, "the smaller one flees");
        Assert.True(Rival(3).transform.position.x < 11.5f, "the lone one goes for the egg");
        Assert.Equal(2, Rival(3).curHealth);
    }

    [Fact]
    public void BiggerCrowdStealsFollowersKnocksOutAndIsRewarded()
    {
        using var game = new GamePlay();
        // Two followers at 10 each use up all 20 shells, so the 10 shells read after the knockout
        // are its reward.
        GamePlay.Level.AddShells(20);
        var rival = Rival(1);
        rival.SpawnChild();
        game.Do("click BuyFollowerButton", "click BuyFollowerButton", "wait 0.6");
        var at = GamePlay.Player.transform.position;
        rival.childrenList[0].transform.position = at + new Vector3(0.4f, 0, 0);
        rival.transform.position = at + new Vector3(-0.4f, 0, 0);
        game.Do("click PlayButton", "wait 0.5");
        Assert.False(rival.gameObject.activeSelf);
        Assert.Equal(14, GamePlay.Player.curHealth);
        Assert.True(GamePlay.Active("KilledPopup"));
        Assert.Equal(rival.nameAndIcon.name, GamePlay.Text("KilledNameText"));
        Assert.Equal(10, GamePlay.Level.curShells);
        game.Do("wait 2");
        Assert.False(GamePlay.Active("KilledPopup"));

        // This second launch uses its own save folder. Rival 2, at 5 fans, is put 0.5 units from a
        // player with no followers, so this time the player is knocked out.
        using var again = new GamePlay();
        Rival(2).curHealth = 5;
        Rival(2).transform.position = GamePlay.Player.transform.position + new Vector3(0.5f, 0, 0);
        again.Do("click PlayButton", "wait 0.1");
        Assert.False(GamePlay.Player.gameObject.activeSelf);
        Assert.True(GamePlay.Active("DeathPopup"));
        Assert.Equal(Rival(2).nameAndIcon.name, GamePlay.Text("KillerNameText"));
    }

    [Fact]
    public void FollowerCaughtOnARockIsLeftBehindAndTurnsBackIntoAnEgg()
    {
        using var game = new GamePlay();
        // A fan picked up north-east of the cross-shaped Rock0 follows the player, who runs off
        // west on its far side, into one of the rock's inner corners.
        game.Do("click PlayButton", "wait 0.1");
        GamePlay.Player.transform.position = new Vector3(4, 0, 2);
        GamePlay.Player.SpawnChild(new Vector3(13, 0, 13));
        var caught = GamePlay.Player.childrenList.Last();
        game.Do("stick -1 0", "wait 5.5");
        // After 5.5 s moving west from x 4, the player must be at x -20 to two decimal places,
        // held there rather than still moving.
        Assert.Equal(-20, GamePlay.Player.transform.position.x, 2);
        Assert.False(caught.gameObject.activeSelf);
        Assert.DoesNotContain(caught, GamePlay.Player.childrenList);
        Assert.Contains(GameObject.Find("Eggs").GetComponentsInChildren<Egg>(), e => Vector3.Distance(e.transform.position, caught.transform.position) < 1.5f);
    }

    [Fact]
    public void PowersArePickedUpOnTheFieldAndUsedFromTheInventory()
    {
        using var game = new GamePlay();
        GamePlay.Level.speedPowerCount = GamePlay.Level.shieldPowerCount = 1;
        // SpeedButton, clicked on the menu, spends the speed power as the match starts.
        game.Do("click SpeedButton", "click PlayButton", "wait 0.5");
        Assert.True(GamePlay.Active("SpeedPowerUi"));
        Assert.Equal(0, GamePlay.Level.speedPowerCount);
        var pickup = PowerSpawner.Instance.shieldPooler.GetPooledObject();
        pickup.transform.position = GamePlay.Player.transform.position;
        pickup.SetActive(true);
        // Within 0.1 s, touching the pickup removes it and starts the shield effect; the HUD click
        // straight after leaves the stock at 1.
        game.Do("wait 0.1", "click HudShieldButton");
        Assert.False(pickup.activeSelf);
        Assert.True(GamePlay.Active("ShieldEffect"));
        Assert.Equal(1, GamePlay.Level.shieldPowerCount);
        // 6 s later both effects have ended, and only then does the HUD click spend the stocked
        // shield.
        game.Do("wait 6");
        Assert.False(GamePlay.Active("ShieldPowerUi"));
        Assert.False(GamePlay.Active("SpeedPowerUi"));
        Assert.NotEmpty(Object.FindObjectsOfType<Power>());
        game.Do("click HudShieldButton");
        Assert.True(GamePlay.Active("ShieldPowerUi"));
        Assert.Equal(0, GamePlay.Level.shieldPowerCount);
    }

    [Fact]
    public void LiveRankingAndIndicatorsFollowTheCrowds()
    {
        using var game = new GamePlay();
        game.Do("click PlayButton", "wait 0.1");
        // Rival i gets 5 - i followers, so rivals 1 to 3 count 5, 4 and 3 fans and fill rows 1 to
        // 3; rival 1 holds the conch.
        for (int i = 1; i <= 3; i++)
            for (int n = 0; n < 5 - i; n++)
                Rival(i).SpawnChild();
        Assert.Equal("1", GamePlay.Text("RankingRow1Rank"));
        Assert.Equal(Rival(1).nameAndIcon.name, GamePlay.Text("RankingRow1Name"));
        Assert.Equal("5", GamePlay.Text("RankingRow1Fans"));
        Assert.Equal("3", GamePlay.Text("RankingRow3Rank"));
        Assert.True(Rival(1).conch.activeSelf);
        Assert.False(GamePlay.Active("RankingRow0"));
        Assert.True(GamePlay.Active("PlayerRankingRow"));
        Assert.Equal("5", Rival(1).indicatorInfo.onScreenPlayerHealthText.text);
        Assert.Equal(Rival(1).nameAndIcon.name, Rival(1).indicatorInfo.onScreenPlayerNameText.text);

        // Near the player: the on-screen marker; far to the right: the off-screen one on the right
        // edge, pointing right, its badge upright; back near: the on-screen one again.
        game.Do("wait 1");
        var player = GamePlay.Player.transform.position;
        PlayerIndicatorInfo near = Rival(1).indicatorInfo, far = Rival(2).indicatorInfo;
        Rival(1).transform.position = player + new Vector3(3, 0, 3);
        Rival(2).transform.position = player + new Vector3(30, 0, 3);
        game.Do("wait 0.05");
        Assert.True(near.onScreenIndicator.activeSelf && !near.offScreenIndicator.activeSelf);
        Assert.True(far.offScreenIndicator.activeSelf && !far.onScreenIndicator.activeSelf);
        Assert.Equal(Screen.width, far.offScreenIndicator.transform.position.x, 1);
        // The arrow turns to about 270 degrees to point right, and its badge to about 90 against
        // it, so together they make a full turn and the badge stays upright.
        Assert.InRange(far.offScreenIndicator.transform.localRotation.eulerAngles.z, 260, 280);
        Assert.InRange(far.offScreenHealthBG.transform.localRotation.eulerAngles.z, 80, 100);
        Rival(2).transform.position = player + new Vector3(-3, 0, 3);
        game.Do("wait 0.05");
        Assert.True(far.onScreenIndicator.activeSelf && !far.offScreenIndicator.activeSelf);
    }

    [Fact]
    public void LevelEndRewardsByRankShowsResultsAndGoesOnToANewMatch()
    {
        using var game = new GamePlay();
        // Four followers at 10, 10, 20 and 20 use all 60 shells; with 9 games already played, this
        // match is the tenth.
        GamePlay.Level.AddShells(60);
        GamePlay.Level.gamesPlayed = 9;
        game.Do("click BuyFollowerButton", "click BuyFollowerButton", "click BuyFollowerButton", "click BuyFollowerButton", "click PlayButton", "wait 0.5");
        // Zeroing the remaining time ends the match within the next wait instead of after a
        // minute.
        GamePlay.Level.playTimeRemaining = 0;
        game.Do("wait 1");
        Assert.Equal(GameStates.RESULT_SCREEN, State);
        Assert.True(GamePlay.Active("RateUsPopup"));
        var rows = GameObject.Find("FinalRankings").GetComponentsInChildren<FinalRankingInfo>();
        Assert.Equal(5, rows.Length);
        Assert.Equal(new[] { "Player", "30" }, new[] { rows[0].nameText.text, rows[0].shellRewardText.text });
        int score = GamePlay.Player.curHealth;

        game.Do("click RateLaterButton", "click ContinueButton", "wait 0.5");
        // Shells read 0 + 30 = 30 and XP also rises by 30; the stats count 10 games, 1 win, 1
        // top-three finish, and the final fan count as total score.
        Assert.Equal("30", GamePlay.Text("ShellsText"));
        Assert.Equal(30, ProgressManager.Instance.curXp);
        Assert.Equal(new[] { "10", "1", "1", score.ToString() }, new[] { "GamesPlayedText", "WinsText", "TopThreeText", "TotalScoreText" }.Select(GamePlay.Text));
        Assert.Equal("Won 1 time", GamePlay.Text("WinCountText"));
        game.Do("click PlayButton", "wait 1.1");
        // The new match restarts the clock: 1.1 s in, 58.9 rounds up to 0:59.
        Assert.Equal("0:59", GamePlay.Text("RemainingTimeText"));
    }

    [Fact]
    public void CheatEggSettingsAreTakenByTheEggSpawner()
    {
        // The variable is set before the launch and cleared in finally, so later launches start
        // without it.
        System.Environment.SetEnvironmentVariable("GAME_CHEATS", "10 5 100");
        try
        {
            using var game = new GamePlay();
            Assert.Equal(5, Object.FindObjectsOfType<Egg>().Length);
            game.Do("click PlayButton", "wait 1");
            var eggs = Object.FindObjectsOfType<Egg>();
            Assert.True(eggs.Length >= 12);
            Assert.All(eggs, e => Assert.True(e.isGoldenEgg));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_CHEATS", null);
        }
    }

    [Fact]
    public void EggTouchingAnObstacleIsSwitchedOff()
    {
        using var game = new GamePlay();
        var eggs = Object.FindObjectsOfType<Egg>();
        eggs[0].transform.position = GameObject.Find("Rock0").transform.position;
        eggs[1].transform.position = GamePlay.Player.transform.position;
        game.Do("wait 0.1");
        // Unity's == null is true for destroyed objects, so != null shows the egg on the rock was
        // switched off but not destroyed.
        Assert.False(eggs[0].gameObject.activeSelf);
        Assert.True(eggs[0] != null);
        Assert.True(eggs[1].gameObject.activeSelf);
    }
}
