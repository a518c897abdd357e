using System.Collections.Generic;
using System.Linq;
using RenvaTra.Applications;
using Sequences;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's prefabs and scenes as the engine's data would hold them, built in code. The tests
/// build the same.
/// </summary>
public static class Scenes
{
    /// <summary>The hero as its prefab holds it, standing with its feet at y - 1.</summary>
    public static PlayerController Hero(float x, float y)
    {
        GameObject hero = Host.Make("Hero", null, x, y);
        hero.layer = LayerMask.NameToLayer("Player");
        PlayerController player = hero.AddComponent<PlayerController>();
        hero.AddComponent<Rigidbody2D>();
        hero.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        hero.AddComponent<PolygonCollider2D>();
        hero.AddComponent<PlayerVisualizer>();

        GameObject body = Host.Make("Body", hero);
        Host.Make("CameraTarget", body, 2, 1);
        GameObject rig = Host.Make("PlayerRig", body);
        rig.AddComponent<Animator>();
        rig.AddComponent<AudioSource>();
        rig.AddComponent<FootStepAudioPlayer>().landClip = Host.Clip("land");
        SwagInventory inventory = rig.AddComponent<SwagInventory>();
        Host.Make("Mesh", rig).AddComponent<SkinnedMeshRenderer>();
        Host.Make("Hat", rig).AddComponent<SwagPlayerApperance>().item = new SwagItem { name = "hat", equipped = true };
        GameObject deathAudio = Host.Make("AudioDeath", body);
        deathAudio.AddComponent<AudioSource>();
        deathAudio.AddComponent<PlayerAudio>();
        Host.Make("Generic Blood Splat", body, 0, 0.5f).AddComponent<ParticleSystem>();

        GameObject areas = Host.Make("ColliderAreas", hero);
        Area(areas, "CollisionBottom", 0, -1.05f, 0.8f, 0.3f);
        Area(areas, "CollisionLeft", -0.6f, 0, 0.2f, 1.6f);
        Area(areas, "CollisionRight", 0.6f, 0, 0.2f, 1.6f);
        Area(areas, "CollisionTop", 0, 1.15f, 0.8f, 0.3f);
        Host.Make("SequenceSpawn", Host.Make("_Sequences", hero)).AddComponent<SequencePlayer>();

        player.flagPlacer = Host.Make("FlagPlacer").AddComponent<FlagPlacer>();
        player.deathAnimationDuration = 1;
        Host.Set(player, "inventory", inventory);
        Host.Set(player, "constantForce", 8f);
        Host.Set(player, "jumpForce", 5.5f);
        Host.Set(player, "headBouncyness", 0.3f);
        Host.Set(player, "dragToStaticTrapDuration", 0.5f);
        Host.Set(player, "ignoreLayers", new LayerMask { value = Mask("Player") | Mask("PlayerTriggers") | Mask("Debris") });
        Host.Set(player, "audioDeathClips", new[] { Host.Clip("scream") });
        return player;
    }

    private static int Mask(string layer)
    {
        return 1 << LayerMask.NameToLayer(layer);
    }

    private static void Area(GameObject parent, string name, float x, float y, float width, float height)
    {
        Host.Make(name, parent, x, y).AddComponent<ColliderBorderArea>().size = new Vector2(width, height);
    }

