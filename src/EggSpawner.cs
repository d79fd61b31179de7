/*
 * Spawns pooled eggs at random obstacle-free points on the ground plane and moves every spawned
 * egg each frame. Awake loads the spawn rate, golden-egg chance and starting count from backend
 * values. SpawnInitialEggs places the starting batch, with cheat overrides applied first, and
 * StartEggSpawner then adds one egg per interval while the game runs. Every spawned egg is tracked
 * in spawnedEggs, which Update walks each frame to wander, move and check player collisions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EggSpawner : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last EggSpawner to wake is the one other code reaches.
    /// </summary>
    internal static EggSpawner Instance { get; set; }

    public PoolerScript eggPooler;
    public PoolerScript eggGolderPooler;
    /// <summary>
    /// Percent chance out of 100; both platform values are overwritten in Awake from backend
    /// values.
    /// </summary>
    [Range(0, 100)]
    public int chanceForGoldenEggAndroid;
    [Range(0, 100)]
    public int chanceForGoldenEggIos;

    public int initialNumEggsAndroid;
    public int initialNumEggsIos;
    public float eggsPerSecondAndroid;
    public float eggsPerSecondIos;
    private float delayBetweenSpawns;
    private int chanceForGoldenEgg;
    private int initialNumEggs;

    /// <summary>
    /// Every egg placed by SpawnEgg or SpawnNormalEgg is appended here, and Update moves each entry
    /// every frame.
    /// </summary>
    internal List<Egg> spawnedEggs;

    private Coroutine spawnerRoutine;

    private float deltaTime;
    public float eggMovementLerpVal;
    private void Awake()
    {
        Instance = this;
        spawnedEggs = new List<Egg>();
        // Both platform fields get the same backend values, so the Android copies below decide the
        // live settings. Example: 2 eggs per second gives delayBetweenSpawns of 0.5 seconds.
        eggsPerSecondAndroid = eggsPerSecondIos = BackendVariables.Instance.eggsPerSecond;
        chanceForGoldenEggAndroid = chanceForGoldenEggIos = BackendVariables.Instance.chanceForGoldenEgg;
        initialNumEggsAndroid = initialNumEggsIos = BackendVariables.Instance.initialNumEggs;
        delayBetweenSpawns = 1 / eggsPerSecondAndroid;
        chanceForGoldenEgg = chanceForGoldenEggAndroid;
        initialNumEggs = initialNumEggsAndroid;
    }

    internal void SpawnInitialEggs()
    {
        StartCoroutine(SpawnInitialEggsRoutine());
    }

    private IEnumerator SpawnInitialEggsRoutine()
    {
        // Cheat values replace the backend ones. This runs before the first yield, so the
        // overrides are in place as soon as SpawnInitialEggs returns, and a SpawnerRoutine started
        // afterwards picks up the new delay.
        if (UiManager.Instance != null && UiManager.Instance.isCheatOn)
        {
            if (UiManager.Instance.eggsPerSecond > 0)
            {
                delayBetweenSpawns = 1 / UiManager.Instance.eggsPerSecond;
            }
            else
            {
                // -1 marks continuous spawning as off; SpawnerRoutine checks for it and ends
                // without spawning.
                delayBetweenSpawns = -1;
            }
            initialNumEggs = UiManager.Instance.startingEggs;
            chanceForGoldenEgg = UiManager.Instance.goldenEggChance;
        }
        WaitForSeconds delay = new WaitForSeconds(0.05f);

        for (int i = 0; i < initialNumEggs; i++)
        {
            SpawnEggAtRandomPosition();
            // Pauses 0.05 seconds after eggs 0, 50, 100 and so on to spread the batch over frames;
            // 120 eggs gives three pauses.
            if (i % 50 == 0)
            {
                yield return delay;
            }
        }
    }

    internal void StartEggSpawner()
    {
        spawnerRoutine = StartCoroutine(SpawnerRoutine());
    }

    private IEnumerator SpawnerRoutine()
    {
        // The wait is built once from delayBetweenSpawns, so changes to it after the routine
        // starts do not alter the interval.
        WaitForSeconds delay = new WaitForSeconds(delayBetweenSpawns);
        while (true)
        {
            // Ends the routine for good once the game stops running; StartEggSpawner must be
            // called again to resume.
            if (!LevelManager.Instance.gameRunning || delayBetweenSpawns == -1)
            {
                yield break;
            }

            SpawnEggAtRandomPosition();
            yield return delay;
        }
    }

    private void SpawnEggAtRandomPosition()
    {
        Vector3 spawnPos = LevelManager.Instance.GetRandomObstacleFreePoint();
        SpawnEgg(spawnPos);
    }

    private void SpawnEgg(Vector3 spawnPos)
    {
        // Flattens the point to height 0 so every egg sits on the ground plane.
        spawnPos.y = 0;

        GameObject randomEgg = GetRandomEgg();
        randomEgg.transform.position = spawnPos;
        randomEgg.SetActive(true);
        spawnedEggs.Add(randomEgg.GetComponent<Egg>());
    }

    /// <summary>
    /// Places a regular egg at the given point with no golden roll, then tracks it like any other.
    /// </summary>
    internal void SpawnNormalEgg(Vector3 spawnPos)
    {
        spawnPos.y = 0;
        GameObject normalEgg = GetNormalEgg();
        normalEgg.transform.position = spawnPos;
        normalEgg.SetActive(true);
        spawnedEggs.Add(normalEgg.GetComponent<Egg>());
    }

    private GameObject GetRandomEgg()
    {
        // Random.Range(0, 100) with ints returns 0 to 99, so a chance of 30 makes 30 of the 100
        // outcomes golden; 0 never and 100 always gives a golden egg.
        if (Random.Range(0, 100) < chanceForGoldenEgg)
        {
            return eggGolderPooler.GetPooledObject();
        }
        return eggPooler.GetPooledObject();
    }

    private GameObject GetNormalEgg()
    {
        return eggPooler.GetPooledObject();
    }

    private void Update()
    {
        LevelManager levelManager = LevelManager.Instance;
        deltaTime = Time.deltaTime;
        // Walks the list from the end so that removing the current entry during the pass would not
        // skip the next one.
        for (int i = spawnedEggs.Count - 1; i >= 0; i--)
        {
            Egg egg = spawnedEggs[i];
            egg.Wander(deltaTime);

            // The lerp moves each egg a fraction eggMovementLerpVal of its step dir * deltaTime;
            // with a lerp value of 0.5, a speed of 4 and deltaTime 0.02 it moves 0.04 units.
            egg.myTransform.position = Vector3.Lerp(egg.myTransform.position, egg.myTransform.position + egg.dir * deltaTime, eggMovementLerpVal);
            // Eggs keep wandering when the game is not running, but only touch the player while it
            // runs.
            if (levelManager.gameRunning)
            {
                egg.CheckPlayerCollision(deltaTime);
            }
        }
    }
}
