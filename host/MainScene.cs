// Host (the engine's part): the "Main" scene, built in code the way the engine would load it: every
// manager with its fields set, the arena, the player and four rivals, skins, eggs, powers, the menu,
// the in-game HUD, popups, result screen, spin wheel, gift box, skin shop, leaderboards and tutorial.
using System;
using System.Linq;
using FSG.MeshAnimator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

internal static partial class Scenes
{
    /// <summary>
    /// Skin tint per slot, read in step with SkinNames by index in Skins; both arrays must keep the
    /// same length and order, because the loop there runs over SkinColors.Length and indexes
    /// SkinNames with the same i.
    /// </summary>
    private static readonly Color[] SkinColors = { Color.red, Color.blue, Color.green, Color.yellow,
        new Color(0.6f, 0.2f, 0.8f), new Color(1, 0.5f, 0), new Color(0, 1, 1), new Color(1, 0.4f, 0.7f) };

    /// <summary>
    /// Display names for the eight skins; each one also builds the object, button and sprite names,
    /// e.g. "Red" gives "SkinRedButton", "BabyPoolRed", "FlagRed" and the skin id "red".
    /// </summary>
    private static readonly string[] SkinNames = { "Red", "Blue", "Green", "Yellow", "Purple", "Orange", "Cyan", "Pink" };

    /// <summary>
    /// Number of computer-controlled leaders. It sets the Enemy1..Enemy4 layers, the five-slot
    /// parents array (player plus four) and the five HUD ranking rows, so changing it needs
    /// matching layers.
    /// </summary>
    private const int Rivals = 4;

