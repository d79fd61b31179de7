/*
 * Runs a timed spin wheel: a free spin is offered when the saved flag says so or hoursBetweenSpin
 * hours have passed since the last reward. Otherwise the button offers a rewarded ad while
 * UpdateTime counts down. TurnWheel picks a random sector and sets a target angle, and Update
 * eases the wheel to it over six seconds. GiveAwardByAngle then maps the resting angle back to a
 * reward, records the time, restarts the countdown, grants the reward and opens the reward screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpinWheelManager : MonoBehaviour {

    internal static SpinWheelManager Instance { get; set; }
    public Camera mainCam;
    public Camera giftBoxCam;
    public GameObject spinWheelPopup;
    private bool _isStarted = false;

    private float[] _sectorsAngles;
    private float _finalAngle;
    /// <summary>
    /// Resting angle kept between spins as the remainder of the last target, so each spin starts
    /// where the previous one stopped.
    /// </summary>
    private float _startAngle = 0;
    private float _currentLerpRotationTime;
    private RewardItem rewardedItem;
    public RewardItem[] rewardItems;
    public Button TurnButton;
    public GameObject Circle;
    public float hoursBetweenSpin;
    public Button backButton;
    public Image buttonTextImage;
    public Sprite spinNowSprite;
    public Sprite watchAdSprite;
    public TextMeshProUGUI nextSpinAvailableAfterText;
    public TextMeshProUGUI spinTimerMenuText;
    public GameObject nextSpinTimerGo;
    public GameObject spinAvailableGo;
    public GameObject pleaseWaitGo;
    List<GameObject> msgs;
    internal bool isSpinAvailable;
    internal DateTime nextRewardAt;
    private Coroutine spinTimerRoutine;
    private DateTime lastRewardTakenAt;


    [Header("Reward")]
    public GameObject rewardPopup;
    public TextMeshProUGUI rewardText;
    public TextMeshProUGUI rewardDesciptionText;
    public Image rewardImage;
    public Image rewardImageWrapper;
    public Button doubleRewardButton;
    public GameObject glowGo;

    void Awake()
    {
        Instance = this;
        msgs = new List<GameObject>()
        {
            nextSpinTimerGo, spinAvailableGo, pleaseWaitGo
        };

        foreach(var rewardItem in rewardItems)
        {
            rewardItem.image.sprite = rewardItem.icon;
            rewardItem.amountText.text = "X" + rewardItem.amount;
        }
    }

    /// <summary>
    /// The wait period comes from BackendVariables. A missing or unparseable timestamp counts as
    /// exactly hoursBetweenSpin hours ago, which passes the check below and makes the spin
    /// available.
    /// </summary>
    internal void LoadGame()
    {
        hoursBetweenSpin = BackendVariables.Instance.hoursBetweenSpinWheel;
        isSpinAvailable = PlayerPrefs.GetInt("isSpinAvailable", 1) == 1;

        if (isSpinAvailable)
        {
            SetSpinAvailable();
        }
        else
        {
            if (!DateTime.TryParse(PlayerPrefs.GetString("lastRewardTakenAt"), out lastRewardTakenAt))
                lastRewardTakenAt = DateTime.Now.AddHours(-hoursBetweenSpin);

            if (DateTime.Now.Subtract(lastRewardTakenAt).TotalHours >= hoursBetweenSpin)
            {
                SetSpinAvailable();
            }
            else
            {
                ShowMessage(nextSpinTimerGo);
                spinTimerRoutine = StartCoroutine(UpdateTime());
                buttonTextImage.sprite = watchAdSprite;
                buttonTextImage.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Only the flag is stored here; the last reward time is written by GiveAwardByAngle when a
    /// reward is given.
    /// </summary>
    internal void SaveGame()
    {
        PlayerPrefs.SetInt("isSpinAvailable", isSpinAvailable ? 1 : 0);
    }

    private void ShowMessage(GameObject msg)
    {
        foreach (var item in msgs)
        {
            item.SetActive(item == msg);
        }
    }


    public void ShowSpinWheel(bool show)
    {
        spinWheelPopup.SetActive(show);
        GameState.Instance.SetState(show ? GameStates.SPIN_WHEEL : GameStates.MENU, true);
        if (show)
        {
            UiManager.Instance.ShowScreen(null);
            AudioManager.Instance.PlayClickSound();
        }
        else
            UiManager.Instance.ShowMenuScreen();
    }
    public void ShowRewardScreen(bool show)
    {
        // The wheel and the reward screen are shown alternately, and the cameras switch with them.
        spinWheelPopup.SetActive(!show);
        mainCam.enabled = !show;
        giftBoxCam.enabled = show;
        rewardPopup.SetActive(show);
        doubleRewardButton.gameObject.SetActive(show);
        GameState.Instance.SetState(show ? GameStates.SPIN_WHEEL_REWARD : GameStates.SPIN_WHEEL, true);
        if (show)
        {
            AudioManager.Instance.PlaySound(AudioManager.Instance.showReward);
        }
    }

    IEnumerator UpdateTime()
    {

        nextRewardAt = lastRewardTakenAt.AddHours(hoursBetweenSpin);
        while (true)
        {
            // The hh format shows only the hours part of the remaining time; whole days are not
            // included.
            nextSpinAvailableAfterText.text = nextRewardAt.Subtract(DateTime.Now).ToString("hh\\:mm\\:ss");
            // Checked once a second. When the spin is due, SetSpinAvailable stops this routine
            // and the break ends it as well.
            if (nextRewardAt.Subtract(DateTime.Now).TotalSeconds <= 0)
            {

                SetSpinAvailable();
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
    internal void SetSpinAvailable()
    {
        glowGo.SetActive(true);
        isSpinAvailable = true;
        ShowMessage(spinAvailableGo);
        buttonTextImage.sprite = spinNowSprite;
        buttonTextImage.color = Color.white;
        spinTimerMenuText.text = "Free Spin";
        if (spinTimerRoutine != null)
            StopCoroutine(spinTimerRoutine);
    }
    /// <summary>
    /// Without a free spin the button shows a rewarded ad instead. Otherwise the controls are
    /// locked and availability is spent before the spin ends.
    /// </summary>
    public void TurnWheel()
    {
        if (isSpinAvailable)
        {
            AudioManager.Instance.PlayClickSound();
            AudioManager.Instance.PlaySound(AudioManager.Instance.wheelSpin, select: false);
        GameState.Instance.SetState(GameStates.SPIN_WHEEL_SPINNING, true);
        glowGo.SetActive(false);
            backButton.interactable = false;
            TurnButton.interactable = false;
            buttonTextImage.color = new Color(1, 1, 1, 0);
            ShowMessage(pleaseWaitGo);
            isSpinAvailable = false;
            _currentLerpRotationTime = 0f;

            //Fill the necessary angles (for example if you want to have 12 sectors you need to fill the angles with 30 degrees step)
            _sectorsAngles = new float[rewardItems.Length];
            for (int i = 0; i < _sectorsAngles.Length; i++)
            {
                // With 8 reward items the step is 45 degrees, giving sector angles 45, 90, …, 360.
                _sectorsAngles[i] = (i + 1) * (360f / _sectorsAngles.Length);
            }

            int rounds = 8;

            // For example, picking 90 with 8 rounds gives _finalAngle = -(2880 + 90) = -2970.
            float randomFinalAngle = _sectorsAngles[UnityEngine.Random.Range(0, _sectorsAngles.Length)];

            //Here we set up how many circles our wheel should rotate before stop
            _finalAngle = -(rounds * 360 + randomFinalAngle);
            _isStarted = true;
        }
        else
        {
            AdsManager.Instance.ShowRewardedAdFreeSpin();
        }
    }
    /// <summary>
    /// Folds a whole-degree angle into the open range (-360, 360) by repeatedly adding or
    /// subtracting 360, keeping its sign; -360 becomes 0 and 400 becomes 40.
    /// </summary>
    private int GetAngle(int val)
    {
        if(val <= -360)
        {
            return GetAngle(val + 360);
        }
        else if(val >= 360)
        {
            return GetAngle(val - 360);
        }
        else
        {
            return val;
        }
    }
    IEnumerator GiveAwardByAngle()
    {
        yield return new WaitForSeconds(1f);
        ShowMessage(nextSpinTimerGo);
        buttonTextImage.sprite = watchAdSprite;
        buttonTextImage.color = Color.white;
        GameState.Instance.SetState(GameStates.SPIN_WHEEL, true);
        glowGo.SetActive(true);
        backButton.interactable = true;
        TurnButton.interactable = true;
        // Sector i matches the folded angle i * step - 360. With 8 items, a stop at -2970 leaves
        // _startAngle at -90, because the C# remainder keeps the sign. That matches i = 6, since 6
        // * 45 - 360 = -90. A target of 360 leaves 0 and matches i = 0. If nothing matches,
        // rewardedItem keeps its previous value.
        for (int i = 0; i < _sectorsAngles.Length; i++)
        {
            if (((int)_startAngle == GetAngle((int)(i * (360f / _sectorsAngles.Length) - 360))))
            {
                rewardedItem = rewardItems[i];
                break;
            }
        }

        rewardImage.sprite = rewardedItem.icon;
        rewardText.text = rewardedItem.amount + " " + rewardedItem.text;
        rewardDesciptionText.text = rewardedItem.description;
        lastRewardTakenAt = DateTime.Now;
        // Written in the current culture's default format, which LoadGame reads back with
        // DateTime.TryParse.
        PlayerPrefs.SetString("lastRewardTakenAt", lastRewardTakenAt.ToString());
        spinTimerRoutine = StartCoroutine(UpdateTime());
        GiveReward();
        ShowRewardScreen(true);
        LeanTween.scale(rewardImageWrapper.gameObject, Vector3.zero, 0);
        LeanTween.scale(rewardImageWrapper.gameObject, Vector3.one, 1).setEaseOutBack();

    }
    /// <summary>
    /// Grants the same reward a second time and hides the button, so it works once per reward
    /// screen; the text shows the doubled total.
    /// </summary>
    internal void DoubleReward()
    {
        doubleRewardButton.gameObject.SetActive(false);
        GiveReward();
        rewardText.text = (rewardedItem.amount * 2) + " " + rewardedItem.text;
    }
    /// <summary>
    /// Coconuts add to shells, while speed and shield add to power-up counts and refresh their
    /// labels. XP goes to ProgressManager. Any other type grants nothing, but the game is saved in
    /// every case.
    /// </summary>
    private void GiveReward()
    {
        switch(rewardedItem.type)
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
        }
        LevelManager.Instance.SaveGame();
    }

    /// <summary>
    /// Eases from _startAngle to _finalAngle over six seconds with t³(6t² − 15t + 10), which starts
    /// and ends at zero speed and is halfway at t = 0.5.
    /// </summary>
    void Update()
    {
        if (!_isStarted)
            return;

        float maxLerpRotationTime = 6f;

        // calculate current position depending on math lerping type
        _currentLerpRotationTime += Time.deltaTime;
        // Past six seconds the time is clamped, so t is 1 and this frame sets the exact final
        // angle. The rest angle is kept, and clearing _isStarted starts the reward routine only
        // once.
        if (_currentLerpRotationTime > maxLerpRotationTime || Circle.transform.eulerAngles.z == _finalAngle)
        {
            _currentLerpRotationTime = maxLerpRotationTime;
            _isStarted = false;
            _startAngle = _finalAngle % 360;
            StartCoroutine(GiveAwardByAngle());
        }

        float t = _currentLerpRotationTime / maxLerpRotationTime;

        // perfect ease out example
        t = t * t * t * (t * (6f * t - 15f) + 10f);

        float angle = Mathf.Lerp(_startAngle, _finalAngle, t);
        Circle.transform.eulerAngles = new Vector3(0, 0, angle);
    }
}
