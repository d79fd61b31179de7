/*
 * Tracks the level and the XP toward the next one, rolling leftover XP through several level-ups,
 * and stores both in PlayerPrefs.
 */
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
    // Level n needs xpPerLevel * n XP to reach level n + 1.
    public int xpPerLevel = 100;

    internal int curLevel = 1;
    internal int curXp;

    internal static ProgressManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    internal void AddXp(int amount)
    {
        curXp += amount;
        // With xpPerLevel 100 at level 1, adding 350 passes 100, then 200, and leaves level 3 with
        // 50 XP.
        while (curXp >= xpPerLevel * curLevel)
        {
            curXp -= xpPerLevel * curLevel;
            curLevel++;
        }
    }

    internal void LoadGame()
    {
        curLevel = PlayerPrefs.GetInt("curLevel", 1);
        curXp = PlayerPrefs.GetInt("curXp", 0);
    }

    internal void SaveGame()
    {
        PlayerPrefs.SetInt("curLevel", curLevel);
        PlayerPrefs.SetInt("curXp", curXp);
    }
}
