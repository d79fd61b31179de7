/*
 * Rule tests for crowd contact and rival steering, driven by GamePlay's scripted commands.
 * StillMatch and Crowd stage a running match with leaders placed by hand, and LoneRival isolates
 * rival 1 at (0, -15). Each test then advances time with "wait" and reads the leaders' curHealth,
 * activeSelf, survivalTime and rank. Crowd and LoneRival move entries of the shared Leaders array,
 * so their staging holds only inside the GamePlay created by the same test.
 */
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    /// <summary>
    /// A match running without moving anyone, far from the arena's eggs, so only the arranged crowds meet.
    /// </summary>
    private static void StillMatch()
    {
        GamePlay.Level.gameRunning = true;
        // Setting the remaining time 15 below playTime means 15 seconds of the match have already
        // elapsed, which is the survivalTime the knockout test expects of a leader taken now.
        GamePlay.Level.playTimeRemaining = GamePlay.Level.playTime - 15;
        UiManager.Instance.hudScreen.SetActive(true);
    }

    private static ParentController Crowd(int index, float x, float z, int fans, float fansZ)
    {
        // Reuses an existing leader rather than creating one; every fan spawns at the same point,
        // so several fans at fansZ sit on top of each other.
        var pc = Leaders[index];
        pc.transform.position = new Vector3(x, 0, z);
        for (int i = 0; i < fans; i++)
            pc.SpawnChild(new Vector3(x, 0, fansZ));
        return pc;
    }

    [Fact]
    public void OnlyAStrictlyLargerUnshieldedCrowdTakesAFan()
    {
        using var game = new GamePlay();
        StillMatch();
        // The two fans, at z 0.6 and z 0, touch while the leaders stay 15 apart. With one fan each
        // the crowds are equal, so the first wait changes neither count.
        var player = Crowd(0, 100, 10, 1, 0.6f);
        var rival = Crowd(1, 100, -5, 1, 0);
        game.Do("wait 1");
        Assert.Equal((2, 2), (player.curHealth, rival.curHealth));

        rival.SpawnChild(new Vector3(100, 0, 0));
        // The rival is now one fan larger, so only the shield granted here keeps the player at 2
        // through the next second.
        GamePlay.Level.shieldPowerCount = 1;
        game.Do("click HudShieldButton", "wait 1");
        Assert.Equal((2, 3), (player.curHealth, rival.curHealth));

        // Five more seconds are expected to outlast the shield: the larger rival takes one fan (2
        // to 1, 3 to 4). The player's leader is 15 away from the rival, so the player stays in
        // play even at one.
        game.Do("wait 5");
        Assert.Equal((1, 4), (player.curHealth, rival.curHealth));
        Assert.True(player.gameObject.activeSelf);
    }

    [Fact]
    public void ALeaderIsKnockedOutOnlyAtOneFanAndOnlyByALargerCrowd()
    {
        using var game = new GamePlay();
        StillMatch();
        var big = Crowd(1, 100, 0, 3, 3);
        // Small's fan sits far off at z -10 while its leader is 0.6 from the big crowd; at 2 it is
        // not knocked out.
        var small = Crowd(2, 100, 0.6f, 1, -10);
        // The two fanless leaders touch at equal size 1, and the test expects neither to knock the
        // other out.
        var evenA = Crowd(3, 130, 0, 0, 0);
        var evenB = Crowd(4, 130, 0.6f, 0, 0);
        game.Do("wait 1");
        Assert.Equal((4, 2, 1, 1), (big.curHealth, small.curHealth, evenA.curHealth, evenB.curHealth));
        Assert.True(small.gameObject.activeSelf && evenA.gameObject.activeSelf && evenB.gameObject.activeSelf);

        // Moving small's fan among big's fans is expected to lose it, leaving small at one beside
        // a larger crowd and knocked out within the second.
        small.childrenList[0].transform.position = new Vector3(100, 0, 3);
        game.Do("wait 1");
        Assert.False(small.gameObject.activeSelf);
        Assert.Equal((0, 15), (small.curHealth, small.survivalTime));
        // 15 is big's 4, plus 1 for the fan taken, plus 10 for the knockout.
        Assert.Equal(4 + 1 + 10, big.curHealth);
        // Ranked 5th, below every leader still standing.
        Assert.Equal(5, small.rank);
    }

    /// <summary>
    /// Rival 1 at (0, -15) with the eggs and the other leaders moved out of its reach.
    /// </summary>
    private static ParentController LoneRival()
    {
        // With every Egg hidden, the egg test sees only the eggs it places itself.
        foreach (var e in Object.FindObjectsOfType<Egg>())
            e.gameObject.SetActive(false);
        // Parks the leaders at z 15, spaced 10 apart from x -15, about 30 units from (0, -15);
        // leader 1 is then moved back down.
        for (int i = 0; i < Leaders.Length; i++)
            Leaders[i].transform.position = new Vector3(-15 + 10 * i, 0, 15);
        Leaders[1].transform.position = new Vector3(0, 0, -15);
        return Leaders[1];
    }

    [Fact]
    public void ARivalLeavesItsPlainEggForAFartherGoldenOne()
    {
        using var game = new GamePlay();
        var rival = LoneRival();
        // The plain egg is 3 units to the rival's left. After 0.4 s of play a golden egg appears 4
        // units to its right, so the rival is already heading for the plain one.
        EggSpawner.Instance.SpawnNormalEgg(new Vector3(-3, 0, -15));
        game.Do("click PlayButton", "wait 0.4");
        var golden = EggSpawner.Instance.eggGolderPooler.GetPooledObject();
        golden.transform.position = new Vector3(4, 0, -15);
        golden.SetActive(true);
        // The pooled golden egg is placed and added to spawnedEggs by hand, since it is not
        // spawned through EggSpawner's spawn methods.
        EggSpawner.Instance.spawnedEggs.Add(golden.GetComponent<Egg>());
        game.Do("wait 1.5");
        Assert.Equal(11, rival.curHealth);
    }

    [Fact]
    public void ARivalHemmedInByObstaclesStillSteers()
    {
        using var game = new GamePlay();
        LoneRival();
        int obstacles = LayerMask.NameToLayer("Obstacles");
        // Four walls at ±1.5 around (0, -15), each 3.5 long, 0.5 thick and 2 tall, pen the rival
        // in on all sides.
        foreach (var (x, z) in new[] { (1.5f, 0f), (-1.5f, 0f), (0f, 1.5f), (0f, -1.5f) })
        {
            var box = new GameObject("Pen") { layer = obstacles }.AddComponent<BoxCollider>();
            box.transform.position = new Vector3(x, 0, -15 + z);
            box.size = x == 0 ? new Vector3(3.5f, 2, 0.5f) : new Vector3(0.5f, 2, 3.5f);
        }
        // A leader with 5 health just outside the pen, 4 units away, puts a crowd within the
        // rival's reach across the walls.
        Leaders[2].transform.position = new Vector3(0, 0, -11);
        Leaders[2].curHealth = 5;
        // Play runs on another thread with a two-second limit, so a steering loop that never
        // returns fails the test instead of stalling the run.
        var play = System.Threading.Tasks.Task.Run(() => game.Do("click PlayButton", "wait 1"));
        Assert.True(play.Wait(System.TimeSpan.FromSeconds(2)), "a second of play takes well under two seconds");
    }
}
