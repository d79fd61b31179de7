using UnityEngine;

/// <summary>
/// The tuning values the game reads at start; the scene gives them.
/// </summary>
public class BackendVariables : MonoBehaviour
{
    [Header("Match")]
    public int playTime = 120;
    public int killReward = 10;
    public int finalRankBaseRewards = 3;

    [Header("Starter Pack")]
    public int extraBabyBuyBaseCost = 10;
    public int maxStartingFollowerBuyCount = 10;

    [Header("Eggs")]
    public float eggsPerSecond = 2;
    public int chanceForGoldenEgg = 5;
    public int initialNumEggs = 60;

    [Header("Rewards")]
    public float hoursBetweenSpinWheel = 8;
    public float hoursBetweenGiftBox = 8;
    public int facebookLoginReward = 50;

    internal static BackendVariables Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Keeps the starter-pack terms the followers were bought under beside the saved startingBabies.
    /// </summary>
    internal void SaveStarterPackValues()
    {
        PlayerPrefs.SetInt("maxStartingFollowerBuyCount", maxStartingFollowerBuyCount);
        PlayerPrefs.SetInt("extraBabyBuyBaseCost", extraBabyBuyBaseCost);
    }
}
