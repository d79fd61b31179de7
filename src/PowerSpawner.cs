using System.Collections;
using UnityEngine;

public class PowerSpawner : MonoBehaviour
{
    [Header("Spawning")]
    public PoolerScript shieldPooler;
    public PoolerScript speedPooler;
    public float timeBetweenSpawns = 8;

    [Header("Powers")]
    public float playerSpeedMultiplier = 1.5f;
    public int shieldPowerDuration = 5;
    public int nitrogenPowerDuration = 5;
    public GameObject shieldEffect;

    internal static PowerSpawner Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    internal void StartPowerSpawner()
    {
        StartCoroutine(SpawnerRoutine());
    }

    /// <summary>
    /// Every timeBetweenSpawns seconds a shield or a speed pickup, with even odds, appears at a free
    /// point; a kind whose pool is used up and may not grow is skipped.
    /// </summary>
    private IEnumerator SpawnerRoutine()
    {
        WaitForSeconds delay = new WaitForSeconds(timeBetweenSpawns);
        while (true)
        {
            yield return delay;
            if (!LevelManager.Instance.gameRunning)
                yield break;

            GameObject power = (Random.Range(0, 2) == 0 ? shieldPooler : speedPooler).GetPooledObject();
            if (power != null)
            {
                power.transform.position = LevelManager.Instance.GetRandomObstacleFreePoint();
                power.SetActive(true);
            }
        }
    }
}
