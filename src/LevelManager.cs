using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    internal int playTime = 120;
    public int playTimeAndroid;
    public int playTimeIos;

    public ParentController[] parents;

    public PoolerScript eggCollectedPsPooler;
    public PoolerScript eggGoldenCollectedPsPooler;
    public PoolerScript parentDeathPSPooler;
    public PoolerScript plusOnePooler;
    public PoolerScript plusTenPooler;

    public PlayerNameAndIcon playerNameAndIcon;

    public ParticleSystem killRewardPS;
    public int killRewardValue = 10;
    public int goldenEggRewardValue = 10;
    public int[] finalRewardsBasedOnRank = new int[8] { 30, 24, 15, 9, 6, 3, 3, 3 }; // Member rank on 0th index!

    public int[] enemyLayers;

    internal int playTimeRemaining;

    internal int coconutRefund;

    public int curShells;

    public int speedPowerCount;
    public int shieldPowerCount;

    internal bool gameRunning;
    internal bool startWithSpeed = false;

    public int startingBabies;
    public int[] extraStartingBabiesCost = new int[6] { 10, 20, 40, 80, 160, 320 };

    internal bool isFirstTime;
    internal bool hasRated;
    internal bool isLeaderBoardUpdated;
    internal bool hasSeenTutorial;
    internal bool hasTakenFBReward;
    internal bool hasSeenLevelTutorial;

    private int killCount;

    public float childCollisionDistance;
    public float parentCollisionDistance;


    public float checkDistanceDelay;
    public float checkVelocityDelay;

    [SerializeField]
    internal float difficulty;
    private float difficultyModifier = 15f;

    public Transform[] spawnArea1, spawnArea2;
    private Transform[] spawnArea;
    public Transform spawnArea1TopLeft, spawnArea1TopRight, spawnArea2TopLeft, spawnArea2TopRight;
    private Transform topLeftTransform, bottomRightTransform;

    public float timeBetweenChildLoss = 0.01f;

    public int gamesPlayed;
    public int numWins;
    public int totalScore;
    private int bestScore;
    private int topThree;
    private int enemiesKilled;
    private int totalBabiesCollected;
    private int previousBestScore;

    private WaitForSeconds babyLostStolendelay;
    private Collider[] emptySpaceResults;
    private ParentController[] rankingTempParents;

    private bool canPlayBabyStolenEffect = true;
    private bool canPlayBabyLostEffect = true;
    internal static LevelManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        playTimeIos = playTimeAndroid = BackendVariables.Instance.playTime;
        killRewardValue = BackendVariables.Instance.killReward;
        finalRewardsBasedOnRank[7] = finalRewardsBasedOnRank[6] = finalRewardsBasedOnRank[5] = BackendVariables.Instance.finalRankBaseRewards;
        finalRewardsBasedOnRank[4] = BackendVariables.Instance.finalRankBaseRewards * 2;
        finalRewardsBasedOnRank[3] = BackendVariables.Instance.finalRankBaseRewards * 3;
        finalRewardsBasedOnRank[2] = BackendVariables.Instance.finalRankBaseRewards * 5;
        finalRewardsBasedOnRank[1] = BackendVariables.Instance.finalRankBaseRewards * 7;
        finalRewardsBasedOnRank[0] = BackendVariables.Instance.finalRankBaseRewards * 10;

        for(int i = 0; i < extraStartingBabiesCost.Length; i++)
            extraStartingBabiesCost[i] = BackendVariables.Instance.extraBabyBuyBaseCost * (int)Mathf.Pow(2, i);

        playTime = playTimeAndroid;

        // Randomizes spawn area
        int spawnAreaIndex = Random.Range(0, 2);
        spawnArea = spawnAreaIndex == 0 ? spawnArea1 : spawnArea2;
        topLeftTransform = spawnAreaIndex == 0 ? spawnArea1TopLeft : spawnArea2TopLeft;
        bottomRightTransform = spawnAreaIndex == 0 ? spawnArea1TopRight : spawnArea2TopRight;

        for (int i = spawnArea.Length - 1; i > 0; i--)
        {
            int rnd = Random.Range(0, i + 1);
            Transform temp = spawnArea[i];
            spawnArea[i] = spawnArea[rnd];
            spawnArea[rnd] = temp;
        }

        parents[0].indicatorInfo = Instantiate(UiManager.Instance.playerIndicatorPrefab, UiManager.Instance.playerIndicatorParent).GetComponent<PlayerIndicatorInfo>();
        parents[0].parentIndex = 0;
        Vector3 playerSpawnPos = spawnArea[0].position;
        playerSpawnPos.y = parents[0].transform.position.y;
        parents[0].transform.position = playerSpawnPos;

        // Initializes all parents
        for (int i = 1; i < parents.Length; i++)
        {
            parents[i].indicatorInfo = Instantiate(UiManager.Instance.playerIndicatorPrefab, UiManager.Instance.playerIndicatorParent).GetComponent<PlayerIndicatorInfo>();
            parents[i].parentIndex = i;
            parents[i].name = LayerMask.LayerToName(enemyLayers[i - 1]);
            Transform[] allChildren = parents[i].transform.GetComponentsInChildren<Transform>(true);
            for (int j = 0; j < allChildren.Length; j++)
            {
                allChildren[j].gameObject.layer = enemyLayers[i - 1];
            }
            Vector3 temp = spawnArea[i].position;
            temp.y = parents[i].transform.position.y;
            parents[i].transform.position = temp;
        }

        babyLostStolendelay = new WaitForSeconds(0.01f);
        emptySpaceResults = new Collider[1];

        rankingTempParents = new ParentController[parents.Length];
    }

    private void LoadGame()
    {
        playerNameAndIcon.name = PlayerPrefs.GetString("playerName", "Player");

        hasRated = PlayerPrefs.GetInt("hasRated", 0) == 1 ? true : false;
        hasSeenTutorial = PlayerPrefs.GetInt("hasSeenTutorial", 0) == 1 ? true : false;
        hasSeenLevelTutorial = PlayerPrefs.GetInt("hasSeenLevelTutorial", 0) == 1 ? true : false;
        SetShellsValue(PlayerPrefs.GetInt("shells", 0), true);

        bestScore = PlayerPrefs.GetInt("bestScore", 0);
        totalScore = PlayerPrefs.GetInt("totalScore", 0);

        speedPowerCount = PlayerPrefs.GetInt("speedPowerCount", 0);
        shieldPowerCount = PlayerPrefs.GetInt("shieldPowerCount", 0);

        parents[0].startingNumOfChildren = startingBabies = PlayerPrefs.GetInt("startingBabies", 0);

        isFirstTime = PlayerPrefs.GetInt("isFirstTime", 1) == 1 ? true : false;
        hasTakenFBReward = PlayerPrefs.GetInt("hasTakenFBReward", 0) == 1 ? true : false;
        isLeaderBoardUpdated = PlayerPrefs.GetInt("isLeaderBoardUpdated", 1) == 1 ? true : false;
        numWins = PlayerPrefs.GetInt("numWins", 0);
        gamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
        topThree = PlayerPrefs.GetInt("topThree", 0);
        enemiesKilled = PlayerPrefs.GetInt("enemiesKilled", 0);
        totalBabiesCollected = PlayerPrefs.GetInt("totalBabiesCollected", 0);
        difficulty = numWins / (gamesPlayed + difficultyModifier);

        UiManager.Instance.SetStats(bestScore, totalScore, gamesPlayed, numWins, topThree, totalBabiesCollected, enemiesKilled);

        SkinsManager.Instance.LoadGame();
        UiManager.Instance.LoadGame();
        AdsManager.Instance.LoadGame();
        if (!isFirstTime && PlayerPrefs.GetInt("GoogleLeaderboardsLoggedIn", 0) == 1)
        {
            AppAdvisory.social.LeaderboardManager.Init();
        }
        SpinWheelManager.Instance.LoadGame();
        GiftBoxManager.Instance.LoadGame();
        ProgressManager.Instance.LoadGame();

        print("Loaded");
    }

    internal void SaveGame()
    {
        PlayerPrefs.SetString("playerName", playerNameAndIcon.name);

        PlayerPrefs.SetInt("hasRated", hasRated ? 1 : 0);
        PlayerPrefs.SetInt("hasSeenTutorial", hasSeenTutorial ? 1 : 0);
        PlayerPrefs.SetInt("hasSeenLevelTutorial", hasSeenLevelTutorial ? 1 : 0);
        PlayerPrefs.SetInt("shells", curShells);

        PlayerPrefs.SetInt("bestScore", bestScore);
        PlayerPrefs.SetInt("totalScore", totalScore);

        PlayerPrefs.SetInt("speedPowerCount", speedPowerCount);
        PlayerPrefs.SetInt("shieldPowerCount", shieldPowerCount);

        PlayerPrefs.SetInt("startingBabies", startingBabies);

        PlayerPrefs.SetInt("isFirstTime", isFirstTime ? 1 : 0);
        PlayerPrefs.SetInt("hasTakenFBReward", hasTakenFBReward ? 1 : 0);
        PlayerPrefs.SetInt("isLeaderBoardUpdated", isLeaderBoardUpdated ? 1 : 0);
        PlayerPrefs.SetInt("numWins", numWins);
        PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
        PlayerPrefs.SetInt("topThree", topThree);
        PlayerPrefs.SetInt("enemiesKilled", enemiesKilled);
        PlayerPrefs.SetInt("totalBabiesCollected", totalBabiesCollected);

        SkinsManager.Instance.SaveGame();
        UiManager.Instance.SaveGame();
        AdsManager.Instance.SaveGame();

        BackendVariables.Instance.SaveStarterPackValues();

        SpinWheelManager.Instance.SaveGame();
        GiftBoxManager.Instance.SaveGame();
        ProgressManager.Instance.SaveGame();

        PlayerPrefs.Save();

        print("Saved");
    }

    void Start()
    {
        LocalNotification.CancelNotification(1);
        LocalNotification.CancelNotification(2);
        LocalNotification.CancelNotification(3);
        LocalNotification.CancelNotification(4);

        LoadGame();

        List<PlayerNameAndIcon> randomNames = PlayerNameAndIconsList.Instance.GetRandomPlayerNameAndIcons(parents.Length - 1);
        parents[0].SetSkin(SkinsManager.Instance.skins[SkinsManager.Instance.selectedSkinIndex]);
        for (int i = 1; i < parents.Length; i++)
        {
            Skin skin = SkinsManager.Instance.GetUnusedSkin();
            parents[i].SetSkin(skin);
            parents[i].InitValues(randomNames[i - 1]);
        }
        parents[0].InitValues(playerNameAndIcon);

        UiManager.Instance.SetRankingUiReferences(parents);

        EggSpawner.Instance.SpawnInitialEggs();

        if (!hasSeenTutorial && curShells >= extraStartingBabiesCost[0])
            UiManager.Instance.ShowExtraBabyTutorialPopup(true);

        if (!hasSeenLevelTutorial && ProgressManager.Instance.curLevel > 1)
            UiManager.Instance.ShowLevelTutorialPopup(true);

        if (startingBabies > BackendVariables.Instance.maxStartingFollowerBuyCount)
        {
            coconutRefund = 0;
            while (startingBabies > BackendVariables.Instance.maxStartingFollowerBuyCount)
            {
                if (((startingBabies - 1) / 2) >= extraStartingBabiesCost.Length)
                    coconutRefund += extraStartingBabiesCost[extraStartingBabiesCost.Length - 1];
                else
                    coconutRefund += extraStartingBabiesCost[(startingBabies - 1) / 2];
                startingBabies--;
            }
            UiManager.Instance.ShowCoconutRefundPopup(true);
        }

        IAPManager.Instance.StartIAP();
    }

    /// <summary>
    /// Starts the actual level.
    /// </summary>
    internal void StartGame()
    {
        gameRunning = true;
        parents[0].skin.hasPlayedAtLeastOnce = true;
        gamesPlayed++;
        difficultyModifier++;

        playTimeRemaining = playTime;

        StartCoroutine(LevelTimeRoutine());

        foreach (ParentController pc in parents)
        {
            if (!pc.isPlayer)
            {
                pc.canMoveChildren = true;
                pc.GetComponent<EnemyMovementScript>().StartMovement();
            }
            else
                pc.GetComponent<PlayerMovement>().StartMovement();
        }

        EggSpawner.Instance.StartEggSpawner();
        PowerSpawner.Instance.StartPowerSpawner();
        if (startWithSpeed)
            parents[0].UseSpeedPower(PowerSpawner.Instance.nitrogenPowerDuration);

        SetRanking();
    }

    private IEnumerator LevelTimeRoutine()
    {
        WaitForSeconds delay = new WaitForSeconds(1);

        while (playTimeRemaining >= 0)
        {
            UiManager.Instance.SetRemainingTime(playTimeRemaining);
            yield return delay;
            playTimeRemaining--;
        }

        LevelFinished();
    }

    private void LevelFinished()
    {
        BackButtonManager.Instance.canUseBackButton = true;

        GameState.Instance.SetState(GameStates.RESULT_SCREEN);

        foreach (ParentController pc in parents)
        {
            pc.canMoveChildren = false;
            if (!pc.isPlayer)
                pc.GetComponent<EnemyMovementScript>().StopMovement();
            else
                pc.GetComponent<PlayerMovement>().StopMovement();
        }

        if (parents[0].survivalTime == -1) // Player hasn't lost while playing
        {
            if (parents[0].rank == 1)
            {
                parents[0].skin.winCount++;
            }
            UpdateStats();
            AddShells(finalRewardsBasedOnRank[parents[0].rank - 1]);
            ProgressManager.Instance.AddXp(finalRewardsBasedOnRank[parents[0].rank - 1]);
            AddToTotalScore(parents[0].curHealth);
        }

        gameRunning = false;

        if(!hasRated && (gamesPlayed % 10 == 0))
            UiManager.Instance.ShowAutoRateUsPopup();

        UiManager.Instance.ShowFinalRankings(SortParentsBasedOnRank());
        
        UiManager.Instance.playerIndicatorParent.gameObject.SetActive(false);
        EggSpawner.Instance.StopAllCoroutines();
        AudioManager.Instance.PlaySound(AudioManager.Instance.levelFinished);
        HapticFeedback.Vibrate(UIFeedbackType.ImpactHeavy);

        SaveGame();
    }

    internal void UpdateStats()
    {
        if (parents[0].rank == 1)
        {
            numWins++;
        }

        if (parents[0].rank <= 3)
        {
            topThree++;
        }

        if (parents[0].curHealth > 0)
        {
            totalBabiesCollected = totalBabiesCollected + parents[0].curHealth - 1;
        }

        if (parents[0].curHealth > bestScore)
        {
            bestScore = parents[0].curHealth;
        }

        enemiesKilled = enemiesKilled + killCount;
    }

    internal void SetLeaderboardValues()
    {
        StartCoroutine(SetLeaderboards());
    }

    private IEnumerator SetLeaderboards()
    {
        yield return new WaitForSeconds(0.2f);
        AppAdvisory.social.LeaderboardManager.ReportScore(totalScore);
    }

    internal Vector3 GetPlayerSpawnPoint(int index)
    {
        return spawnArea[index].position;
    }

    internal Vector3 GetRandomObstacleFreePoint()
    {
        Vector3 randomPoint;
        Vector3 topLeft = topLeftTransform.position;
        Vector3 bottomRight = bottomRightTransform.position;
        randomPoint = new Vector3(Random.Range(topLeft.x, bottomRight.x), 0, Random.Range(topLeft.z, bottomRight.z));

        for (int i = 0; i < 1000; i++)
        {
            if (Physics.OverlapSphereNonAlloc(randomPoint, 2, emptySpaceResults, 1 << LayerMask.NameToLayer("Obstacles")) <= 0)
                break;
            randomPoint = new Vector3(Random.Range(topLeft.x, bottomRight.x), 0, Random.Range(topLeft.z, bottomRight.z));
        }
        return randomPoint;
    }

    private ParentController[] SortParentsBasedOnRank()
    {
        parents.CopyTo(rankingTempParents, 0);

        System.Array.Sort(rankingTempParents);

        for (int i = 0; i < rankingTempParents.Length; i++)
        {
            rankingTempParents[i].rank = rankingTempParents.Length - i;
            rankingTempParents[i].conch.SetActive(rankingTempParents[i].rank == 1);
        }
        return rankingTempParents;
    }

    internal void SetRanking()
    {
        if (UiManager.Instance.canSetRanking)
            UiManager.Instance.SetRanking(SortParentsBasedOnRank());
    }

    internal void AddToTotalScore(int score)
    {
        totalScore += score;
        isLeaderBoardUpdated = false;
        FacebookManager.Instance.ReportScore(totalScore);
        SetLeaderboardValues();
    }

    internal bool AddShells(int val)
    {
        if(curShells + val < 0)
            return false;

        SetShellsValue(curShells + val);
        return true;
    }

    internal void SetShellsValue(int val, bool setInstantly = false)
    {
        float timer = setInstantly ? 0 : 1;
        LeanTween.cancel(UiManager.Instance.curShellsText.gameObject);
        if (!setInstantly)
        {
            LeanTween.cancel(UiManager.Instance.coconutIconGo);
            LeanTween.scale(UiManager.Instance.coconutIconGo, Vector3.one, 0).setOnComplete(() =>
             {
                 LeanTween.scale(UiManager.Instance.coconutIconGo, new Vector3(1.2f, 1.2f, 1.2f), timer / 4).setLoopPingPong(2);
             });
        }
        LeanTween.value(UiManager.Instance.curShellsText.gameObject, curShells, val, timer).setOnUpdate((float value) =>
        {
            UiManager.Instance.curShellsText.text = ((int)value).ToString();
        });

        curShells = val;
    }

    internal void RewardShellsOnKill(Vector3 pos)
    {
        AddShells((++killCount) * killRewardValue);
        ShowShellBurstEffect(pos);
    }

    internal void RewardShellsOnGoldenEgg(Vector3 pos)
    {
        AddShells(goldenEggRewardValue);
        ShowShellBurstEffect(pos);
    }

    internal void ShowShellBurstEffect(Vector3 pos)
    {
        killRewardPS.transform.position = pos;
        killRewardPS.Play();
        killRewardPS.Emit(30);
    }

    internal int GetExtraBabyCost()
    {
        if ((startingBabies / 2) >= extraStartingBabiesCost.Length)
            return extraStartingBabiesCost[extraStartingBabiesCost.Length - 1];

        return extraStartingBabiesCost[startingBabies / 2];
    }

    internal bool AddPlayerBaby()
    {
        if (AddShells(-GetExtraBabyCost()))
        {
            AudioManager.Instance.PlaySound(AudioManager.Instance.purchase);
            parents[0].SpawnChild();
            startingBabies++;
            SaveGame();
            return true;
        }
        return false;
    }


    internal void BabyCollectedEffect(Vector3 pos, AudioClip ac)
    {
        ShowPlusOneEffect(pos);
        if (canPlayBabyStolenEffect)
            StartCoroutine(BabyCollectedRoutine(ac));
    }

    internal void BabiesCollectedEffect(Vector3 pos, AudioClip ac)
    {
        ShowPlusTenEffect(pos);
        if (canPlayBabyStolenEffect)
            StartCoroutine(BabyCollectedRoutine(ac));
    }

    private IEnumerator BabyCollectedRoutine(AudioClip ac)
    {
        canPlayBabyStolenEffect = false;
        AudioManager.Instance.PlaySound(ac);        
        HapticFeedback.Vibrate(UIFeedbackType.ImpactLight);
        yield return babyLostStolendelay;
        canPlayBabyStolenEffect = true;
    }

    internal void BabyLostEffect()
    {
        if (canPlayBabyLostEffect)
            StartCoroutine(BabyLostRoutine());
    }

    private IEnumerator BabyLostRoutine()
    {
        canPlayBabyLostEffect = false;
        AudioManager.Instance.PlaySound(AudioManager.Instance.babyLost);        
        HapticFeedback.Vibrate(UIFeedbackType.ImpactLight);
        yield return babyLostStolendelay;
        canPlayBabyLostEffect = true;
    }

    internal void ShowPlusOneEffect(Vector3 pos)
    {
        GameObject go = plusOnePooler.GetPooledObject();
        go.transform.position = pos;
        go.SetActive(true);
    }

    internal void ShowPlusTenEffect(Vector3 pos)
    {
        GameObject go = plusTenPooler.GetPooledObject();
        go.transform.position = pos;
        go.SetActive(true);
    }
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
#if UNITY_ANDROID
            SetNotifications();