    /// <summary>
    /// Builds the whole scene in one pass: managers first, then camera, arena, canvases and
    /// leaders, then the pools and the UI sections that wire buttons to the managers created
    /// earlier.
    /// </summary>
    private static void MainScene()
    {
        // Parent transform for template objects (skins, eggs, effects, UI rows) that pools and
        // managers copy, kept apart from the live scene objects.
        var prefabs = Prefabs();

        // The managers come first: the order they are added in stands in for the script execution order.
        var managers = Go("Managers");
        // Match length read by the rest of the game; here it is fixed at 60.
        var backend = managers.Add<BackendVariables>();
        backend.playTime = 60;
        // The game opens on the menu, which is why the menu UI is built before the HUD is shown.
        managers.Add<GameState>().startState = GameStates.MENU_SCREEN;
        // The AudioSource goes on the same object ahead of AudioManager so it already exists when
        // the manager looks for it.
        managers.Add<AudioSource>();
        var audio = managers.Add<AudioManager>();
        // Reflection fills each public AudioClip field with a clip named after the field, so a
        // newly added clip field needs no line here.
        foreach (var field in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(audio, Clip(field.Name));
        managers.Add<ProgressManager>();
        managers.Add<BackButtonManager>();
        var ads = managers.Add<AdsManager>();
        managers.Add<IAPManager>();
        // UiManager sits on its own object; most UI sections below write straight into its fields.
        var ui = Go("UiManager").Add<UiManager>();
        var names = managers.Add<PlayerNameAndIconsList>();
        // Name pools are newline-separated strings with six names each; PlayerNameAndIconsList
        // splits them itself.
        names.indianGirlsNamesString = "Asha\nDiya\nMeera\nPriya\nRiya\nTara";
        names.indianBoysNamesString = "Arjun\nDev\nKabir\nRohan\nVivaan\nZubin";
        var skinsManager = Go("SkinsManager").Add<SkinsManager>();
        var spin = Go("SpinWheelManager").Add<SpinWheelManager>();
        var gift = Go("GiftBoxManager").Add<GiftBoxManager>();
        var eggSpawner = Go("EggSpawner").Add<EggSpawner>();
        var powerSpawner = Go("PowerSpawner").Add<PowerSpawner>();
        var level = Go("LevelManager").Add<LevelManager>();

        // GAME_CHEATS holds three space-separated numbers: eggs per second, starting eggs and
        // golden egg chance. For example, "2 10 5" sets 2, 10 and 5. Fewer than three entries
        // throws when v is indexed, and a non-numeric entry throws in Parse.
        var cheats = Environment.GetEnvironmentVariable("GAME_CHEATS");
        if (!string.IsNullOrEmpty(cheats))
        {
            var v = cheats.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            ui.isCheatOn = true;
            ui.eggsPerSecond = float.Parse(v[0]);
            ui.startingEggs = int.Parse(v[1]);
            ui.goldenEggChance = int.Parse(v[2]);
        }

        // The camera starts above and behind the origin, and CameraFollow moves it after the
        // player from here on.
        var camera = Go("Main Camera", new Vector3(0, 20, -12));
        var mainCam = camera.Add<Camera>();
        var follow = camera.Add<CameraFollow>();
        // Points the camera along the reverse of CameraFollow's offset, so from that offset it
        // looks straight back at its target.
        camera.transform.rotation = Quaternion.LookRotation(-follow.offset);
        ui.mainCam = mainCam;
        // The gift-box camera starts disabled; SpinWheel and GiftBox receive both cameras to
        // switch between them.
        var giftCam = Go("GiftBoxCamera").Add<Camera>();
        giftCam.enabled = false;

        Arena(level);
        var canvas = Go("MainCanvas");
        ui.mainCanvas = canvas.Add<Canvas>();
        var overlay = Go("OverlayCanvas");
        overlay.Add<Canvas>();
        // The FPS readout lives on the overlay canvas, not the main one, so it stays separate from
        // the menu and HUD.
        var fps = Text("FPSText", overlay.transform);
        overlay.Add<FPSText>().fpsText = fps;

        // Leaders: the player first, then the rivals (LevelManager moves them to the Enemy layers).
        int playerLayer = LayerMask.NameToLayer("Player");
        // One mask covers all five leader layers. With Rivals = 4 the names are Player, Enemy1,
        // Enemy2, Enemy3 and Enemy4.
        int leaderMask = LayerMask.GetMask(new[] { "Player" }.Concat(Enumerable.Range(1, Rivals).Select(i => "Enemy" + i)).ToArray());
        // Index 0 holds the Enemy1 layer and index 3 holds Enemy4, one per rival in the order of
        // parents[1..4].
        level.enemyLayers = Enumerable.Range(1, Rivals).Select(i => LayerMask.NameToLayer("Enemy" + i)).ToArray();
        // Slot 0 is the player, and slots 1 to 4 hold the rivals in creation order; later code
        // reads parents[0] as the player.
        level.parents = new ParentController[Rivals + 1];
        for (int i = 0; i <= Rivals; i++)
        {
            // Every leader starts on the Player layer with the shared mask. For example, i = 2
            // gives the object "Rival2".
            var pc = Leader(i == 0 ? "Player" : "Rival" + i, playerLayer, leaderMask);
            level.parents[i] = pc;
            if (i == 0)
            {
                pc.isPlayer = true;
                pc.childMovementSpeed = 25;
                var movement = pc.gameObject.Add<PlayerMovement>();
                movement.movementSpeed = 1.5f;
                movement.rotationSpeed = 10;
                movement.playerModel = pc.rotationTransform;
                // The HUD screen is made inside the player branch so the joystick can hang under
                // it; Hud later reads ui.hudScreen, so it must run after this loop.
                ui.hudScreen = Go("HudScreen", canvas.transform, false);
                movement.joystick = Go("Joystick", ui.hudScreen.transform).Add<FloatingJoystick>();
                // The shield effect is a child of the player, so it moves with the player.
                powerSpawner.shieldEffect = Go("ShieldEffect", pc.transform, false, playerLayer);
            }
            else
            {
                // Rivals get a drag of 4 in place of the 10 that Leader sets, and move at speed
                // 20, checking a radius of 6 every 0.25 s.
                pc.GetComponent<Rigidbody>().drag = 4;
                var enemy = pc.gameObject.Add<EnemyMovementScript>();
                enemy.movementSpeed = 20;
                enemy.checkRadius = 6;
                enemy.checkDelay = 0.25f;
            }
        }
        // The camera follows slot 0, the player.
        follow.target = level.parents[0].transform;
        // The player's entry in the name and icon data is fixed to "Player".
        level.playerNameAndIcon.name = "Player";
        // Chained assignment sets both check delays to 4.
        level.checkDistanceDelay = level.checkVelocityDelay = 4;
        // Leader and follower collision distances share the value 0.71.
        level.childCollisionDistance = level.parentCollisionDistance = 0.71f;

        // The menu screen must exist before Skins, which hangs the skin shop under it, and before
        // Menu fills it.
        ui.menuScreen = Go("MenuScreen", canvas.transform);
        Skins(skinsManager, prefabs, ui.menuScreen.transform);
        Eggs(eggSpawner, prefabs);
        Powers(powerSpawner, prefabs);
        // Effect pools start at 5 or 2 copies; Pool sets willGrow, so these counts are starting
        // sizes rather than limits.
        level.eggCollectedPsPooler = Pool("EggCollectedEffects", Effect("EggCollectedEffect", prefabs), 5);
        level.eggGoldenCollectedPsPooler = Pool("GoldenEggCollectedEffects", Effect("GoldenEggCollectedEffect", prefabs), 2);
        level.parentDeathPSPooler = Pool("DeathEffects", Effect("DeathEffect", prefabs), 2);
        level.plusOnePooler = Pool("PlusOneEffects", Effect("PlusOneEffect", prefabs), 5);
        level.plusTenPooler = Pool("PlusTenEffects", Effect("PlusTenEffect", prefabs), 2);
        // The kill reward effect is one shared ParticleSystem, not a pool.
        level.killRewardPS = Go("KillRewardEffect").Add<ParticleSystem>();

        // Order matters: Menu needs spin and gift for its buttons, Hud needs ui.hudScreen from the
        // leader loop, and GiftBox reads ui.mainCanvas set above.
        Menu(ui, spin, gift);
        Hud(ui, canvas.transform, prefabs);
        Popups(ui, canvas.transform);
        SpinWheel(spin, ads, canvas.transform, mainCam, giftCam);
        GiftBox(gift, ads, ui, canvas.transform, overlay.transform, mainCam, giftCam);
        Tutorial(ui, overlay.transform);
    }

    /// <summary>
    /// Lays out the arena on the Obstacles layer, which eggs test against, plus the spawn points
    /// LevelManager uses.
    /// </summary>
    private static void Arena(LevelManager level)
    {
        int obstacles = LayerMask.NameToLayer("Obstacles");
        // Each box is a collider-only object placed on the Obstacles layer.
        void Box(string name, Vector3 position, Vector3 size) => Go(name, position, null, obstacles).Add<BoxCollider>().size = size;
        // Walls centred at ±23 and 5 deep leave inner faces at ±20.5. A length of 52 spans -26 to
        // 26, so the walls overlap at the corners.
        Box("WallNorth", new Vector3(0, 0, 23), new Vector3(52, 2, 5));
        Box("WallSouth", new Vector3(0, 0, -23), new Vector3(52, 2, 5));
        Box("WallEast", new Vector3(23, 0, 0), new Vector3(5, 2, 52));
        Box("WallWest", new Vector3(-23, 0, 0), new Vector3(5, 2, 52));
        // Cross-shaped rocks: a follower pulled into one of their inner corners is held there.
        var rocks = new[] { new Vector3(8, 0, 8), new Vector3(-8, 0, -6), new Vector3(8, 0, -8), new Vector3(-8, 0, 8) };
        for (int i = 0; i < rocks.Length; i++)
        {
            // Each rock is a 3×3 core crossed by a 9×1 bar and a 1×9 bar at the same centre, which
            // gives the four inner corners the comment above mentions.
            Box("Rock" + i, rocks[i], new Vector3(3, 2, 3));
            Box("Rock" + i + "BarX", rocks[i], new Vector3(9, 2, 1));
            Box("Rock" + i + "BarZ", rocks[i], new Vector3(1, 2, 9));
        }

        var areas = Go("SpawnAreas").transform;
        // Two sets of five spawn points, one set per spawn area, are made under a shared
        // SpawnAreas parent.
        level.spawnArea1 = Points("SpawnA", areas, new Vector3(0, 0, 0), new Vector3(-12, 0, -12), new Vector3(12, 0, -12), new Vector3(12, 0, 12), new Vector3(-12, 0, 12));
        level.spawnArea2 = Points("SpawnB", areas, new Vector3(0, 0, -4), new Vector3(-14, 0, 0), new Vector3(14, 0, 0), new Vector3(0, 0, 14), new Vector3(0, 0, -14));
        // Both areas share one pair of corners, (-18,-18) and (18,18), which lie inside the walls'
        // inner faces at ±20.5.
        level.spawnArea1TopLeft = level.spawnArea2TopLeft = Go("ArenaCorner0", new Vector3(-18, 0, -18), areas).transform;
        level.spawnArea1TopRight = level.spawnArea2TopRight = Go("ArenaCorner1", new Vector3(18, 0, 18), areas).transform;
    }

    /// <summary>
    /// Builds one crowd leader with physics, a rotating child for the skin and attach points, an
    /// indicator anchor and a hidden conch. The player and the rivals differ only in what MainScene
    /// adds after this.
    /// </summary>
    private static ParentController Leader(string name, int layer, int leaderMask)
    {
        // The root carries the Rigidbody and collider, so physics moves the whole crowd.
        var go = Go(name, null, true, layer);
        go.Add<Rigidbody>().drag = 10;
        go.Add<SphereCollider>().radius = 0.5f;
        // The skin, the spawn point and both follow points are children of Rotation, so they turn
        // with it while the root keeps its own rotation.
        var rotation = Go("Rotation", go.transform, true, layer).transform;
        var pc = go.Add<ParentController>();
        pc.rotationTransform = rotation;
        pc.parentSkinGo = Go("Skin", rotation, true, layer);
        pc.parentSkinGo.Add<MeshAnimator>();
        pc.spawnPoint = Go("SpawnPoint", new Vector3(0, 0, -1), rotation, layer).transform;
        // The two follow points sit 1.5 behind the leader and 0.6 to either side.
        pc.followPoints = new[] { Go("FollowPoint0", new Vector3(-0.6f, 0, -1.5f), rotation, layer).transform, Go("FollowPoint1", new Vector3(0.6f, 0, -1.5f), rotation, layer).transform };
        // The indicator anchor hangs on the root 2 units up, and NoRotation keeps it from turning.
        pc.onScreenIndicatorPos = Go("IndicatorPos", new Vector3(0, 2, 0), go.transform, layer).transform;
        pc.onScreenIndicatorPos.gameObject.Add<NoRotation>();
        pc.conch = Go("Conch", go.transform, false, layer);
        pc.layerMask = leaderMask;
        pc.childMovementSpeed = 7;
        // A squared distance of 36 equals a plain distance of 6 units.
        pc.loseChildSqrMangnitude = 36;
        return pc;
    }

    /// <summary>
    /// Wraps a template in a PoolerScript that starts with amount copies and may create more.
    /// </summary>
    private static PoolerScript Pool(string name, GameObject prefab, int amount)
    {
        var pool = Go(name).Add<PoolerScript>();
        pool.pooledObject = prefab;
        pool.pooledAmount = amount;
        pool.willGrow = true;
        return pool;
    }

    private static GameObject Effect(string name, Transform prefabs)
    {
        // Each effect template lives under the prefabs parent.
        var effect = Go(name, prefabs).Add<ParticleSystem>();
        var main = effect.main;
        main.duration = 1;
        // Disable switches the GameObject off when the one-second system stops, so a used effect
        // turns itself off without extra code.
        main.stopAction = ParticleSystemStopAction.Disable;
        return effect.gameObject;
    }

    /// <summary>
    /// For each skin, makes its shop button, leader skin, running model and follower template, then
    /// records them in one Skin entry with a pool of 20 followers.
    /// </summary>
    private static void Skins(SkinsManager skinsManager, Transform prefabs, Transform menu)
    {
        // Skin previews start at z = -30 with a spacing of 2.
        skinsManager.skinPlacementTransform = Go("SkinPlacement", new Vector3(0, 0, -30)).transform;
        skinsManager.distanceBetweenEachSkin = 2;
        var shop = Go("SkinShop", menu);
        skinsManager.winCountText = Text("WinCountText", shop.transform);
        skinsManager.skinButtons = new Button[SkinColors.Length];
        for (int i = 0; i < SkinColors.Length; i++)
        {
            skinsManager.skinButtons[i] = Button("Skin" + SkinNames[i] + "Button", shop.transform, null, SkinNames[i]);
            var leaderSkin = Go("LeaderSkin" + SkinNames[i], prefabs);
            leaderSkin.Add<MeshAnimator>();
            var runningModel = Go("RunningModel" + SkinNames[i], prefabs);
            runningModel.Add<Animation>();
            var baby = Go("Baby" + SkinNames[i], prefabs);
            // The follower template gets a drag of 39, a 0.3 radius collider and a ChildController
            // that casts rays 1 unit long.
            baby.Add<Rigidbody>().drag = 39;
            baby.Add<SphereCollider>().radius = 0.3f;
            baby.Add<ChildController>().rayLength = 1;
            Go("Model", baby.transform).Add<MeshAnimator>();
            Go("Trail", baby.transform).Add<ParticleSystem>();
            // colorId is the loop index, so skin order matches the SkinColors and SkinNames order.
            skinsManager.skins.Add(new Skin
            {
                skinId = SkinNames[i].ToLowerInvariant(), colorId = i, color = SkinColors[i], textColor = Color.white,
                parentIcon = Sprite("Flag" + SkinNames[i]), shopThumb = Sprite("Thumb" + SkinNames[i]), shareScreenSprite = Sprite("Share" + SkinNames[i]),
                parentSkin = leaderSkin, runningModel = runningModel, babyPooler = Pool("BabyPool" + SkinNames[i], baby, 20),
            });
        }
    }

    /// <summary>
    /// Builds the normal and golden egg templates and pools them for the spawner.
    /// </summary>
    private static void Eggs(EggSpawner eggSpawner, Transform prefabs)
    {
        // One template builder serves both egg kinds; the flag sets isGoldenEgg.
        GameObject MakeEgg(string name, bool golden)
        {
            var go = Go(name, prefabs, true, LayerMask.NameToLayer("Egg"));
            go.Add<Rigidbody>();
            var col = go.Add<SphereCollider>();
            col.radius = 0.3f;
            // A trigger collider lets eggs pass through leaders while still raising trigger
            // events.
            col.isTrigger = true;
            var egg = go.Add<Egg>();
            egg.isGoldenEgg = golden;
            egg.movementSpeed = 1;
            egg.rotationBody = Go("Body", go.transform).transform;
            var destroy = go.Add<DestroyOnTriggerEnter>();
            // An egg that enters an Obstacles collider, such as a wall or rock, is switched off
            // rather than destroyed, so its pooled object stays available.
            destroy.layerMask = LayerMask.GetMask("Obstacles");
            destroy.deactivateInsteadOfDestroy = true;
            return go;
        }
        // The pools start with 60 normal eggs and 5 golden ones.
        eggSpawner.eggPooler = Pool("Eggs", MakeEgg("Egg", false), 60);
        eggSpawner.eggGolderPooler = Pool("GoldenEggs", MakeEgg("GoldenEgg", true), 5);
        eggSpawner.eggMovementLerpVal = 1;
    }

    /// <summary>
    /// Builds the shield and speed pickup templates on the Power layer, two of each to start, with
    /// 6 between spawns.
    /// </summary>
    private static void Powers(PowerSpawner powerSpawner, Transform prefabs)
    {
        GameObject MakePower(string name, bool shield)
        {
            var go = Go(name, prefabs, true, LayerMask.NameToLayer("Power"));
            var col = go.Add<SphereCollider>();
            col.radius = 0.5f;
            col.isTrigger = true;
            go.Add<Power>().isShield = shield;
            return go;
        }
        powerSpawner.shieldPooler = Pool("ShieldPowers", MakePower("ShieldPickup", true), 2);
        powerSpawner.speedPooler = Pool("SpeedPowers", MakePower("SpeedPickup", false), 2);
        powerSpawner.timeBetweenSpawns = 6;
    }

    private static void Menu(UiManager ui, SpinWheelManager spin, GiftBoxManager gift)
    {
        // Every menu widget hangs under the menu screen. Buttons call UiManager methods directly,
        // or through lambdas when an argument is needed.
        var m = ui.menuScreen.transform;
        ui.curShellsText = Text("ShellsText", m, "0");
        ui.coconutIconGo = Image("CoconutIcon", m).gameObject;
        Button("PlayButton", m, ui.PlayButton, "Play");
        Button("BuyFollowerButton", m, ui.BuyExtraBaby, "Buy a starting fan");
        ui.extraBabyCostText = Text("ExtraFanCostText", m);
        Button("SpeedButton", m, ui.UseSpeedPower, "Start with speed");
        ui.speedCountText = Text("SpeedCountText", m);
        ui.shieldCountText = Text("ShieldCountText", m);
        Button("SpinButton", m, () => spin.ShowSpinWheel(true), "Spin wheel");
        spin.spinTimerMenuText = Text("SpinTimerMenuText", m);
        Button("GiftButton", m, () => gift.ShowGiftBoxScreen(true), "Gift");
        gift.giftTimerMenuText = Text("GiftTimerMenuText", m);
        Button("LeaderboardButton", m, () => ui.ShowLeaderboards(true), "Leaderboards");
        // The bonus text is a child of the login button, so it shows and hides with it.
        ui.fbLogInButton = Button("FBLogInButton", m, ui.FBLogIn, "Log in with Facebook").gameObject;
        ui.fbBonus = Text("FBBonus", ui.fbLogInButton.transform, "+50 coconuts").gameObject;
        ui.fbLogOutButton = Button("FBLogOutButton", m, ui.FBLogOut, "Log out").gameObject;
        Button("GoogleButton", m, () => ui.ShowGooglePopup(true), "Google leaderboard");
        Button("InfoButton", m, () => ui.ShowInfoPopup(true), "Info");
        Button("TutorialButton", m, ui.PlayTutorialButton, "How to play");
        // Statistics texts are grouped under one Stats parent.
        var stats = Go("Stats", m).transform;
        ui.bestScoreText = Text("BestScoreText", stats);
        ui.totalScoreText = Text("TotalScoreText", stats);
        ui.gamesPlayedText = Text("GamesPlayedText", stats);
        ui.winsText = Text("WinsText", stats);
        ui.topThreeText = Text("TopThreeText", stats);
        ui.babiesCollectedText = Text("FansCollectedText", stats);
        ui.killsText = Text("KillsText", stats);
    }

    /// <summary>
    /// Fills the in-match HUD, the player indicator template, the result screen and the leaderboard
    /// screen, all wired into UiManager.
    /// </summary>
    private static void Hud(UiManager ui, Transform canvas, Transform prefabs)
    {
        var hud = ui.hudScreen;
        var h = hud.transform;
        ui.remainingTimeText = Text("RemainingTimeText", h);
        Button("HudSpeedButton", h, ui.UseSpeedPower, "Speed");
        Button("HudShieldButton", h, ui.UseShieldPower, "Shield");
        ui.shieldPowerGo = Go("ShieldPowerUi", h, false);
        ui.shieldDurationImage = Image("ShieldDurationImage", ui.shieldPowerGo.transform);
        ui.nitrogenPowerGo = Go("SpeedPowerUi", h, false);
        ui.nitrogenDurationImage = Image("SpeedDurationImage", ui.nitrogenPowerGo.transform);
        ui.playerIndicatorParent = Go("PlayerIndicators", h).transform;
        var ranking = Go("Ranking", h).transform;
        // Makes one ranking row with its background, rank, icon, name and fan count texts.
        RankingInfo Row(string name)
        {
            var row = Go(name, ranking).Add<RankingInfo>();
            row.bg = row.gameObject.Add<Image>();
            row.rankText = Text(name + "Rank", row.transform);
            row.icon = Image(name + "Icon", row.transform);
            row.nameText = Text(name + "Name", row.transform);
            row.healthText = Text(name + "Fans", row.transform);
            return row;
        }
        // One row per leader, so 5 rows when Rivals is 4.
        ui.rankingInfos = Enumerable.Range(0, Rivals + 1).Select(i => Row("RankingRow" + i)).ToArray();
        // An extra row, kept apart from the others, for the player when outside the top three.
        ui.playerOutSideTopThreeRankingInfo = Row("PlayerRankingRow");
        // The death and kill popups hang under the HUD, not the canvas.
        ui.deathPopup = Popup("DeathPopup", h, "You were knocked out by");
        ui.killerNameText = Text("KillerNameText", ui.deathPopup.transform);
        ui.killedPopup = Popup("KilledPopup", h, "You knocked out");
        ui.killedNameText = Text("KilledNameText", ui.killedPopup.transform);

        // Indicator template with an on-screen part and an off-screen part; the off-screen part is
        // created with its flag false.
        var indicator = Go("PlayerIndicator", prefabs).Add<PlayerIndicatorInfo>();
        indicator.onScreenIndicator = Go("OnScreen", indicator.transform);
        indicator.onScreenMarker = Image("OnScreenMarker", indicator.onScreenIndicator.transform);
        indicator.onScreenHealthBG = Image("OnScreenFansBg", indicator.onScreenIndicator.transform);
        indicator.onScreenPlayerNameText = Text("IndicatorName", indicator.onScreenIndicator.transform);
        indicator.onScreenPlayerHealthText = Text("IndicatorFans", indicator.onScreenIndicator.transform);
        indicator.offScreenIndicator = Go("OffScreen", indicator.transform, false);
        indicator.offScreenMarker = Image("OffScreenMarker", indicator.offScreenIndicator.transform);
        indicator.offScreenHealthBG = Image("OffScreenFansBg", indicator.offScreenIndicator.transform);
        indicator.offScreenPlayerHealthText = Text("OffScreenFans", indicator.offScreenIndicator.transform);
        ui.playerIndicatorPrefab = indicator.gameObject;

        // The result screen and the leaderboard screen sit on the main canvas, created with their
        // flag false.
        var result = ui.resultScreen = Go("ResultScreen", canvas, false);
        Text("ResultTitle", result.transform, "Final ranking");
        ui.finalRankingParent = Go("FinalRankings", result.transform).transform;
        Button("ContinueButton", result.transform, ui.ContinueAfterResult, "Continue");
        var final = Go("FinalRankingRow", prefabs).Add<FinalRankingInfo>();
        var f = final.transform;
        final.bg = final.gameObject.Add<Image>();
        final.rankIcon = Image("FinalRankIcon", f);
        final.curRankText = Text("FinalRank", f);
        final.flagIcon = Image("FinalFlag", f);
        final.nameText = Text("FinalName", f);
        final.eggIcon = Image("FinalEggIcon", f);
        final.xText = Text("FinalX", f, "x");
        final.curHealthText = Text("FinalFans", f);
        final.shellRewardText = Text("FinalCoconuts", f);
        ui.finalRankingInfoPrefab = final;
        ui.playerFinalRankingBg = Sprite("PlayerRowBg");
        ui.finalRankingBg = Sprite("RowBg");
        // Three rank icons, for places one to three.
        ui.rankIcons = new[] { Sprite("Rank1"), Sprite("Rank2"), Sprite("Rank3") };

        var board = ui.leaderboardScreen = Go("LeaderboardScreen", canvas, false);
        Text("GlobalTitle", board.transform, "Global");
        ui.globalContentParent = Go("GlobalContent", board.transform).transform;
        Text("FriendsTitle", board.transform, "Friends");
        ui.friendsContentParent = Go("FriendsContent", board.transform).transform;
        Button("LeaderboardCloseButton", board.transform, () => ui.ShowLeaderboards(false), "Close");
        var row = Go("LeaderboardRow", prefabs).Add<FBLeaderboardPlayerDisplay>();
        row.bg = row.gameObject.Add<Image>();
        row.rankText = Text("LeaderboardRank", row.transform);
        row.icon = Image("LeaderboardIcon", row.transform);
        row.iconBg = Image("LeaderboardIconBg", row.transform);
        row.nameText = Text("LeaderboardName", row.transform);
        row.ScoreText = Text("LeaderboardScore", row.transform);
        ui.leaderboardRowPrefab = row;
    }

    /// <summary>
    /// Adds the info, about-us and one-off popups. InfoButtonsScript sits on the canvas and handles
    /// the info pair.
    /// </summary>
    private static void Popups(UiManager ui, Transform canvas)
    {
        var info = canvas.gameObject.Add<InfoButtonsScript>();
        ui.infoPopup = Popup("InfoPopup", canvas, "Info");
        Button("InfoCloseButton", ui.infoPopup.transform, info.CloseInfoPopup, "Close");
        Button("AboutUsButton", ui.infoPopup.transform, () => info.ShowAboutUsPopup(true), "About us");
        // The about-us popup is parented to the canvas, not to the info popup.
        info.aboutUsPopup = Popup("AboutUsPopup", canvas, "About us");
        Button("AboutUsCloseButton", info.aboutUsPopup.transform, () => info.ShowAboutUsPopup(false), "Close");
        InfoPopups(info, ui.infoPopup.transform, canvas);

        ui.extraBabyTutorialPopup = Popup("ExtraFanTutorialPopup", canvas, "Buy fans before the match to start bigger");
        Button("ExtraFanTutorialCloseButton", ui.extraBabyTutorialPopup.transform, () => ui.ShowExtraBabyTutorialPopup(false), "OK");
        ui.levelTutorialPopup = Popup("LevelTutorialPopup", canvas, "Level up: earn XP by finishing high");
        Button("LevelTutorialCloseButton", ui.levelTutorialPopup.transform, () => ui.ShowLevelTutorialPopup(false), "OK");
        ui.coconutRefundPopup = Popup("CoconutRefundPopup", canvas, "Coconuts refunded for fans above the maximum");
        ui.coconutRefundText = Text("CoconutRefundText", ui.coconutRefundPopup.transform);
        Button("CoconutRefundCloseButton", ui.coconutRefundPopup.transform, () => ui.ShowCoconutRefundPopup(false), "OK");
        ui.rateUsPopup = Popup("RateUsPopup", canvas, "Enjoying the game? Rate us!");
        Button("RateButton", ui.rateUsPopup.transform, () => ui.RateUs(true), "Rate");
        Button("RateLaterButton", ui.rateUsPopup.transform, () => ui.RateUs(false), "Later");
        ui.googlePopup = Popup("GooglePopup", canvas, "Google leaderboard");
        Button("GoogleCloseButton", ui.googlePopup.transform, () => ui.ShowGooglePopup(false), "Close");
    }

    /// <summary>
    /// Builds the spin wheel popup, its eight sectors and the reward popup, sharing both cameras
    /// with the gift box.
    /// </summary>
    private static void SpinWheel(SpinWheelManager spin, AdsManager ads, Transform canvas, Camera mainCam, Camera giftCam)
    {
        spin.mainCam = mainCam;
        spin.giftBoxCam = giftCam;
        var popup = spin.spinWheelPopup = Go("SpinWheelPopup", canvas, false);
        var p = popup.transform;
        spin.Circle = Go("Wheel", p);
        spin.TurnButton = Button("TurnButton", p, spin.TurnWheel);
        spin.buttonTextImage = Image("TurnButtonImage", spin.TurnButton.transform);
        spin.spinNowSprite = Sprite("SpinNow");
        spin.watchAdSprite = Sprite("WatchAd");
        spin.backButton = Button("SpinBackButton", p, () => spin.ShowSpinWheel(false), "Back");
        spin.nextSpinTimerGo = Go("NextSpinTimer", p);
        spin.nextSpinAvailableAfterText = Text("NextSpinAvailableAfterText", spin.nextSpinTimerGo.transform);
        spin.spinAvailableGo = Go("SpinAvailable", p);
        Text("SpinAvailableText", spin.spinAvailableGo.transform, "Free spin available");
        spin.pleaseWaitGo = Go("PleaseWait", p);
        Text("PleaseWaitText", spin.pleaseWaitGo.transform, "Please wait");
        spin.glowGo = Go("Glow", p);
        // Eight rewards in sector order; sector i gets reward i.
        var rewards = new (RewardType type, int amount, string text)[] { (RewardType.COCONUTS, 10, "Coconuts"), (RewardType.SPEED, 1, "Speed"),
            (RewardType.SHIELD, 1, "Shield"), (RewardType.XP, 50, "XP"), (RewardType.COCONUTS, 25, "Coconuts"), (RewardType.SPEED, 2, "Speed"),
            (RewardType.SHIELD, 2, "Shield"), (RewardType.COCONUTS, 50, "Coconuts") };
        // Each reward gets the sprite text + "Icon" and, apart from XP, a description built from
        // its text. For example, (COCONUTS, 10) gives "CoconutsIcon" and "Coconuts for your next
        // matches".
        spin.rewardItems = rewards.Select((r, i) => new RewardItem
        {
            type = r.type, amount = r.amount, text = r.text, icon = Sprite(r.text + "Icon"),
            description = r.type == RewardType.XP ? "Experience towards the next level" : r.text + " for your next matches",
            image = Image("Sector" + i, spin.Circle.transform), amountText = Text("Sector" + i + "Amount", spin.Circle.transform),
        }).ToArray();

        var reward = spin.rewardPopup = Popup("SpinRewardPopup", canvas, "You won");
        spin.rewardImageWrapper = Image("SpinRewardImageWrapper", reward.transform);
        spin.rewardImage = Image("SpinRewardImage", spin.rewardImageWrapper.transform);
        spin.rewardText = Text("SpinRewardText", reward.transform);
        spin.rewardDesciptionText = Text("SpinRewardDescriptionText", reward.transform);
        // Doubling a spin reward goes through AdsManager, not SpinWheelManager.
        spin.doubleRewardButton = Button("SpinDoubleRewardButton", reward.transform, ads.DoubleSpinReward, "Double it (watch an ad)");
        Button("SpinRewardCloseButton", reward.transform, () => spin.ShowRewardScreen(false), "Close");
    }

    /// <summary>
    /// Builds the gift reward screen on the overlay canvas and the gift timer popup on the main
    /// canvas, sharing cameras with the spin wheel.
    /// </summary>
    private static void GiftBox(GiftBoxManager gift, AdsManager ads, UiManager ui, Transform canvas, Transform overlay, Camera mainCam, Camera giftCam)
    {
        gift.mainCanvas = ui.mainCanvas;
        gift.mainCam = mainCam;
        gift.giftBoxCam = giftCam;
        var screen = gift.giftRewardScreen = Go("GiftRewardScreen", overlay, false);
        var s = screen.transform;
        gift.ballotBox = Go("GiftChest", s);
        gift.rewardImage = Image("GiftRewardImage", s);
        gift.rewardImage.gameObject.Add<Animator>();
        gift.rewardText = Text("GiftRewardText", s);
        gift.rewardDesciptionText = Text("GiftRewardDescriptionText", s);
        gift.doubleRewardButton = Button("GiftDoubleRewardButton", s, ads.DoubleGiftReward, "Double it (watch an ad)");
        // The close control is a full button, and only its GameObject is kept.
        gift.tapAnywhereToCloseGo = Button("TapAnywhereToClose", s, () => gift.ShowGiftBoxScreen(false), "Tap anywhere to close").gameObject;
        gift.giftPsGo = Go("GiftParticles", s);
        gift.giftPsGo.Add<ParticleSystem>();

        var timer = gift.giftRewardTimerPopup = Popup("GiftTimerPopup", canvas, "Next free gift in");
        gift.giftTimerPopupText = Text("GiftTimerPopupText", timer.transform);
        Button("ReduceTimerButton", timer.transform, ads.ReduceGiftTimer, "1 hour less (watch an ad)");
        Button("GiftTimerCloseButton", timer.transform, () => gift.ShowGiftRewardTimerPopup(false), "Close");
    }

    /// <summary>
    /// Builds the scripted tutorial under the overlay: camera marks, messages, three staged leaders
    /// with followers, two eggs, stops and timings.
    /// </summary>
    private static void Tutorial(UiManager ui, Transform overlay)
    {
        var root = ui.playTutorial = Go("Tutorial", overlay, false);
        var r = root.transform;
        var tutorial = root.Add<TutorialManager>();
        tutorial.cameraTrans = Go("TutorialCamera", new Vector3(0, 15, -10), r).transform;
        tutorial.chanseCamPos = Go("ChaseCameraPos", new Vector3(10, 15, -5), r).transform;
        tutorial.tutorialText = Text("TutorialText", r);
        // Ten messages, in the order the tutorial shows them.
        tutorial.tutorialMsgs = new[] { "Move with the joystick", "You picked up a fan!", "Golden eggs give ten fans", "Ten more fans!",
            "Bigger crowds take fans from smaller ones", "You took their fans!", "Watch out for bigger crowds", "Run from them!",
            "Knock out the others to win coconuts", "Have fun!" };
        // Builds one staged leader and writes its model, fan text, background and marker straight
        // into the caller's out fields.
        Transform TutorialLeader(string name, Vector3 position, out Transform model, out TextMeshPro health, out SpriteRenderer bg, out SpriteRenderer marker)
        {
            var leader = Go(name, position, r).transform;
            model = Go(name + "Model", leader).transform;
            health = Go(name + "Fans", leader).Add<TextMeshPro>();
            bg = Go(name + "FansBg", leader).Add<SpriteRenderer>();
            marker = Go(name + "Marker", leader).Add<SpriteRenderer>();
            return leader;
        }
        // Makes count follower slots under a leader, named name0, name1 and so on.
        Transform[] Followers(string name, Transform leader, int count, bool active) =>
            Enumerable.Range(0, count).Select(i => Go(name + i, leader, active).transform).ToArray();
        tutorial.playerTrans = TutorialLeader("TutorialPlayer", Vector3.zero, out tutorial.playerModel, out tutorial.playerHealthText, out tutorial.playerHealthBg, out tutorial.playerIndicator);
        // The player gets 23 follower slots created with active false, while the rivals' 2 and 25
        // are created active.
        tutorial.childPositions = Followers("TutorialPlayerFan", tutorial.playerTrans, 23, false);
        tutorial.enemySmall = TutorialLeader("TutorialSmallRival", new Vector3(10, 0, 0), out tutorial.enemySmallModel, out tutorial.enemySmallHealthText, out tutorial.enemySmallHealthBg, out tutorial.enemySmallIndicator);
        tutorial.enemySmallChildPositions = Followers("TutorialSmallRivalFan", tutorial.enemySmall, 2, true);
        tutorial.enemyBig = TutorialLeader("TutorialBigRival", new Vector3(15, 0, 8), out tutorial.enemyBigModel, out tutorial.enemyBigHealthText, out tutorial.enemyBigHealthBg, out tutorial.enemyBigIndicator);
        tutorial.enemyBigChildPositions = Followers("TutorialBigRivalFan", tutorial.enemyBig, 25, true);
        tutorial.commonMan1 = Go("TutorialEgg", new Vector3(3, 0, 0), r);
        tutorial.commonManGolden = Go("TutorialGoldenEgg", new Vector3(6, 0, 0), r);
        // The first two stops match the egg positions (3,0,0) and (6,0,0), and the third matches
        // the small rival at (10,0,0).
        tutorial.destinations = Points("TutorialStop", r, new Vector3(3, 0, 0), new Vector3(6, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 0, -5));
        // Chained assignment sets every idle and movement time to 1 second.
        tutorial.initialIdleTime = tutorial.secondIdleTime = tutorial.thirdIdleTime = tutorial.fourthIdleTime = 1;
        tutorial.tutorial1MovementTime = tutorial.tutorial2MovementTime = tutorial.tutorial3MovementTime = tutorial.tutorial4MovementTime = 1;
        tutorial.cameraMovementTime = tutorial.cameraMovementTime2 = 1;
        tutorial.finalDelay = 1.5f;
    }
}
