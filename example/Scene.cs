// The game's scene, built in code as the engine would load it: every object that the scripts
// reference, wired as the inspector would. Art is a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using ParticlePlayground;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// One 1x1 texture made into a sprite and shared by the pictures, sprite renderers, prefabs and
    /// the default profile image built below, so all of the art is this one blank sprite.
    /// </summary>
    static readonly Sprite blank = Sprite.Create(new Texture2D(1, 1) { name = "blank" }, new Rect(0, 0, 1, 1), new Vector2());

    /// <summary>The component T of the object with this name.</summary>
    public static T Get<T>(string objectName)
    {
        // Takes the first object with the name from Host.Objects, so when names repeat the earlier
        // object wins. With no such object it returns default(T), which is null for a component
        // type, instead of throwing.
        GameObject go = Host.Objects.FirstOrDefault(o => o.name == objectName);
        return go == null ? default(T) : go.GetComponent<T>();
    }

    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Because worldPositionStays is false, the object keeps its local transform under the new
        // parent. A null parent leaves it a root object, and roots are where the screen command
        // starts printing.
        go.transform.SetParent(parent, false);
        // An object made inactive here stays hidden until something calls SetActive(true), and the
        // screen command skips it and its children.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Makes the object and adds T in one step. The new() constraint limits T to component types
    /// that have a public parameterless constructor.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    static Image Picture(string name, Transform parent)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = blank;
        return image;
    }

    public static void Build()
    {
        // Services first: LevelManager's Awake uses them.
        Add<ConnectionAvailabillity>("ConnectionAvailabillity");
        AudioManager audio = Add<AudioManager>("AudioManager");
        audio.source = audio.gameObject.AddComponent<AudioSource>();
        audio.menuClick = new AudioClip { name = "MenuClick" };
        audio.sonar = new AudioClip { name = "Sonar" };

        // Canvas, LevelGenerator and Submarine are the only root names the screen command prints
        // from, so renaming any of them hides its tree from that command.
        Transform canvas = Make("Canvas").transform;
        Transform menu = Make("Menu", canvas).transform;
        GameObject touchToPlay = Make("TouchToPlay", menu);

        GUIManager gui = Add<GUIManager>("GUIManager");
        gui.loaderPanel = Make("LoaderPanel", canvas);
        Add<LoaderIconScript>("LoaderIcon", gui.loaderPanel.transform);
        gui.loaderText = Text("LoaderText", gui.loaderPanel.transform, "Loading...");
        gui.mainUI = Make("MainUI", canvas, false);
        gui.runCoinsText = Text("RunCoins", gui.mainUI.transform);
        gui.crashScreen = Make("CrashScreen", canvas, false);
        gui.powerupPanel = Make("PowerupPanel", canvas, false);
        gui.powerupText = Text("PowerupText", gui.powerupPanel.transform);
        gui.coinText = Text("Coins", menu);

        // Each stat's index becomes its PlayerStatType.type, which GUIManager.StatValue switches
        // on, so this order must match that switch. For example, index 7, Crashes, reads
        // SaveManager.crashes, and index 11, RevivesUsed, falls to the default case.
        string[] stats = { "BestDistance", "TotalDistance", "GameTime", "CoinsLifetime", "CoinsWithMagnet", "PowerupsUsed", "ScreenTaps", "Crashes", "DeathsByTurtle", "DeathsByMine", "DeathsByLaser", "RevivesUsed" };
        Transform statsPanel = Make("Stats", menu).transform;
        gui.playerStats = stats.Select((s, i) =>
        {
            PlayerStatType stat = Text(s, statsPanel).gameObject.AddComponent<PlayerStatType>();
            stat.type = i;
            return stat;
        }).ToArray();
        Transform shop = Make("Shop", menu).transform;
        // These texts follow the order in which GUIManager.UpdateShopDisplay fills its counts:
        // speed, shield, sonic wave, magnet, revive. Reordering them would show one count under
        // another's name.
        gui.shopCountTexts = new[] { "Speed", "Shield", "SonicWave", "Magnet", "Revive" }.Select(s => Text(s + "Count", shop)).ToArray();

        // Makes one entry per mission slot, all under the crash screen. UpdateDisplay fills only
        // as many entries as both this array and SaveManager.missionID have.
        gui.missionEntries = new MissionIdScript[SaveManager.MISSION_SLOTS];
        for (int i = 0; i < gui.missionEntries.Length; i++)
        {
            MissionIdScript entry = Add<MissionIdScript>("Mission" + i, gui.crashScreen.transform);
            entry.MissionText = Text("Mission" + i + "Title", entry.transform);
            entry.ItemDescriptionText = Text("Mission" + i + "Description", entry.transform);
            entry.StatusText = Text("Mission" + i + "Status", entry.transform);
            entry.IconImage = Picture("Mission" + i + "Icon", entry.transform);
            entry.QuestionMarkImage = Picture("Mission" + i + "QuestionMark", entry.transform);
            // The share button starts inactive, and UpdateDisplay turns it on only for a completed
            // mission that has not been shared yet.
            entry.FBShareButton = Add<Button>("Mission" + i + "ShareButton", entry.transform, false).gameObject;
            gui.missionEntries[i] = entry;
        }

        PowerUpButton.Type[] buttonTypes = { PowerUpButton.Type.Speed, PowerUpButton.Type.Shield, PowerUpButton.Type.SonicWave, PowerUpButton.Type.Magnet };
        foreach (PowerUpButton.Type type in buttonTypes)
        {
            // Names come from the enum value, so the Speed type gives SpeedButton, SpeedCooldown,
            // SpeedAmmount and SpeedGlow, the names commands use to reach them. Revive gets no
            // button here.
            PowerUpButton button = Add<PowerUpButton>(type + "Button", gui.mainUI.transform);
            button.gameObject.AddComponent<Button>();
            button.gameObject.AddComponent<Animator>();
            button.powerUpType = type;
            button.CdTimerImage = Picture(type + "Cooldown", button.transform);
            button.AmmountText = Text(type + "Ammount", button.transform);
            button.glow = Picture(type + "Glow", button.transform);
        }

        TutorialManager tutorials = Add<TutorialManager>("TutorialManager");
        tutorials.controlsTutorial = Make("ControlsTutorial", canvas, false);
        tutorials.speedTutorial = Make("SpeedTutorial", canvas, false);
        tutorials.shieldTutorial = Make("ShieldTutorial", canvas, false);
        tutorials.sonicWaveTutorial = Make("SonicWaveTutorial", canvas, false);
        tutorials.magnetTutorial = Make("MagnetTutorial", canvas, false);

        GoogleManager google = Add<GoogleManager>("GoogleManager");
        google.ProfileNameText = Text("PlayerName", menu);
        google.Button_AchievementsUI = Add<Button>("AchievementsButton", menu);

        MissionManager missions = Add<MissionManager>("MissionManager");
        missions.missions = Missions(missions.transform);

        FacebookManager facebook = Add<FacebookManager>("FacebookManager");
        facebook.LoginButton = Add<Button>("FacebookLoginButton", menu);
        facebook.LogoutButton = Add<Button>("FacebookLogoutButton", menu);
        facebook.InviteButton = Add<Button>("FacebookInviteButton", menu);
        facebook.ProfilePicImage = Picture("ProfilePicture", menu);
        facebook.DefaultProfileImage = blank;
        facebook.ProfileNameText = Text("ProfileName", menu);
        facebook.missionManager = missions;
        facebook.guiManager = gui;
        gui.missionManager = missions;

        PlayerManager player = Add<PlayerManager>("PlayerManager");
        // The submarine is a separate, inactive root object, not a child of PlayerManager. The
        // screen command therefore lists it, with its position, only once something activates it.
        player.submarine = Make("Submarine", null, false).transform;
        player.submarine.gameObject.AddComponent<SpriteRenderer>().sprite = blank;

        LevelGenerator level = Add<LevelGenerator>("LevelGenerator");
        JellyFishLayer jellyFishes = Add<JellyFishLayer>("JellyFishLayer", level.transform);
        jellyFishes.container = Make("JellyFishes", jellyFishes.transform).transform;
        jellyFishes.minPosY = -3f;
        jellyFishes.maxPosY = 3f;
        jellyFishes.generateInMiddle = true;
        jellyFishes.speed = 4f;
        for (int i = 0; i < 4; i++)
        {
            JellyFishAnimationScript jellyFish = Add<JellyFishAnimationScript>("JellyFish" + i, jellyFishes.container);
            jellyFish.Target = Make("JellyFish" + i + "Body", jellyFish.transform).transform;
            jellyFish.Target.gameObject.AddComponent<Animator>();
        }
        // The layer is named Obstacles because the screen command prints positions for children of
        // an object with that name. The same layer is the generator's obstacleLayer, the last of
        // its layers, and the factory's moneyMaker below.
        MovingObstacleLayerTEST obstacles = Add<MovingObstacleLayerTEST>("Obstacles", level.transform);
        obstacles.spawnDistance = 20f;
        level.obstacleLayer = obstacles;
        level.layers = new MovingLayer[] { jellyFishes, obstacles };
        level.coinParticlePrefab = Particle("CoinParticle");
        level.explosionParticlePrefab = Particle("ExplosionParticle");
        missions.levelGenerator = level;
        missions.playerManager = player;

        LevelFactory factory = Add<LevelFactory>("LevelFactory");
        factory.moneyMaker = obstacles;
        // Prefabs are made in this order and indexed by it. Index 8, HindgeMine, gets
        // HingeMineReset two lines down, so inserting or reordering names moves that component
        // onto another prefab.
        string[] obstacleNames = { "Mine", "Coin", "Rock", "Iceberg", "Engine", "RibCage", "MineChain", "Laser", "HindgeMine", "LaserBeamSmall", "LaserBeamMedium", "LaserBeamBig", "SubmarineWreck", "AnglerHitZone" };
        factory.prefabs = obstacleNames.Select(n => Prefab(n)).ToArray();
        factory.prefabs[8].gameObject.AddComponent<HingeMineReset>();
        factory.obsContainerPrefab = Prefab("ObstacleContainer");
        // The container prefab starts with an empty, non-null Prefabs list.
        factory.obsContainerPrefab.gameObject.AddComponent<ObstacleContainer>().Prefabs = new List<Transform>();

        LevelManager levelManager = Add<LevelManager>("LevelManager");
        levelManager.isDebug = true;
        levelManager.playerManager = player;
        levelManager.guiManager = gui;
        levelManager.levelGenerator = level;
        levelManager.missionManager = missions;
        levelManager.powerupManager = Add<PowerupManager>("PowerupManager");
        levelManager.FBManager = facebook;
        levelManager.GManager = google;
        levelManager.IOSManager = Add<LocalGameCenterManager>("LocalGameCenterManager");
        levelManager.playerStats = Add<PlayerStatsCounter>("PlayerStatsCounter");
        levelManager.touchToPlay = touchToPlay;
        levelManager.tutorialManager = tutorials;

        SpriteRenderer shareImage = Add<SpriteRenderer>("ShareImage");
        shareImage.sprite = blank;
        Add<FacebookShareScript>("FacebookShare").image = shareImage.gameObject;

        TorpedoIndicatorParticleScript torpedo = Add<TorpedoIndicatorParticleScript>("TorpedoIndicator");
        torpedo.thisParticle = torpedo.gameObject.AddComponent<PlaygroundParticlesC>();
        torpedo.childParticle = Add<PlaygroundParticlesC>("TorpedoIndicatorChild", torpedo.transform);

        RenderOrder background = Add<RenderOrder>("Background");
        background.gameObject.AddComponent<SpriteRenderer>().sprite = blank;
        background.renderOrder = -10;
        ParticleRenderOrder bubbles = Add<ParticleRenderOrder>("Bubbles");
        bubbles.gameObject.AddComponent<ParticleSystem>();
        bubbles.gameObject.AddComponent<Renderer>();
        bubbles.renderOrder = 5;

        LevelCreator();
    }

    /// <summary>
    /// Makes six mission templates under the MissionManager's object and returns them in the order
    /// listed at the end.
    /// </summary>
    static MissionTemplate[] Missions(Transform parent)
    {
        ObstacleMission mines = Add<ObstacleMission>("MineMission", parent);
        mines.Title = "Mine sweeper";
        mines.description = "Hit 3 mines";
        mines.missionType = ObstacleMission.MissionType.InMultipleRun;
        // crashedBy holds the same string as the Mine prefab's name and tag.
        mines.crashedBy = "Mine";
        mines.requiredCrashes = 3;

        PowerUpMission speed = Add<PowerUpMission>("SpeedMission", parent);
        speed.Title = "Speedster";
        speed.description = "Pick up 2 extra speeds in one run";
        speed.missionType = PowerUpMission.MissionType.InOneRun;
        speed.powerUpType = "ExtraSpeed";
        speed.requiredUse = 2;

        SocialMission invites = Add<SocialMission>("InviteMission", parent);
        invites.Title = "Crew";
        invites.description = "Invite 3 friends";
        // The three SocialMission objects differ only by this missionType string: invite, share
        // and bundle.
        invites.missionType = "invite";
        invites.requiredShares = 3;

        TapMission coins = Add<TapMission>("CoinMission", parent);
        coins.Title = "Treasure";
        coins.description = "Collect 10 coins in one run";
        coins.requiredTaps = 10;
        coins.inOneRune = true;

        SocialMission shares = Add<SocialMission>("ShareMission", parent);
        shares.Title = "Herald";
        shares.description = "Share a mission";
        shares.missionType = "share";
        shares.requiredShares = 1;

        SocialMission bundles = Add<SocialMission>("BundleMission", parent);
        bundles.Title = "Shopper";
        bundles.description = "Buy a coin bundle";
        bundles.missionType = "bundle";
        bundles.requiredShares = 1;

        return new MissionTemplate[] { mines, speed, invites, coins, shares, bundles };
    }

    /// <summary>
    /// Each prefab's tag equals its name. The transform returned belongs to the object that
    /// Host.Prefab gives back.
    /// </summary>
    static Transform Prefab(string name)
    {
        var go = new GameObject(name) { tag = name };
        go.AddComponent<SpriteRenderer>().sprite = blank;
        return Host.Prefab(go).transform;
    }

    /// <summary>
    /// A prefab that also carries a ParticleSystem and a Renderer; it is used for the coin and
    /// explosion effects.
    /// </summary>
    static Transform Particle(string name)
    {
        Transform particle = Prefab(name);
        particle.gameObject.AddComponent<ParticleSystem>();
        particle.gameObject.AddComponent<Renderer>();
        return particle;
    }

    /// <summary>The level exporter, with two benchmarks of one group each under its Container.</summary>
    static void LevelCreator()
    {
        JSONLevelCreator creator = Add<JSONLevelCreator>("JSONLevelCreator");
        creator.Container = Make("Container", creator.transform).transform;
        // Keys are benchmark names, which become children of Container. Each tuple is a node's
        // tag, local x and y, and z rotation in degrees. So benchmark 300 holds a Laser at the
        // group's origin, turned 90 degrees, and a MineChain at (4, -2).
        var layout = new Dictionary<string, (string tag, float x, float y, float rotZ)[]>
        {
            { "0", new[] { ("Mine", 0f, 2f, 0f), ("Coin", 2f, 0f, 0f), ("Coin", 3f, 0f, 0f) } },
            { "300", new[] { ("Laser", 0f, 0f, 90f), ("MineChain", 4f, -2f, 0f) } }
        };
        foreach (var bench in layout)
        {
            // Builds a chain of Container, then the benchmark object, then a single Group, with
            // every node placed under that group.
            Transform group = Make("Group", Make(bench.Key, creator.Container).transform).transform;
            foreach (var node in bench.Value)
            {
                Transform t = Make(node.tag, group).transform;
                // The node's tag is the same string as a prefab tag made by Prefab, such as Mine
                // or Laser.
                t.tag = node.tag;
                t.localPosition = new Vector3(node.x, node.y, 0);
                t.localEulerAngles = new Vector3(0, 0, node.rotZ);
            }
        }
    }
}
