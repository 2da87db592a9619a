/*
 * Builds both scenes by hand: Register gives Engine the two builder methods under scene names, and
 * each builder creates GameObjects, adds components, sets their public fields and binds button
 * callbacks. BuildLevel creates each group of objects first and leaves most cross-references to a
 * final wiring block, because several components point at each other and at objects made further
 * down. Pool templates and effect prefabs hang under one inactive holder. Small helpers give every
 * object its parent, position and the components its kind always needs. The level's three dialogs
 * are switched off last, after everything on them is wired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built in code with the objects, public fields and button listeners that the
/// engine would read from the scene files. Art is blank: sprites, clips and meshes are empty,
/// named objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Session.Start calls this before LoadScene(0). The builders are passed as method groups and
    /// are not called here, so registering creates no objects.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("MainMenu", BuildMainMenu);
        Engine.AddScene("Level", BuildLevel);
    }

    static void BuildMainMenu()
    {
        GameObject panel = Ui("PlayPanel", null);
        panel.AddComponent<Image>();
        LoadLevel loadLevel = new GameObject("LoadLevel").AddComponent<LoadLevel>();
        // The lambda captures loadLevel, which is assigned before the button is made, so a click
        // calls Load(1) on this same component.
        loadLevel.button = MakeButton("Play", panel.transform, () => loadLevel.Load(1)).gameObject;
        loadLevel.loadingText = MakeText("LoadingText", null, "Loading...").gameObject;
        // The loading label is created and then hidden, so Screen does not list it until something
        // reactivates it.
        loadLevel.loadingText.SetActive(false);

        GameObject whiteScreen = Ui("WhiteScreen", null);
        whiteScreen.AddComponent<Image>().color = Color.white;
        whiteScreen.AddComponent<SetResolution>();

        new GameObject("PlayGames").AddComponent<InitializePlayGames>();
    }

    /// <summary>
    /// Objects must exist before they are wired, so this runs in stages: penguin and camera, front
    /// terrain and its pools, background, yeti and sound, HUD, dialogs, then the final wiring block
    /// and the hiding of the dialogs.
    /// </summary>
    static void BuildLevel()
    {
        // Prefabs wait under an inactive holder, so that their clones come out active.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        // Penguin, rocket and camera.
        GameObject penguin = World("Penguin", new Vector3(5, 3, 0), null);
        // The two non-trigger boxes are 1.2 × 1.2 and 1 × 2. They are handed to skiManager as
        // bottomCollider and topCollider in the final wiring block.
        penguin.AddComponent<Rigidbody2D>().mass = 8;
        BoxCollider2D bottomCollider = Box(penguin, new Vector2(1.2f, 1.2f), false);
        BoxCollider2D topCollider = Box(penguin, new Vector2(1f, 2f), false);
        SkiManager skiManager = penguin.AddComponent<SkiManager>();
        ParticleSystem snowCloud = World("SnowCloud", Vector3.zero, penguin.transform).AddComponent<ParticleSystem>();
        Animation model = World("PenguinModel", Vector3.zero, penguin.transform).AddComponent<Animation>();
        // Each clip is added under its own name, so the "playing" part of Screen reports exactly
        // these names.
        foreach (string clip in new[] { "Penguin_Slide_Butt", "Penguin_Run", "Penguin_Roll", "Penguin_Jump", "Penguin_Idle1", "Penguin_Slide_Belly" })
        {
            model.AddClip(new AnimationClip { name = clip }, clip);
        }
        // Board and sleigh start hidden as children of the penguin and reach skiManager in the
        // final wiring block.
        GameObject board = Sprite("Board", Vector3.zero, penguin.transform);
        board.SetActive(false);
        GameObject sleigh = Sprite("Sleigh", Vector3.zero, penguin.transform);
        sleigh.SetActive(false);

        // Rocket starts at (5, 3.8), which is 0.8 above the penguin's start at (5, 3). It is
        // inactive until something switches it on.
        GameObject rocket = Sprite("Rocket", new Vector3(5, 3.8f, 0), null);
        Rocket rocketScript = rocket.AddComponent<Rocket>();
        rocket.SetActive(false);

        // Camera starts 8 units ahead of the penguin on x (13 against 5) and 20 units back on z.
        GameObject mainCamera = World("Main Camera", new Vector3(13, 0, -20), null);
        mainCamera.AddComponent<Camera>().fieldOfView = 60;
        CameraFollow cameraFollow = mainCamera.AddComponent<CameraFollow>();
        cameraFollow.maxZoom = 55;
        cameraFollow.minZoom = 70;
        cameraFollow.followObject = penguin;
        // Local z 20 under a camera at z -20 puts this plane at world z 0, the plane the penguin
        // starts in and that the slices' front edges use. Its box is 200 × 200 with no depth.
        World("InputPlane", new Vector3(0, 0, 20), mainCamera.transform).AddComponent<BoxCollider>().size = new Vector3(200, 200, 0);

        // The snow in front, its pools and its prefabs.
        GameObject terrain = World("SnowTerrain", Vector3.zero, null);
        GameObject terrainSide = World("TerrainSide", Vector3.zero, terrain.transform);
        terrainSide.AddComponent<MeshFilter>();
        GameObject terrainTop = World("TerrainTop", Vector3.zero, terrain.transform);
        terrainTop.AddComponent<MeshFilter>();
        // Only the top face gets a 2D edge collider. This same object becomes
        // skiManager.terrainWithCollider.
        terrainTop.AddComponent<EdgeCollider2D>();
        // One stroke particle system is shared by the front and background terrains.
        GameObject strokeParticles = World("StrokeParticles", Vector3.zero, null);
        strokeParticles.AddComponent<ParticleSystem>();
        SnowTerrain snowTerrain = terrain.AddComponent<SnowTerrain>();
        cameraFollow.snowTerrain = snowTerrain;

        GameObject poolManager = new GameObject("PoolManager");
        GameObject coin = World("Coin", Vector3.zero, prefabs);
        coin.AddComponent<PoolItem>();
        coin.AddComponent<SpriteRenderer>();
        // Coins use an 0.8 × 0.8 trigger and a kinematic rigidbody.
        Box(coin, new Vector2(0.8f, 0.8f), true);
        coin.AddComponent<Rigidbody2D>().isKinematic = true;
        CoinTrigger coinTrigger = coin.AddComponent<CoinTrigger>();
        coinTrigger.snowTerrain = snowTerrain;
        coinTrigger.particleEffect = coin.AddComponent<ParticleSystem>();
        coinTrigger.coinCollectSound = Clip("CoinCollect");
        // The twelve Pool calls use indices 0 to 11, each once. The coin pool is kept because
        // skiManager gets it later.
        ObjectPool coinPool = Pool(poolManager, ObjectType.Coin, coin, 80, 0);
        // Rock and Snowman pools share ObjectType.Obstacle and differ only in template, index and
        // the two probability values. Pool sizes are 8, 8 and 6.
        Pool(poolManager, ObjectType.Obstacle, Obstacle("Rock", prefabs, snowTerrain, skiManager, 20, 150), 8, 1);
        Pool(poolManager, ObjectType.Obstacle, Obstacle("Snowman", prefabs, snowTerrain, skiManager, 20, 800), 8, 2);
        Pool(poolManager, ObjectType.Explosive, Obstacle("Barrel", prefabs, snowTerrain, skiManager, 10, 1000), 6, 3);
        Pool(poolManager, ObjectType.Powerup_Icon_Rocket, Icon("RocketIcon", prefabs, PowerupState.Rocket, snowTerrain), 3, 4);
        Pool(poolManager, ObjectType.Powerup_Icon_Belly, Icon("BellyIcon", prefabs, PowerupState.Belly, snowTerrain), 3, 5);
        Pool(poolManager, ObjectType.Powerup_Icon_Board, Icon("BoardIcon", prefabs, PowerupState.Board, snowTerrain), 3, 6);
        Pool(poolManager, ObjectType.Powerup_Icon_Sleigh, Icon("SleighIcon", prefabs, PowerupState.Sleigh, snowTerrain), 3, 7);
        GameObject sign = Sprite("Sign", Vector3.zero, prefabs);
        sign.AddComponent<PoolItem>();
        // The sign pool sits on its own SignPool object rather than on poolManager. It reaches the
        // terrain only as distancePool.
        ObjectPool signPool = Pool(new GameObject("SignPool"), ObjectType.Gate, sign, 2, 8);

        snowTerrain.sideTerrain = terrainSide;
        snowTerrain.topTerrain = terrainTop;
        snowTerrain.bufferDistance = 25;
        snowTerrain.particles = strokeParticles;
        snowTerrain.poolManager = poolManager;
        snowTerrain.distancePool = signPool;
        // These three effect prefabs are particle objects under the inactive holder, like the pool
        // templates.
        snowTerrain.explosionPrefab = Particles("Explosion", prefabs);
        snowTerrain.hitRedPrefab = Particles("HitRed", prefabs);
        snowTerrain.hitBluePrefab = Particles("HitBlue", prefabs);
        snowTerrain.skiManager = skiManager;

        // The snow behind, with its scenery.
        GameObject background = World("BackgroundTerrain", Vector3.zero, null);
        // Both background faces sit at local z 6.
        GameObject backgroundSide = World("BackgroundSide", new Vector3(0, 0, 6), background.transform);
        backgroundSide.AddComponent<MeshFilter>();
        GameObject backgroundTop = World("BackgroundTop", new Vector3(0, 0, 6), background.transform);
        backgroundTop.AddComponent<MeshFilter>();
        GameObject backgroundPools = new GameObject("BackgroundPoolManager");
        GameObject decoration = Sprite("Pine", Vector3.zero, prefabs);
        decoration.AddComponent<PoolItem>();
        // Each pine carries three named sprites for SortTransparency.
        SortTransparency sortTransparency = decoration.AddComponent<SortTransparency>();
        sortTransparency.foreground = new Sprite { name = "PineNear" };
        sortTransparency.midground = new Sprite { name = "PineMid" };
        sortTransparency.background = new Sprite { name = "PineFar" };
        Pool(backgroundPools, ObjectType.Decoration, decoration, 80, 9);
        GameObject mountain = Sprite("Mountain", Vector3.zero, prefabs);
        mountain.AddComponent<PoolItem>();
        Pool(backgroundPools, ObjectType.Mountain, mountain, 5, 10);
        GameObject cloud = Sprite("Cloud", Vector3.zero, prefabs);
        cloud.AddComponent<PoolItem>();
        Pool(backgroundPools, ObjectType.Cloud, cloud, 6, 11);
        // The background terrain differs from the front one by isForeground false, resolution 100,
        // resolutionToUnits 0.5 and bufferDistance 30 rather than 25. It gets no skiManager,
        // score, yeti or sounds.
        SnowTerrain backgroundTerrain = background.AddComponent<SnowTerrain>();
        backgroundTerrain.isForeground = false;
        backgroundTerrain.resolution = 100;
        backgroundTerrain.resolutionToUnits = 0.5f;
        backgroundTerrain.bufferDistance = 30;
        backgroundTerrain.sideTerrain = backgroundSide;
        backgroundTerrain.topTerrain = backgroundTop;
        backgroundTerrain.particles = strokeParticles;
        backgroundTerrain.poolManager = backgroundPools;

        // The yeti, sounds and music.
        GameObject yeti = Sprite("Yeti", new Vector3(-25, 0, 0), null);
        yeti.AddComponent<Rigidbody2D>().isKinematic = true;
        // A 2.4-tall trigger raised by 1.2 spans y 0 to 2.4, so it rests on the yeti's feet.
        Box(World("YetiBody", new Vector3(0, 1.2f, 0), yeti.transform), new Vector2(1.5f, 2.4f), true);
        Yeti yetiScript = yeti.AddComponent<Yeti>();
        // Yeti.Start calls distanceInfo.ShowDistanceInfo, so distanceInfo has to be assigned
        // before anything activates the yeti. It is assigned in the final wiring block, and the
        // yeti is also listed in LevelStart's itemsToDeactivate.
        yeti.SetActive(false);

        GameObject sounds = new GameObject("SoundManager");
        SoundManager soundManager = sounds.AddComponent<SoundManager>();
        // All five sources share the SoundManager object.
        soundManager.sourceA = sounds.AddComponent<AudioSource>();
        soundManager.sourceB = sounds.AddComponent<AudioSource>();
        soundManager.sourceC = sounds.AddComponent<AudioSource>();
        soundManager.sourceD = sounds.AddComponent<AudioSource>();
        soundManager.sourceE = sounds.AddComponent<AudioSource>();

        GameObject music = new GameObject("MenuController");
        AudioSource musicSource = music.AddComponent<AudioSource>();
        // Menu music loops at volume 0.8. Screen reports it with that volume while it plays.
        musicSource.volume = 0.8f;
        musicSource.loop = true;
        MenuController menuController = music.AddComponent<MenuController>();
        menuController.mainLoop = Clip("MainLoop");
        menuController.winMusic = Clip("WinMusic");

        // HUD.
        GameObject scorePanel = Ui("ScorePanel", null);
        scorePanel.AddComponent<Image>();
        Text scoreText = MakeText("ScoreText", scorePanel.transform, "0");
        UpdateScore updateScore = scoreText.gameObject.AddComponent<UpdateScore>();
        scorePanel.AddComponent<ScaleButtonToText>();
        // The coin template was built before the HUD existed, so its scoreText is filled in only
        // here.
        coinTrigger.scoreText = scoreText.gameObject;
        Text distanceText = MakeText("DistanceText", null, "0 m");
        UpdateDistance updateDistance = distanceText.gameObject.AddComponent<UpdateDistance>();
        Image powerupFill = Ui("PowerupFill", null).AddComponent<Image>();
        // The powerup fill starts empty, which Screen shows as "fill 0.00".
        powerupFill.fillAmount = 0;
        updateDistance.skiManager = skiManager;
        updateDistance.snowTerrain = snowTerrain;
        updateDistance.powerupFill = powerupFill;
        Text distanceInfoText = MakeText("DistanceInfo", null, "");
        distanceInfoText.gameObject.AddComponent<Shadow>();
        DistanceInfo distanceInfo = distanceInfoText.gameObject.AddComponent<DistanceInfo>();
        // Jump and Pause call methods directly on the skiManager and menuController built above.
        Button jump = MakeButton("Jump", null, () => skiManager.Jump());
        Button pause = MakeButton("Pause", null, () => menuController.PauseGame());
        // hud holds six objects. Each user below gets its own copy, so one list can change without
        // touching another.
        List<GameObject> hud = new List<GameObject> { scorePanel, distanceText.gameObject, powerupFill.gameObject, distanceInfo.gameObject, jump.gameObject, pause.gameObject };

        GameObject levelStartObject = Ui("LevelStart", null);
        LevelStart levelStart = levelStartObject.AddComponent<LevelStart>();
        // LevelStart's list is a copy of hud with the yeti added as a seventh entry.
        levelStart.itemsToDeactivate = new List<GameObject>(hud) { yeti };
        levelStart.tutorialPages = new List<GameObject>
        {
            MakeText("TutorialPage1", levelStartObject.transform, "Draw through coins to collect them and through obstacles to smash them.").gameObject,
            MakeText("TutorialPage2", levelStartObject.transform, "Five smashes bring a powerup; jump to reach it.").gameObject,
            MakeText("TutorialPage3", levelStartObject.transform, "Crashes cost coins, and the yeti is right behind you!").gameObject
        };
        // Previous, Next and Go are bound to LevelStart method groups.
        MakeButton("Previous", levelStartObject.transform, levelStart.SwitchToPreviousPage);
        MakeButton("Next", levelStartObject.transform, levelStart.SwitchToNextPage);
        MakeButton("Go", levelStartObject.transform, levelStart.LaunchLevel);

        // Dialogs.
        GameObject deadDialogObject = Ui("DeadDialog", null);
        MakeText("Message", deadDialogObject.transform, "");
        // Finish and WatchVideo are grouped under a Buttons child of the dialog.
        GameObject deadButtons = Ui("Buttons", deadDialogObject.transform);
        DeadDialog deadDialog = deadDialogObject.AddComponent<DeadDialog>();
        MakeButton("Finish", deadButtons.transform, deadDialog.FinishLevel);
        MakeButton("WatchVideo", deadButtons.transform, deadDialog.WatchVideo);

        GameObject levelWinObject = Ui("LevelWin", null);
        levelWinObject.AddComponent<CanvasGroup>();
        LevelWin levelWin = levelWinObject.AddComponent<LevelWin>();
        levelWinObject.AddComponent<ShowLeaderboard>();
        levelWin.goldSprite = new Sprite { name = "Gold" };
        levelWin.silverSprite = new Sprite { name = "Silver" };
        levelWin.bronzeSprite = new Sprite { name = "Bronze" };
        GameObject trophy = Ui("Trophy", levelWinObject.transform);
        trophy.AddComponent<Image>();
        levelWin.trophyImage = (RectTransform)trophy.transform;
        GameObject ribbon = Ui("Ribbon", levelWinObject.transform);
        ribbon.AddComponent<Image>();
        levelWin.ribbon = (RectTransform)ribbon.transform;
        levelWin.ribbonText = MakeText("RibbonText", ribbon.transform, "Nice run!");
        // Six star parents are added in order 0 to 5, each with an Image child named Star.
        for (int i = 0; i < 6; i++)
        {
            GameObject starParent = Ui("StarParent" + i, levelWinObject.transform);
            Ui("Star", starParent.transform).AddComponent<Image>();
            levelWin.starParents.Add((RectTransform)starParent.transform);
        }
        levelWin.timeScore = Score("TimeScore", levelWinObject.transform);
        levelWin.toppleScore = Score("ToppleScore", levelWinObject.transform);
        levelWin.bonusPenalty = Score("BonusPenalty", levelWinObject.transform);
        levelWin.totalScore = Score("TotalScore", levelWinObject.transform);
        // Continue restarts the level through menuController. Both end buttons get a CanvasGroup.
        levelWin.buttonContinue = MakeButton("Continue", levelWinObject.transform, menuController.RestartLevel).gameObject;
        levelWin.buttonContinue.AddComponent<CanvasGroup>();
        levelWin.buttonHighscore = MakeButton("Highscore", levelWinObject.transform, levelWin.PostHighscore).gameObject;
        levelWin.buttonHighscore.AddComponent<CanvasGroup>();
        levelWin.updateScore = updateScore;
        levelWin.updateDistance = updateDistance;

        GameObject pauseDialogObject = Ui("PauseDialog", null);
        PauseDialog pauseDialog = pauseDialogObject.AddComponent<PauseDialog>();
        pauseDialog.ingameGuiElements = new List<GameObject>(hud);
        MakeButton("Resume", pauseDialogObject.transform, pauseDialog.Continue);
        MakeButton("Restart", pauseDialogObject.transform, menuController.RestartLevel);
        MakeButton("Menu", pauseDialogObject.transform, menuController.LoadMainMenu);

        // The rest of the wiring.
        skiManager.terrainWithCollider = terrainTop;
        skiManager.particlesSnowcloud = snowCloud;
        skiManager.snowTerrain = snowTerrain;
        skiManager.bottomCollider = bottomCollider;
        skiManager.topCollider = topCollider;
        skiManager.coinPool = coinPool;
        skiManager.rocket = rocket;
        skiManager.board = board;
        skiManager.sleigh = sleigh;
        rocketScript.skiManager = skiManager;
        rocketScript.snowTerrain = snowTerrain;
        snowTerrain.updateScore = updateScore;
        snowTerrain.yetiScript = yetiScript;
        snowTerrain.powerupFill = powerupFill;
        snowTerrain.soundManager = soundManager;
        yetiScript.skiManager = skiManager;
        yetiScript.snowTerrain = snowTerrain;
        yetiScript.updateScore = updateScore;
        yetiScript.distanceInfo = distanceInfo;
        menuController.pauseDialog = pauseDialogObject;
        // The score and the dead dialog point at each other. UpdateScore holds the dialog's
        // GameObject, and DeadDialog holds the UpdateScore component.
        updateScore.deadDialog = deadDialogObject;
        deadDialog.updateScore = updateScore;
        deadDialog.menuController = menuController;
        deadDialog.canvasLevelWin = levelWinObject;
        deadDialog.yeti = yetiScript;
        deadDialog.ingameGuiElements = new List<GameObject>(hud);

        // These three are hidden only after all their components are added and wired. Until they
        // are reactivated, Click reports their buttons as "not active".
        deadDialogObject.SetActive(false);
        levelWinObject.SetActive(false);
        pauseDialogObject.SetActive(false);
    }

    /// <summary>
    /// SetParent with false keeps the local values, and localPosition is set afterwards, so the
    /// given position is relative to the parent. With a null parent it is the world position.
    /// </summary>
    static GameObject World(string name, Vector3 localPosition, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Sprite(string name, Vector3 localPosition, Transform parent)
    {
        GameObject go = World(name, localPosition, parent);
        // The sprite takes the object's name.
        go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        return go;
    }

    static GameObject Ui(string name, Transform parent)
    {
        // Creating the object with a RectTransform makes the casts in LevelWin wiring valid. It
        // also lets Screen leave these objects out of its list of world objects.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, Action onClick)
    {
        GameObject go = Ui(name, parent);
        // Every button gets an Image, which is why Screen prints buttons but skips their image
        // line.
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static ScaleAndPopText Score(string name, Transform parent)
    {
        return MakeText(name, parent, "").gameObject.AddComponent<ScaleAndPopText>();
    }

    static AudioClip Clip(string name)
    {
        // A clip carries only its name.
        return new AudioClip { name = name };
    }

    static BoxCollider2D Box(GameObject go, Vector2 size, bool isTrigger)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        // Only size and trigger flag are set; the offset is left as created.
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }

    static GameObject Particles(string name, Transform parent)
    {
        GameObject go = World(name, Vector3.zero, parent);
        go.AddComponent<ParticleSystem>();
        return go;
    }

    static ObjectPool Pool(GameObject holder, ObjectType type, GameObject baseObject, int size, int index)
    {
        ObjectPool pool = holder.AddComponent<ObjectPool>();
        // The pool name is the template name plus "Pool", so Coin gives "CoinPool". One holder can
        // carry several pools.
        pool.poolName = baseObject.name + "Pool";
        pool.poolType = type;
        pool.baseObject = baseObject;
        pool.poolSize = size;
        pool.poolIndex = index;
        return pool;
    }

    /// <summary>A pooled obstacle: the breakable part, with its trigger, is a child.</summary>
    static GameObject Obstacle(string name, Transform prefabs, SnowTerrain snowTerrain, SkiManager skiManager, int typeProb, int timeProb)
    {
        GameObject root = Sprite(name, Vector3.zero, prefabs);
        PoolItem poolItem = root.AddComponent<PoolItem>();
        poolItem.typeProb = typeProb;
        poolItem.timeProb = timeProb;
        // The break clip takes the obstacle's name, so Rock gives "RockBreak".
        poolItem.destructionClip = Clip(name + "Break");
        // A 1.6-tall trigger raised by 0.8 spans y 0 to 1.6 above the obstacle's root.
        GameObject breakable = World(name + "Body", new Vector3(0, 0.8f, 0), root.transform);
        Box(breakable, new Vector2(1f, 1.6f), true);
        FractureObject fractureObject = breakable.AddComponent<FractureObject>();
        fractureObject.snowTerrain = snowTerrain;
        fractureObject.skiManager = skiManager;
        // The pieces prefab hangs under the inactive holder, not under the obstacle. Its three 3D
        // rigidbodies sit at y 0, 0.4 and 0.8.
        fractureObject.fracturedPrefab = World(name + "Pieces", Vector3.zero, prefabs);
        for (int i = 0; i < 3; i++)
        {
            World(name + "Piece" + i, new Vector3(0, 0.4f * i, 0), fractureObject.fracturedPrefab.transform).AddComponent<Rigidbody>();
        }
        return root;
    }

    static GameObject Icon(string name, Transform prefabs, PowerupState state, SnowTerrain snowTerrain)
    {
        GameObject icon = Sprite(name, Vector3.zero, prefabs);
        // PowerupTrigger calls GetComponent<PoolItem>().Reset() on pickup, so each icon needs this
        // component.
        icon.AddComponent<PoolItem>();
        Box(icon, new Vector2(1.2f, 1.2f), true);
        PowerupTrigger powerupTrigger = icon.AddComponent<PowerupTrigger>();
        powerupTrigger.powerupState = state;
        powerupTrigger.snowTerrain = snowTerrain;
        return icon;
    }
}