    public static BoxCollider2D Box(string name, float x, float y, float width, float height)
    {
        BoxCollider2D box = Host.Make(name, null, x, y).AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    /// <summary>A pool of fireballs of type T; its prefab is inactive, so the fireballs start hidden.</summary>
    public static PoolFireball Pool<T>(int poolSize) where T : Fireball
    {
        GameObject prefab = Host.Make(typeof(T).Name);
        prefab.SetActive(false);
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        T fireball = prefab.AddComponent<T>();
        fireball.flightVelocity = new Vector2(-4, 0);

        PoolFireball pool = Host.Make("Pool" + typeof(T).Name).AddComponent<PoolFireball>();
        pool.prefab = fireball;
        pool.poolSize = poolSize;
        return pool;
    }

    /// <summary>The game scene: its root, the hero, the cameras and the two fireball pools.</summary>
    public static void Game()
    {
        GameRoot root = Host.Make("GameRoot").AddComponent<GameRoot>();
        root.player = Hero(0, 1);
        root.worldGUICamera = Host.Make("WorldGUICamera").AddComponent<Camera>();
        root.followCamera = Host.Make("FollowCamera").AddComponent<FollowCamera>();
        root.followCamera.targets.Add(root.player.GetComponentsInChildren<Transform>(true).First(x => x.name == "CameraTarget"));
        root.poolFireball = Pool<Fireball>(2);
        root.poolFireballLarge = Pool<FireballLarge>(1);
    }

    public static SheMain MainObject(ApplicationModule moduleGlobal, ModuleGUI moduleGUI)
    {
        GameObject main = Host.Make("Main");
        main.AddComponent<AudioSource>().clip = Host.Clip("theme");
        main.AddComponent<MusicPlayer>();
        SheMain sheMain = main.AddComponent<SheMain>();
        sheMain.moduleGlobal = moduleGlobal;
        sheMain.moduleGUI = moduleGUI;
        return sheMain;
    }

    /// <summary>
    /// The hero's world, loaded: the game scene on a long ground, a wall on the left, a ceiling
    /// over the start point, a kinematic platform flush with the ground that moves right at 1 m/s
    /// from x = 10, a static trap at x = 6, and the start.
    /// </summary>
    public static PlayerController HeroWorld()
    {
        Host.Load("SceneHero", () =>
        {
            Game();
            Box("Ground", 0, -0.5f, 60, 1);
            Box("Wall", -11.5f, 2, 1, 6);
            Box("Ceiling", 0, 3.5f, 4, 1);
            Rigidbody2D platform = Box("Platform", 12, -0.5f, 4, 1).gameObject.AddComponent<Rigidbody2D>();
            platform.isKinematic = true;
            platform.velocity = new Vector2(1, 0);
            GameObject trap = Host.Make("Trap", null, 6, 1);
            trap.AddComponent<Animator>();
            trap.AddComponent<TrapStatic>().googleKey = "spikes";
            Host.Make("Start", null, 0, 1).AddComponent<Checkpoint>();
            MainObject(new ApplicationModule(), new ModuleGUI());
        });
        return Object.FindObjectOfType<PlayerController>();
    }

    /// <summary>The hero of HeroWorld at the start, reset and activated as a level starts it.</summary>
    public static PlayerController StartHero()
    {
        PlayerController player = HeroWorld();
        player.Setup(Object.FindObjectOfType<Checkpoint>(), new LevelObject { sceneName = "Level1" }, new SWMDInput());
        player.ResetPlayer();
        player.Activate(SheMain.instance.session.sheTime);
        return player;
    }

    /// <summary>The GUI scene: the view manager at its root, with the dialog, the running game's view and the pointer.</summary>
    public static void Gui()
    {
        GameObject manager = Host.Make("ViewManager");
        manager.AddComponent<ViewManager>();

        ViewAskBuyFlags ask = Host.Make("ViewAskBuyFlags", manager).AddComponent<ViewAskBuyFlags>();
        ask.buttonBack = Host.Make("ButtonBack", ask.gameObject).AddComponent<DefaultButton>();
        ask.groupBuyButton = Host.Make("GroupBuyButton", ask.gameObject);
        ask.buttonIncreaseMax = Host.Make("ButtonIncreaseMax", ask.groupBuyButton).AddComponent<DefaultButton>();
        ask.textMaxFlagCost = Text("TextMaxFlagCost", ask.groupBuyButton);
        ask.textIncreaseNumber = Text("TextIncreaseNumber", ask.groupBuyButton);
        ask.textShowIncreasedNumber = Text("TextShowIncreasedNumber", ask.gameObject);
        ask.textFlagsCurrent = Counter("TextFlagsCurrent", ask.gameObject);
        ask.textFlagsMax = Counter("TextFlagsMax", ask.gameObject);
        GameObject loop = Host.Make("AnimationInLoop", ask.gameObject);
        loop.AddComponent<Animator>();
        ask.animationInLoop = loop.AddComponent<AnimationLoop>();
        ask.animationInLoop.animationStateName = "InLoop";
        ask.animationMaxedLoop = "MaxedLoop";
        ask.sequenceAdLoop = Sequence("SequenceAdLoop", ask.gameObject, 1, true);
        ask.sequenceJuice = Sequence("SequenceJuice", ask.gameObject, 0.5f, false);

        ViewGameRunning running = Host.Make("ViewGameRunning", manager).AddComponent<ViewGameRunning>();
        running.livesText = Text("LivesText", running.gameObject);
        Host.Make("ViewPointer", manager).AddComponent<ViewPointer>();
    }

    private static TextMesh Text(string name, GameObject parent)
    {
        return Host.Make(name, parent).AddComponent<TextMesh>();
    }

    private static TextCounter Counter(string name, GameObject parent)
    {
        GameObject counter = Host.Make(name, parent);
        TextCounter textCounter = counter.AddComponent<TextCounter>();
        textCounter.text = counter.AddComponent<TextMesh>();
        return textCounter;
    }

    private static SequencePlayer Sequence(string name, GameObject parent, float duration, bool loop)
    {
        SequencePlayer sequence = Host.Make(name, parent).AddComponent<SequencePlayer>();
        sequence.duration = duration;
        sequence.loop = loop;
        return sequence;
    }

    /// <summary>A level: its start point, a checkpoint for each tier given, a spike ball and the flag prefab.</summary>
    public static void Level(int[] tiers)
    {
        LevelRoot root = Host.Make("LevelRoot").AddComponent<LevelRoot>();
        root.playerStartPoint = Host.Make("StartPoint", null, 0, 1).AddComponent<Checkpoint>();
        List<Checkpoint> checkpoints = new List<Checkpoint> { root.playerStartPoint };
        for (int i = 0; i < tiers.Length; i++)
        {
            Checkpoint checkpoint = Host.Make("Checkpoint" + (i + 1), null, 10 * (i + 1), 1).AddComponent<Checkpoint>();
            checkpoint.requiresFlagTier = tiers[i];
            checkpoints.Add(checkpoint);
        }
        root.checkpoints = checkpoints.ToArray();

        GameObject spikeBall = Host.Make("SpikeBall", null, 5, 3);
        spikeBall.AddComponent<Animator>();
        root.spikeBalls = new[] { spikeBall.AddComponent<SpikeBall>() };
        root.flagPrefab = Host.Make("Flag").AddComponent<Checkpoint>();
    }

    /// <summary>
    /// Registers the GUI, game and level scenes, and starts SheMain with the two modules: the
    /// global one's database holds the game design, the GUI one loads the GUI scene.
    /// </summary>
    public static SheMain BuyFlags(string levelName, int[] tiers)
    {
        SceneManager.builders["SceneGUI"] = Gui;
        SceneManager.builders["SceneGame"] = Game;
        SceneManager.builders[levelName] = () => Level(tiers);

        ApplicationModule moduleGlobal = new ApplicationModule();
        moduleGlobal.database.attributes.Add(new GameDesign { flagsForTier = new[] { 1, 2, 4, 5 }, maxLives = 5 });
        SheMain main = MainObject(moduleGlobal, new ModuleGUI { scenesToLoad = new[] { "SceneGUI" } });
        main.gameObject.SendMessage("Awake");
        return main;
    }

    /// <summary>A grid of three by two buttons, 100 apart, and one more off the grid's lines.</summary>
    public static SelectableButton[] Menu()
    {
        List<SelectableButton> buttons = new List<SelectableButton>();
        for (int row = 0; row < 2; row++)
        {
            for (int column = 0; column < 3; column++)
            {
                buttons.Add(Host.Make(string.Format("Button{0}{1}", "AB"[row], column + 1), null, column * 100, row * 100).AddComponent<SelectableButton>());
            }
        }
        buttons.Add(Host.Make("Extra", null, 150, 250).AddComponent<SelectableButton>());
        return buttons.ToArray();
    }
}
