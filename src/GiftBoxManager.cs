/*
 * Runs a timed free gift. LoadGame decides from PlayerPrefs whether a gift is ready or starts a
 * countdown coroutine. ShowGiftBoxScreen either plays the chest-opening sequence or shows the
 * countdown popup, and that sequence picks a random reward from the spin wheel's list and grants
 * it. Availability lives in isGiftAvailable and the last claim time in lastGiftRewardTakenAt, and
 * SetGiftAvailable ends the countdown. LoadGame must run before any gift is opened, since it fills
 * the reward list and the gift interval.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GiftBoxManager : MonoBehaviour
{
    // PUBLIC VARIABLES

    public Canvas mainCanvas;
    public Camera mainCam;
    public Camera giftBoxCam;
    public GameObject giftRewardScreen;
    public GameObject giftRewardTimerPopup;
    public GameObject ballotBox;
    public GameObject tapAnywhereToCloseGo;

    // PRIVATE VARIABLES
    private float hoursBetweenGift;
    private RewardItem rewardedItem;
    private RewardItem[] rewardItems;

    // COMPONENTS & REFERENCES

    public TextMeshProUGUI giftTimerMenuText;
    public TextMeshProUGUI giftTimerPopupText;

    internal bool isGiftAvailable;
    internal DateTime nextRewardAt;
    Coroutine giftTimerRoutine;

    [SerializeField]
    private DateTime lastGiftRewardTakenAt;

    [Header("Reward")]
    public Image rewardImage;
    public TextMeshProUGUI rewardText;
    public TextMeshProUGUI rewardDesciptionText;
    private Animator rewardImageAnimator;
    public Button doubleRewardButton;

    public GameObject giftPsGo;
    // PROPERTIES

    internal static GiftBoxManager Instance { get; set; }

    void Awake()
    {
        Instance = this;
        rewardImageAnimator = rewardImage.GetComponent<Animator>();
    }

    internal void LoadGame()
    {
        rewardItems = SpinWheelManager.Instance.rewardItems;
        hoursBetweenGift = BackendVariables.Instance.hoursBetweenGiftBox;

        // A missing key defaults to 1, so the first session starts with a gift ready and never
        // reads a timestamp.
        isGiftAvailable = PlayerPrefs.GetInt("isGiftAvailable", 1) == 1;
        if (isGiftAvailable)
        {
            SetGiftAvailable();
            return;
        }

        // An absent or unparsable timestamp falls back to exactly one interval ago, which the next
        // check treats as elapsed.
        if (!DateTime.TryParse(PlayerPrefs.GetString("lastGiftRewardTakenAt"), out lastGiftRewardTakenAt))
        {
            lastGiftRewardTakenAt = DateTime.Now.AddHours(-hoursBetweenGift);
        }

        // With a 4-hour interval and a claim 5 hours ago, 5 >= 4 makes the gift ready; at 3 hours
        // the countdown starts instead.
        if (DateTime.Now.Subtract(lastGiftRewardTakenAt).TotalHours >= hoursBetweenGift)
        {
            SetGiftAvailable();
            return;
        }

        giftTimerRoutine = StartCoroutine(UpdateTime());
    }

    internal void SaveGame()
    {
        PlayerPrefs.SetInt("isGiftAvailable", isGiftAvailable ? 1 : 0);
    }

    internal void ReduceGiftTimer()
    {
        // Both values move back one hour so that a running countdown, which reads nextRewardAt,
        // and the next LoadGame, which reads the saved claim time, agree.
        nextRewardAt = nextRewardAt.AddHours(-1);
        lastGiftRewardTakenAt = lastGiftRewardTakenAt.AddHours(-1);
        PlayerPrefs.SetString("lastGiftRewardTakenAt", lastGiftRewardTakenAt.ToString());
        PlayerPrefs.Save();
        ToastPlugin.ToastHelper.ShowToast("Timer Reduced by 60 Minutes", false);
    }

    /// <summary>
    /// Reward
    /// </summary>
    public void ShowGiftBoxScreen(bool show)
    {
        if (show)
        {
            AudioManager.Instance.PlayClickSound();
            // When a gift is ready, the chest sequence runs and the code falls through to switch
            // cameras; otherwise only the popup opens and the gift screen stays hidden.
            if (isGiftAvailable)
            {
                StartCoroutine(GiveRewardRoutine());
            }
            else
            {
                ShowGiftRewardTimerPopup(true);
                return;
            }
        }
        else
        {
            rewardImageAnimator.enabled = false;
        }

        mainCanvas.gameObject.SetActive(!show);
        mainCam.enabled = !show;
        giftBoxCam.enabled = show;
        giftRewardScreen.SetActive(show);

        GameState.Instance.SetState(show ? GameStates.GIFT_BOX : GameStates.MAIN_MENU);
    }

    public void ShowGiftRewardTimerPopup(bool show)
    {
        giftRewardTimerPopup.SetActive(show);
        GameState.Instance.SetState(show ? GameStates.GIFT_BOX_POPUP : GameStates.MAIN_MENU);
    }

    IEnumerator UpdateTime()
    {
        // The deadline is fixed once per run, so later changes must shift nextRewardAt itself, as
        // ReduceGiftTimer does.
        nextRewardAt = lastGiftRewardTakenAt.AddHours(hoursBetweenGift);

        while (true)
        {
            // The format shows only the hours, minutes and seconds parts, so 1 h 5 min 3 s
            // remaining reads 01:05:03.
            giftTimerPopupText.text = $"{nextRewardAt.Subtract(DateTime.Now).ToString(@"hh\:mm\:ss")}";
            if (nextRewardAt.Subtract(DateTime.Now).TotalSeconds <= 0)
            {
                SetGiftAvailable();
                yield break;
            }
            yield return new WaitForSeconds(1);
        }
    }

    internal void SetGiftAvailable()
    {
        isGiftAvailable = true;
        giftTimerMenuText.text = "Free Gift";

        // Stopping the stored routine ends the countdown; the popup is then closed and the state
        // returns to the main menu.
        if (giftTimerRoutine != null)
        {
            StopCoroutine(giftTimerRoutine);
        }

        ShowGiftRewardTimerPopup(false);
    }

    IEnumerator GiveRewardRoutine()
    {
        // The flag drops before the first wait, so another open request during the sequence shows
        // the timer popup instead of a second reward.
        isGiftAvailable = false;
        tapAnywhereToCloseGo.SetActive(false);
        ballotBox.SetActive(false);
        rewardText.text = "";
        rewardDesciptionText.text = "";
        doubleRewardButton.gameObject.SetActive(false);
        LeanTween.scale(rewardImage.gameObject, Vector3.zero, 0f);
        LeanTween.scale(rewardText.gameObject, Vector3.zero, 0f);
        LeanTween.scale(rewardDesciptionText.gameObject, Vector3.zero, 0f);
        LeanTween.scale(doubleRewardButton.gameObject, Vector3.zero, 0f);

        AudioManager.Instance.PlaySound(AudioManager.Instance.chestFalling);
        // The sound cues land at about 0 s for falling, 1.2 s for landing, 1.7 s for opening and
        // 2.2 s for the reward reveal.
        yield return new WaitForSeconds(1f);
        ballotBox.SetActive(true);
        yield return new WaitForSeconds(.2f);
        AudioManager.Instance.PlaySound(AudioManager.Instance.chestLanding);
        yield return new WaitForSeconds(.5f);
        AudioManager.Instance.PlaySound(AudioManager.Instance.chestOpening);
        yield return new WaitForSeconds(.3f);
        yield return new WaitForSeconds(.2f);
        AudioManager.Instance.PlaySound(AudioManager.Instance.showReward);
        rewardImageAnimator.enabled = true;
        rewardedItem = rewardItems[UnityEngine.Random.Range(0, rewardItems.Length)];
        doubleRewardButton.gameObject.SetActive(true);

        rewardImage.sprite = rewardedItem.icon;
        rewardText.text = $"{rewardedItem.amount} {rewardedItem.text}";
        rewardDesciptionText.text = rewardedItem.description;

        // The interval counts from the reveal; the new timestamp is saved and the countdown
        // restarted before the reward is granted.
        lastGiftRewardTakenAt = DateTime.Now;
        PlayerPrefs.SetString("lastGiftRewardTakenAt", lastGiftRewardTakenAt.ToString());
        giftTimerRoutine = StartCoroutine(UpdateTime());
        GiveReward();
        LeanTween.scale(rewardText.gameObject, Vector3.one, 1f).setEaseOutBack();
        LeanTween.scale(rewardDesciptionText.gameObject, Vector3.one, 1f).setDelay(.5f).setEaseOutBack();
        // The close prompt appears only after the button's tween finishes, about 1.5 s after the
        // reveal.
        LeanTween.scale(doubleRewardButton.gameObject, Vector3.one, 1f).setDelay(.5f).setEaseOutBack().setOnComplete(() => tapAnywhereToCloseGo.SetActive(true));
        GameState.Instance.SetState(GameStates.GIFT_BOX);
    }
    internal void DoubleReward()
    {
        doubleRewardButton.gameObject.SetActive(false);
        // Granting the same item a second time yields the double: an amount of 50 grants 50 twice,
        // and the label then shows 100.
        GiveReward();
        rewardText.text = $"{rewardedItem.amount * 2} {rewardedItem.text}";
    }

    private void GiveReward()
    {
        switch (rewardedItem.type)
        {
            case RewardType.COCONUTS:
                LevelManager.Instance.AddShells(rewardedItem.amount);
                break;
            case RewardType.SPEED:
                LevelManager.Instance.speedPowerCount += rewardedItem.amount;
                UiManager.Instance.speedCountText.text = LevelManager.Instance.speedPowerCount.ToString();
                break;
            case RewardType.SHIELD:
                LevelManager.Instance.shieldPowerCount += rewardedItem.amount;
                UiManager.Instance.shieldCountText.text = LevelManager.Instance.shieldPowerCount.ToString();
                break;
            case RewardType.XP:
                ProgressManager.Instance.AddXp(rewardedItem.amount);
                break;

            default:
                break;
        }

        // Progress is saved after every grant, including types the switch does not handle.
        LevelManager.Instance.SaveGame();
    }
}