#endif
        }
        else
        {
            LocalNotification.CancelNotification(1);
            LocalNotification.CancelNotification(2);
            LocalNotification.CancelNotification(3);
            LocalNotification.CancelNotification(4);

            if(GameState.Instance.GetState() == GameStates.GOOGLE_POPUP && !GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                UiManager.Instance.GoogleLogOut();
            }
        }
    }

    private void OnApplicationQuit()
    {
        SetNotifications();
    }

    private void SetNotifications()
    {
        LocalNotification.CancelNotification(1);
        LocalNotification.CancelNotification(2);
        LocalNotification.CancelNotification(3);
        LocalNotification.CancelNotification(4);

        // send notification
        LocalNotification.SendNotification(1, 10 * 60 * 1000, "World Cup Cricket Fans", "Every fan counts. Get back now!", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", null, "default");

        // send notification
        LocalNotification.SendNotification(2, 24 * 60 * 60 * 1000, "World Cup Cricket Fans", "Your country needs you! Generate more fans. Play now!", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", null, "default");

        if (!SpinWheelManager.Instance.isSpinAvailable)
            LocalNotification.SendNotification(3, (int)SpinWheelManager.Instance.nextRewardAt.Subtract(System.DateTime.Now).TotalMilliseconds, "World Cup Cricket Fans", "Free Spin Available! Claim Your Reward.", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");

        if (!GiftBoxManager.Instance.isGiftAvailable)
            LocalNotification.SendNotification(4, (int)GiftBoxManager.Instance.nextRewardAt.Subtract(System.DateTime.Now).TotalMilliseconds, "World Cup Cricket Fans", "Free Gift! Open Gift Box Now", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");

        SaveGame();
    }

    public static Vector3 CustomNormalize(Vector3 v)
    {
        double magnitude = System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        if (magnitude > Vector3.kEpsilon)
        {
            float floatMagnitude = (float)magnitude;
            v.x /= floatMagnitude;
            v.y /= floatMagnitude;
            v.z /= floatMagnitude;
            return v;
        }
        return Vector3.zero;
    }
}
