using UnityEngine;

public class AdsManager : MonoBehaviour
{
    internal static AdsManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    // Rewarded ads keep no state between launches; these keep the managers' common save shape.
    internal void LoadGame()
    {
    }

    internal void SaveGame()
    {
    }

    /// <summary>
    /// After the ad the spin is free again and the wheel turns at once.
    /// </summary>
    internal void ShowRewardedAdFreeSpin()
    {
        ShowRewardedAd("FreeSpin", () =>
        {
            SpinWheelManager.Instance.SetSpinAvailable();
            SpinWheelManager.Instance.TurnWheel();
        });
    }

    public void DoubleSpinReward()
    {
        ShowRewardedAd("DoubleSpinReward", SpinWheelManager.Instance.DoubleReward);
    }

    public void DoubleGiftReward()
    {
        ShowRewardedAd("DoubleGiftReward", GiftBoxManager.Instance.DoubleReward);
    }

    public void ReduceGiftTimer()
    {
        ShowRewardedAd("ReduceGiftTimer", GiftBoxManager.Instance.ReduceGiftTimer);
    }

    /// <summary>
    /// The reward is given only when the ad was watched to the end.
    /// </summary>
    private void ShowRewardedAd(string placement, System.Action onRewarded)
    {
        GameEvents.ButtonClicked(placement);
        AdNetwork.RewardedAds.Show(placement, watched =>
        {
            if (watched)
                onRewarded();
        });
    }
}
