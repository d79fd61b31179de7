/*
 * Runs the main scene's canvas. It switches between the menu, HUD, result and leaderboard screens
 * and fills their texts from LevelManager's values. Each frame after movement it places every
 * leader's on-screen or off-screen marker. Button handlers report to GameEvents, change
 * LevelManager's counters and flags, and then call its SaveGame. Popups push a GameState and
 * closing them pops it again, which lets the back button close them. During a match, SetRanking
 * reads the rows that SetRankingUiReferences gives each leader, so it must come after that call;
 * ShowFinalRankings ends the match, and Continue reloads the Main scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    [Header("Screens")]
    public Canvas mainCanvas;
    public GameObject menuScreen;
    public GameObject hudScreen;
    public GameObject resultScreen;
    public GameObject leaderboardScreen;
    /// <summary>
    /// Filled once in Awake; ShowScreen toggles only these four, so a screen missing from this
    /// array is left as it is.
    /// </summary>
    private GameObject[] screens;

    [Header("Menu")]
    public TextMeshProUGUI curShellsText;
    public GameObject coconutIconGo;
    public TextMeshProUGUI extraBabyCostText;
    public TextMeshProUGUI speedCountText;
    public TextMeshProUGUI shieldCountText;

    [Header("Stats")]
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI totalScoreText;
    public TextMeshProUGUI gamesPlayedText;
    public TextMeshProUGUI winsText;
    public TextMeshProUGUI topThreeText;
    public TextMeshProUGUI babiesCollectedText;
    public TextMeshProUGUI killsText;

    [Header("Popups")]
    public GameObject infoPopup;
    public GameObject extraBabyTutorialPopup;
    public GameObject levelTutorialPopup;
    public GameObject coconutRefundPopup;
    public TextMeshProUGUI coconutRefundText;
    public GameObject rateUsPopup;
    public GameObject googlePopup;

    [Header("HUD")]
    public TextMeshProUGUI remainingTimeText;
    public GameObject playerIndicatorPrefab;
    public Transform playerIndicatorParent;
    public Camera mainCam;
    public GameObject shieldPowerGo;
    public Image shieldDurationImage;
    public GameObject nitrogenPowerGo;
    public Image nitrogenDurationImage;
    public GameObject deathPopup;
    public TextMeshProUGUI killerNameText;
    public GameObject killedPopup;
    public TextMeshProUGUI killedNameText;
    public float killedPopupDuration = 2;
    private Coroutine killedPopupRoutine;

    [Header("Live Ranking")]
    // One row per leader, in the order of LevelManager.parents, under one parent that orders them by rank.
    public RankingInfo[] rankingInfos;
    /// <summary>
    /// A spare row for the player, shown under the top three when the player ranks fourth or lower;
    /// it is tinted white.
    /// </summary>
    public RankingInfo playerOutSideTopThreeRankingInfo;
    /// <summary>
    /// Becomes true only after every leader has been linked to its row and the rows have been
    /// tinted.
    /// </summary>
    internal bool canSetRanking;

    [Header("Result")]
    public FinalRankingInfo finalRankingInfoPrefab;
    public Transform finalRankingParent;
    public Sprite playerFinalRankingBg;
    public Sprite finalRankingBg;
    // Icons of ranks 1 to 3.
    public Sprite[] rankIcons;

    [Header("Leaderboards")]
    public GameObject fbLogInButton;
    public GameObject fbLogOutButton;
    public GameObject fbBonus;
    public FBLeaderboardPlayerDisplay leaderboardRowPrefab;
    public Transform globalContentParent;
    public Transform friendsContentParent;

    [Header("Tutorial")]
    // Inactive in the scene; each play runs a fresh copy, since the tutorial plays from its Start.
    public GameObject playTutorial;
    /// <summary>
    /// Holds the scene's inactive original, because playTutorial is overwritten by each copy;
    /// PlayTutorial copies from this and never destroys it.
    /// </summary>
    private GameObject tutorialTemplate;

    [Header("Cheats")]
    public bool isCheatOn;
    public float eggsPerSecond;
    public int startingEggs;
    public int goldenEggChance;

    internal static UiManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        // The array takes the references as they are in Awake, so reassigning a screen field later
        // does not change what ShowScreen toggles.
        screens = new GameObject[] { menuScreen, hudScreen, resultScreen, leaderboardScreen };
        tutorialTemplate = playTutorial;
    }

    /// <summary>
    /// Called from LevelManager.LoadGame once its values are loaded. The game tutorial plays by
    /// itself until it has been watched to the end once.
    /// </summary>
    internal void LoadGame()
    {
        RefreshMenuTexts();
        FB_SetButtonStatus();
        // A missing key reads as 0, so a first launch plays the tutorial; the key is set to 1
        // elsewhere once the tutorial is watched.
        if (PlayerPrefs.GetInt("watchedGameTutorial", 0) == 0)
            PlayTutorial();
    }

    /// <summary>
    /// UiManager keeps nothing of its own; every save follows a change of the values it shows.
    /// </summary>
    internal void SaveGame()
    {
        RefreshMenuTexts();
    }

    private void RefreshMenuTexts()
    {
        LevelManager levelManager = LevelManager.Instance;
        speedCountText.text = levelManager.speedPowerCount.ToString();
        shieldCountText.text = levelManager.shieldPowerCount.ToString();
        extraBabyCostText.text = levelManager.GetExtraBabyCost().ToString();
    }

    internal void SetStats(int best, int total, int played, int wins, int topThree, int babies, int kills)
    {
        bestScoreText.text = best.ToString();
        totalScoreText.text = total.ToString();
        gamesPlayedText.text = played.ToString();
        winsText.text = wins.ToString();
        topThreeText.text = topThree.ToString();
        babiesCollectedText.text = babies.ToString();
        killsText.text = kills.ToString();
    }

    /// <summary>
    /// Shows the given screen and hides the other screens; null hides them all.
    /// </summary>
    internal void ShowScreen(GameObject screen)
    {
        foreach (GameObject go in screens)
            go.SetActive(go == screen);
    }

    internal void ShowMenuScreen()
    {
        ShowScreen(menuScreen);
        // Passing true clears GameState's history, so the menu becomes a base state that
        // SetPreviousState cannot leave.
        GameState.Instance.SetState(GameStates.MENU_SCREEN, true);
    }

    internal void SetRankingUiReferences(ParentController[] parents)
    {
        // Row i goes to leader i, so rankingInfos needs at least as many rows as there are parents
        // or the indexing throws; parents[0] is taken as the player, and the spare row gets its
        // icon.
        for (int i = 0; i < parents.Length; i++)
        {
            parents[i].rankingInfo = rankingInfos[i];
            rankingInfos[i].UpdateColor(parents[i].skin.color, parents[i].skin.parentIcon);
        }
        playerOutSideTopThreeRankingInfo.UpdateColor(Color.white, parents[0].skin.parentIcon);
        canSetRanking = true;
    }

    /// <summary>
    /// sorted runs from the last rank to the first. The rows of the first three are shown in rank
    /// order; a player ranked lower gets the extra row below them.
    /// </summary>
    internal void SetRanking(ParentController[] sorted)
    {
        foreach (ParentController pc in sorted)
        {
            // Rank is 1-based: rank 1 moves to sibling index 0 and is shown, while rank 4 moves to
            // index 3 and is hidden.
            bool isTopThree = pc.rank <= 3;
            pc.rankingInfo.gameObject.SetActive(isTopThree);
            pc.rankingInfo.transform.SetSiblingIndex(pc.rank - 1);
            FillRankingRow(pc.rankingInfo, pc);
            if (pc.isPlayer)
            {
                playerOutSideTopThreeRankingInfo.gameObject.SetActive(!isTopThree);
                FillRankingRow(playerOutSideTopThreeRankingInfo, pc);
            }
            // Both health labels of the marker get the same value, so whichever one is active
            // shows the right count.
            pc.indicatorInfo.onScreenPlayerHealthText.text = pc.indicatorInfo.offScreenPlayerHealthText.text = pc.curHealth.ToString();
        }
    }

    private void FillRankingRow(RankingInfo row, ParentController pc)
    {
        row.rankText.text = pc.rank.ToString();
        row.nameText.text = pc.nameAndIcon.name;
        row.healthText.text = pc.curHealth.ToString();
    }

    /// <summary>
    /// After the leaders and the camera have moved: a leader in view gets its on-screen marker at
    /// its projected point; one out of view (or behind the camera) gets the off-screen marker on the
    /// screen's edge in its direction, turned to point at it (the marker points up at 0).
    /// </summary>
    private void LateUpdate()
    {
        foreach (ParentController pc in LevelManager.Instance.parents)
        {
            PlayerIndicatorInfo info = pc.indicatorInfo;
            if (!info.gameObject.activeInHierarchy)
                continue;
            Vector3 screenPos = mainCam.WorldToScreenPoint(pc.onScreenIndicatorPos.position);
            // A positive z means the point is in front of the camera; a point behind it projects
            // with negative z and counts as off-screen even if x and y fall inside the screen.
            bool isOnScreen = screenPos.z > 0 && screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height;
            info.onScreenIndicator.SetActive(isOnScreen);
            info.offScreenIndicator.SetActive(!isOnScreen);
            if (isOnScreen)
            {
                info.onScreenIndicator.transform.position = screenPos;
                continue;
            }
            Vector3 center = new Vector3(Screen.width, Screen.height) / 2;
            Vector3 dir = screenPos - center;
            dir.z = 0;
            // Behind the camera the projection comes out mirrored.
            if (screenPos.z < 0)
                dir = -dir;
            // Scaling dir by the smaller of the two ratios stretches it until it first meets a
            // screen edge. On 1920x1080 the center is (960,540); dir (1920,270) gives ratios 0.5
            // and 2, so the marker lands at (1920,675) on the right edge.
            info.offScreenIndicator.transform.position = center + dir * Mathf.Min(center.x / Mathf.Abs(dir.x), center.y / Mathf.Abs(dir.y));
            // Atan2 measures the angle from the +x axis, and the marker points up at 0, hence the
            // -90. A leader straight to the right gives -90, a clockwise quarter turn that points
            // the marker right.
            info.offScreenIndicator.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90);
        }
    }

    internal void SetRemainingTime(int seconds)
    {
        // The :00 format pads the seconds to two digits, so 125 seconds shows as "2:05".
        remainingTimeText.text = $"{seconds / 60}:{seconds % 60:00}";
    }

    internal void PlayerDied(ParentController killer)
    {
        killerNameText.text = killer.nameAndIcon.name;
        deathPopup.SetActive(true);
    }

    internal void ShowPlayerKilledPopup(string playerName)
    {
        killedNameText.text = playerName;
        killedPopup.SetActive(true);
        // Stopping the pending hide before starting a new one keeps an earlier timer from hiding a
        // newer popup too soon.
        if (killedPopupRoutine != null)
            StopCoroutine(killedPopupRoutine);
        killedPopupRoutine = StartCoroutine(HideKilledPopup());
    }

    private IEnumerator HideKilledPopup()
    {
        yield return new WaitForSeconds(killedPopupDuration);
        killedPopup.SetActive(false);
    }

    /// <summary>
    /// sorted runs from the last rank to the first; the rows are added first rank first.
    /// </summary>
    internal void ShowFinalRankings(ParentController[] sorted)
    {
        // Walking sorted backwards adds rank 1 first. The rewards and the icons are indexed by
        // rank - 1, so rank 2 reads reward index 1 and the second icon; ranks above 3 get no icon.
        for (int i = sorted.Length - 1; i >= 0; i--)
        {
            ParentController pc = sorted[i];
            FinalRankingInfo row = Instantiate(finalRankingInfoPrefab, finalRankingParent);
            row.Init(pc.isPlayer ? playerFinalRankingBg : finalRankingBg,
                LevelManager.Instance.finalRewardsBasedOnRank[pc.rank - 1],
                pc.rank <= 3 ? rankIcons[pc.rank - 1] : null,
                pc.rank, pc.curHealth, pc.nameAndIcon.name, pc.nameAndIcon.icon, pc.skin.color);
        }
        ShowScreen(resultScreen);
    }

    public void ShowInfoPopup(bool show)
    {
        if (show)
        {
            GameEvents.ButtonClicked("Info");
            GameState.Instance.SetState(GameStates.INFO_POPUP);
        }
        infoPopup.SetActive(show);
    }

    public void ShowExtraBabyTutorialPopup(bool show)
    {
        extraBabyTutorialPopup.SetActive(show);
        if (!show)
            CloseFirstTimePopup("CloseExtraBabyTutorial", ref LevelManager.Instance.hasSeenTutorial);
    }

    public void ShowLevelTutorialPopup(bool show)
    {
        levelTutorialPopup.SetActive(show);
        if (!show)
            CloseFirstTimePopup("CloseLevelTutorial", ref LevelManager.Instance.hasSeenLevelTutorial);
    }

    private void CloseFirstTimePopup(string buttonName, ref bool hasSeen)
    {
        GameEvents.ButtonClicked(buttonName);
        hasSeen = true;
        LevelManager.Instance.SaveGame();
    }

    /// <summary>
    /// LevelManager.Start has already lowered startingBabies to the maximum and counted the refund;
    /// it is paid and saved as the popup shows, so quitting with the popup open loses nothing.
    /// </summary>
    public void ShowCoconutRefundPopup(bool show)
    {
        coconutRefundPopup.SetActive(show);
        if (!show)
        {
            GameEvents.ButtonClicked("CloseCoconutRefund");
            return;
        }
        coconutRefundText.text = LevelManager.Instance.coconutRefund.ToString();
        LevelManager.Instance.AddShells(LevelManager.Instance.coconutRefund);
        LevelManager.Instance.SaveGame();
    }

    internal void ShowAutoRateUsPopup()
    {
        rateUsPopup.SetActive(true);
    }

    /// <summary>
    /// Rate (true) stops the prompt for good; later (false) only closes it.
    /// </summary>
    public void RateUs(bool rate)
    {
        GameEvents.ButtonClicked(rate ? "RateUs" : "RateUsLater");
        rateUsPopup.SetActive(false);
        // Later changes nothing and saves nothing.
        if (rate)
        {
            LevelManager.Instance.hasRated = true;
            LevelManager.Instance.SaveGame();
        }
    }

    public void PlayButton()
    {
        GameEvents.ButtonClicked("Play");
        LevelManager.Instance.isFirstTime = false;
        // Turned off before the match starts, so Escape does nothing during play.
        BackButtonManager.Instance.canUseBackButton = false;
        ShowScreen(hudScreen);
        LevelManager.Instance.StartGame();
    }

    public void BuyExtraBaby()
    {
        GameEvents.ButtonClicked("BuyExtraBaby");
        // The cap is checked first, so a player at the cap is told about the cap rather than the
        // cost; a false from AddPlayerBaby is reported as a lack of coconuts.
        if (LevelManager.Instance.startingBabies >= BackendVariables.Instance.maxStartingFollowerBuyCount)
            ToastPlugin.ToastHelper.ShowToast("You have the most starting fans already", false);
        else if (!LevelManager.Instance.AddPlayerBaby())
            ToastPlugin.ToastHelper.ShowToast("Not enough coconuts", false);
    }

    /// <summary>
    /// Before the match the player starts with speed; during it the power runs at once. Nothing is
    /// spent while one is already on or none is left.
    /// </summary>
    public void UseSpeedPower()
    {
        GameEvents.ButtonClicked("UseSpeedPower");
        LevelManager levelManager = LevelManager.Instance;
        ParentController player = levelManager.parents[0];
        // The last clause blocks a second use before the match: startWithSpeed is already set, and
        // another use would only spend another charge.
        if (levelManager.speedPowerCount == 0 || player.isOnTurbo || player.curHealth == 0 || (!levelManager.gameRunning && levelManager.startWithSpeed))
            return;
        if (levelManager.gameRunning)
            player.UseSpeedPower(PowerSpawner.Instance.nitrogenPowerDuration);
        else
            levelManager.startWithSpeed = true;
        // The count goes down and is saved only after a use has actually taken effect.
        levelManager.speedPowerCount--;
        levelManager.SaveGame();
    }

    public void UseShieldPower()
    {
        GameEvents.ButtonClicked("UseShieldPower");
        LevelManager levelManager = LevelManager.Instance;
        ParentController player = levelManager.parents[0];
        // Shield has no pre-match mode: outside a running match the press does nothing and keeps
        // the charge.
        if (levelManager.shieldPowerCount == 0 || !levelManager.gameRunning || !player.canLoseChild || player.curHealth == 0)
            return;
        player.UseShieldPower(PowerSpawner.Instance.shieldPowerDuration);
        levelManager.shieldPowerCount--;
        levelManager.SaveGame();
    }

    public void ShowLeaderboards(bool show)
    {
        GameEvents.ButtonClicked(show ? "Leaderboards" : "CloseLeaderboards");
        if (!show)
        {
            // Closing goes through ShowMenuScreen, which also resets GameState to the menu and
            // clears its history.
            ShowMenuScreen();
            return;
        }
        ShowScreen(leaderboardScreen);
        FacebookManager.Instance.GetLeaderboardData();
    }

    public void FBLogIn()
    {
        GameEvents.ButtonClicked("FBLogIn");
        FacebookManager.Instance.FB_LogInBtn();
        FB_SetButtonStatus();
    }

    public void FBLogOut()
    {
        GameEvents.ButtonClicked("FBLogOut");
        FacebookManager.Instance.FB_LogOutBtn();
        FB_SetButtonStatus();
    }

    public void ShowGooglePopup(bool show)
    {
        GameEvents.ButtonClicked(show ? "GoogleLeaderboards" : "CloseGooglePopup");
        if (show)
        {
            AppAdvisory.social.LeaderboardManager.Init();
            // The flag is set as the popup opens, before sign-in has finished; GoogleLogOut sets
            // it back to 0.
            PlayerPrefs.SetInt("GoogleLeaderboardsLoggedIn", 1);
            GameState.Instance.SetState(GameStates.GOOGLE_POPUP);
        }
        else
        {
            // Pops back to the state that was current before GOOGLE_POPUP was pushed.
            GameState.Instance.SetPreviousState();
        }
        googlePopup.SetActive(show);
    }

    public void PlayTutorialButton()
    {
        GameEvents.ButtonClicked("PlayTutorial");
        PlayTutorial();
    }

    public void ContinueAfterResult()
    {
        GameEvents.ButtonClicked("Continue");
        SceneManager.LoadScene("Main");
    }

    private void PlayTutorial()
    {
        // Before the first play, playTutorial is still the template, which must survive; after
        // that, each earlier copy is destroyed, so only one copy runs.
        if (playTutorial != tutorialTemplate)
            Destroy(playTutorial);
        // The copy is placed under the template's own parent, so it sits where the original would.
        playTutorial = Instantiate(tutorialTemplate, tutorialTemplate.transform.parent);
        playTutorial.SetActive(true);
        // The main canvas is hidden while the tutorial copy plays.
        mainCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sign-in was given up while the Google popup was open.
    /// </summary>
    internal void GoogleLogOut()
    {
        PlayerPrefs.SetInt("GoogleLeaderboardsLoggedIn", 0);
        GameState.Instance.SetPreviousState();
        googlePopup.SetActive(false);
    }

    internal void FB_SetButtonStatus()
    {
        bool isLoggedIn = FacebookManager.Instance.IsLogIn();
        fbLogInButton.SetActive(!isLoggedIn);
        fbLogOutButton.SetActive(isLoggedIn);
        // The bonus marker depends only on whether the login reward has been taken, not on the
        // login state.
        fbBonus.SetActive(!LevelManager.Instance.hasTakenFBReward);
    }

    internal void PopulateGlobalUI()
    {
        PopulateLeaderboard(FacebookManager.Instance.globalLeaderboard, globalContentParent);
    }

    internal void PopulateFriendsUI()
    {
        PopulateLeaderboard(FacebookManager.Instance.friendsLeaderboards, friendsContentParent);
    }

    private void PopulateLeaderboard(List<LeaderboardDataItem> entries, Transform contentParent)
    {
        // The rank shown is the list position plus one, so the list's order is the ranking on
        // screen.
        for (int i = 0; i < entries.Count; i++)
        {
            FBLeaderboardPlayerDisplay row = Instantiate(leaderboardRowPrefab, contentParent);
            row.rankText.text = (i + 1).ToString();
            row.nameText.text = entries[i].name;
            row.ScoreText.text = entries[i].point.ToString();
        }
    }
}
