using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RenvaTra.Applications;
using UnityEditor;
using UnityEngine;
using UnityEngine.Analytics;
using Object = UnityEngine.Object;

/// <summary>
/// Runs one job of the game as the engine would run it: dotnet run --project example -- JOB ARGS.
/// </summary>
public static class Program
{
    /// <summary>
    /// Main prints this list and returns 1 when the job is missing or unknown.
    /// </summary>
    const string USAGE = "jobs: hero STEPS | gizmos | fireballs N | buyflags TIERS... | module | menu | privacy | twitter TEXT... | stopwatch DELTAS... | level SECONDS...";

    public static int Main(string[] args)
    {
        // Parsing and printing use '.' as the decimal point whatever the machine's locale, so an
        // argument such as "0.5" reads the same everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string[] rest = args.Skip(1).ToArray();
        Host.Reset();

        // With no arguments the job is the empty string, which falls to the usage text.
        switch (args.Length == 0 ? string.Empty : args[0])
        {
            case "hero": Hero(rest); break;
            case "gizmos": GizmosJob(); break;
            // The job needs N: without it rest[0] throws, and a non-number makes int.Parse throw.
            case "fireballs": Fireballs(int.Parse(rest[0])); break;
            case "buyflags": BuyFlags(rest.Select(int.Parse).ToArray()); break;
            case "module": Module(); break;
            case "menu": Menu(); break;
            case "privacy": Privacy(); break;
            case "twitter": Twitter(rest); break;
            case "stopwatch": Stopwatch(rest.Select(float.Parse).ToArray()); break;
            case "level": Level(rest.Select(float.Parse).ToArray()); break;
            default:
                Console.WriteLine(USAGE);
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Each step is "name" or "name:frames", as in "run:30"; after every step the hero's state is
    /// printed.
    /// </summary>
    static void Hero(string[] steps)
    {
        PlayerController player = Scenes.StartHero();
        TrapStatic trap = Object.FindObjectOfType<TrapStatic>();
        FollowCamera followCamera = Object.FindObjectOfType<FollowCamera>();

        player.onDeath = () => Console.WriteLine("onDeath");
        player.onCheckpoint = lives => Console.WriteLine("onCheckpoint: " + player.NameOfCurrentCheckpoint);
        player.onGoalEnter = () => Console.WriteLine("onGoalEnter");
        player.onGoalExit = () => Console.WriteLine("onGoalExit");
        ShowHero("start", player);

        foreach (string step in steps)
        {
            string[] parts = step.Split(':');
            // Without a colon the frame count is 0, so "run" alone presses and releases the key
            // without a frame in between.
            int frames = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            switch (parts[0])
            {
                case "run": Hold(player, KeyCode.RightArrow, frames); break;
                case "jump": Hold(player, KeyCode.Space, frames); break;
                case "wait": HeroFrames(player, frames); break;
                case "checkpoint":
                    Vector3 position = player.transform.position;
                    // The checkpoint is named after the hero's x with two decimals: at x 3.5 it is
                    // "Checkpoint at x 3.50".
                    player.SetCheckpoint(Host.Make(string.Format("Checkpoint at x {0:F2}", position.x), null, position.x, position.y).AddComponent<Checkpoint>());
                    break;
                case "trap":
                    player.EnterStaticTrap(trap, Host.Clip("crunch"));
                    HeroFrames(player, frames);
                    break;
                case "kill": player.Kill("spikes", Host.Clip("crunch")); break;
                case "reset":
                    player.ResetPlayer();
                    // The level's respawn hands the camera its target back.
                    if (!followCamera.targets.Contains(player.cameraTarget))
                        followCamera.targets.Add(player.cameraTarget);
                    break;
                case "goal":
                    player.EnterGoal();
                    HeroFrames(player, frames);
                    break;
                case "exitgoal": player.ExitGoal(); break;
                case "pause": player.Pause(); break;
                case "resume": player.Resume(); break;
                case "bounce": player.StartBounce(new Vector2(-400, 300)); break;
                // An unknown step stops the run with an exception; the steps before it have
                // already been printed.
                default: throw new ArgumentException("unknown step " + step);
            }
            ShowHero(step, player);
        }
    }

    /// <summary>
    /// The key is down for exactly these frames and is removed afterwards, so later steps never see
    /// it held.
    /// </summary>
    static void Hold(PlayerController player, KeyCode key, int frames)
    {
        Input.keysDown.Add(key);
        HeroFrames(player, frames);
        Input.keysDown.Remove(key);
    }

    /// <summary>Runs the frames, telling where the hero takes off, lands and is thrown back down by a ceiling.</summary>
    static void HeroFrames(PlayerController player, int frames)
    {
        // The true argument lets an inactive Animator be found as well; the hero must have at
        // least one Animator, or [0] throws.
        Animator animator = player.GetComponentsInChildren<Animator>(true)[0];
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        for (int i = 0; i < frames; i++)
        {
            // Grounded and velocity are sampled before the frame so that they can be compared with
            // the values after it.
            bool wasGrounded = animator.GetBool("Grounded");
            Vector2 velocity = body.velocity;
            Host.Frame();
            // Only a fall of more than 0.5 in upward speed within one frame counts as a ceiling: 5
            // becoming 4.2 is reported, while 5 becoming 4.6 is not.
            if (velocity.y > 0 && velocity.y - body.velocity.y > 0.5f)
                Console.WriteLine("  hits the ceiling at {0}: velocity {1} becomes {2}", (Vector2)player.transform.position, velocity, body.velocity);
            if (wasGrounded != animator.GetBool("Grounded"))
                Console.WriteLine("  {0} at {1}, velocity {2}", wasGrounded ? "takes off" : "lands", (Vector2)player.transform.position, body.velocity);
        }
    }

    static void ShowHero(string step, PlayerController player)
    {
        Animator animator = player.GetComponentsInChildren<Animator>(true)[0];
        FollowCamera followCamera = Object.FindObjectOfType<FollowCamera>();
        // The hat counts as shown when the first SwagPlayerApperance below the hero is active
        // itself, whatever its parents are.
        bool hatShown = player.GetComponentsInChildren<SwagPlayerApperance>(true)[0].gameObject.activeSelf;

        Console.WriteLine("{0,-12} position {1} velocity {2} grounded {3}, checkpoint {4}, hat {5}, animator speed {6}, camera at {7} following {8}",
            step, (Vector2)player.transform.position, player.GetComponent<Rigidbody2D>().velocity, animator.GetBool("Grounded"),
            player.NameOfCurrentCheckpoint, hatShown ? "shown" : "hidden", animator.speed, (Vector2)followCamera.transform.position, followCamera.targets.Count);
    }

    static void GizmosJob()
    {
        PlayerController player = Scenes.StartHero();
        Host.Set(player.GetComponent<PlayerVisualizer>(), "showJumpArc", true);
        Host.Frames(5);
        player.gameObject.SendMessage("OnDrawGizmos");

        // This reads the first 16 drawings as the four collision areas, 4 lines each in the order
        // of sides below, and everything after them as the jump arc.
        List<Gizmos.Drawing> areas = Gizmos.drawn.Take(16).ToList();
        List<Gizmos.Drawing> arc = Gizmos.drawn.Skip(16).ToList();
        string[] sides = { "bottom", "left", "right", "top" };
        for (int i = 0; i < sides.Length; i++)
        {
            Console.WriteLine("collision area {0}: 4 lines from {1} to {2}, alpha {3}", sides[i], areas[4 * i + 3].from, areas[4 * i + 1].from, areas[4 * i].color.a);
        }
        // In the arc, lines are its segments and spheres mark where it hits something.
        Console.WriteLine("jump arc from {0}: {1} segments, from {2} to {3}", player.transform.position, arc.Count(x => x.shape == "line"), arc[0].from, arc.Last(x => x.shape == "line").to);
        foreach (Gizmos.Drawing hit in arc.Where(x => x.shape == "sphere"))
        {
            Console.WriteLine("jump arc hits at {0}", hit.from);
        }

        Gizmos.drawn.Clear();
        SelectableButton[] buttons = Scenes.Menu().Take(3).ToArray();
        foreach (SelectableButton button in buttons)
        {
            button.SetNeighboursFrom(buttons, null, null, null, null);
            button.gameObject.SendMessage("OnDrawGizmos");
        }
        // Each arrow takes three drawings, the shaft and then the two lines of its head; a count
        // that is not a multiple of 3 makes the last index run past the end.
        for (int i = 0; i < Gizmos.drawn.Count; i += 3)
        {
            Console.WriteLine("arrow {0} -> {1}, head to {2} and {3}", Gizmos.drawn[i].from, Gizmos.drawn[i].to, Gizmos.drawn[i + 1].to, Gizmos.drawn[i + 2].to);
        }

        GameObject holder = Host.Make("Holder", null, 5, 5);
        GameObject root = Host.Make("LevelRoot", holder, 3, 4);
        root.AddComponent<LevelRoot>();
        root.transform.localScale = new Vector3(2, 2, 2);
        // The root is set up misplaced on purpose, under Holder at local (3, 4) with scale 2, so
        // the print after OnDrawGizmos shows what the editor pass does to it.
        Console.WriteLine("scene root misplaced: parent {0}, local position {1}, scale {2}", root.transform.parent.name, root.transform.localPosition, root.transform.localScale);
        // With isPlaying false, OnDrawGizmos runs as it would in the editor rather than in play.
        Application.isPlaying = false;
        root.SendMessage("OnDrawGizmos");
        Console.WriteLine("after OnDrawGizmos in the editor: parent {0}, local position {1}, scale {2}", root.transform.parent == null ? "none" : root.transform.parent.name, root.transform.localPosition, root.transform.localScale);
    }

    static void Fireballs(int count)
    {
        PoolFireball pool = null;
        // pool is set only inside the callback; ShowPool below needs Host.Load to have run it
        // before returning.
        Host.Load("ScenePool", () => { pool = Scenes.Pool<Fireball>(3); });
        ShowPool("pool of 3", pool);

        List<Fireball> fetched = new List<Fireball>();
        for (int i = 0; i < count; i++)
        {
            fetched.Add(pool.FetchFromPool());
        }
        ShowPool("fetched " + count, pool);

        // With N of 0 nothing was fetched and fetched[0] throws.
        pool.ReturnToPool(fetched[0]);
        ShowPool("returned one", pool);

        pool.ReturnAllToPool();
        ShowPool("returned all", pool);
    }

    static void ShowPool(string what, PoolFireball pool)
    {
        Console.WriteLine("{0,-14} in use {1}, available {2}; in use active: [{3}], available active: [{4}]", what,
            pool.poolHome.inUse.Count, pool.poolHome.available.Count,
            string.Join(" ", pool.poolHome.inUse.Select(x => x.gameObject.activeSelf)), string.Join(" ", pool.poolHome.available.Select(x => x.gameObject.activeSelf)));
    }

    static void BuyFlags(int[] tiers)
    {
        SheMain main = Scenes.BuyFlags("Level1", tiers);
        ApplicationState returnState = new ApplicationState();

        main.stateMachine.ChangeState(new StateAskBuyFlags("Level1", returnState, true));
        Console.WriteLine("state: " + main.stateMachine.currentState.GetType().Name);
        // The loop runs while a load state is current, counting frames from 1; if the first state
        // is not a load state nothing is printed here.
        for (int frame = 1; main.stateMachine.currentState is ApplicationLoadState; frame++)
        {
            Host.Frame();
            Console.WriteLine("frame {0}: state {1}, game scene {2}, level scene {3}", frame, main.stateMachine.currentState.GetType().Name,
                Object.FindObjectOfType<GameRoot>() != null ? "loaded" : "not loaded", Object.FindObjectOfType<LevelRoot>() != null ? "loaded" : "not loaded");

            // The running game has fireballs in flight.
            GameRoot loaded = Object.FindObjectOfType<GameRoot>();
            // Fireballs are fetched only on the first frame the game scene is found, because the
            // in-use count is then no longer 0; this way the dialog below sees fireballs in
            // flight.
            if (loaded != null && loaded.poolFireball.poolHome.inUse.Count == 0)
            {
                loaded.poolFireball.FetchFromPool();
                loaded.poolFireballLarge.FetchFromPool();
                Console.WriteLine("a fireball fetched from each pool");
            }
        }
        ShowDialog(main);

        ViewAskBuyFlags view = main.moduleGUI.viewManager.GetView<ViewAskBuyFlags>();
        Console.WriteLine("-- press buy");
        // The press is sent as the OnMouseUpAsButton message, and one frame runs before the dialog
        // is printed again.
        view.buttonIncreaseMax.gameObject.SendMessage("OnMouseUpAsButton");
        Host.Frame();
        ShowDialog(main);

        Console.WriteLine("-- press back");
        view.buttonBack.gameObject.SendMessage("OnMouseUpAsButton");
        Host.Frame();
        // This is a reference comparison: true only when the machine went back to the very object
        // passed to StateAskBuyFlags.
        Console.WriteLine("state: {0}, the return state: {1}, dialog shown: {2}", main.stateMachine.currentState.GetType().Name, main.stateMachine.currentState == returnState, view.gameObject.activeSelf);
        ShowPlay();
    }

    static void ShowDialog(SheMain main)
    {
        ViewAskBuyFlags view = main.moduleGUI.viewManager.GetView<ViewAskBuyFlags>();
        Console.WriteLine("state: {0}; views shown: {1}", main.stateMachine.currentState.GetType().Name,
            string.Join(", ", main.moduleGUI.viewManager.GetComponentsInChildren<View>(false).Select(x => x.name)));
        Console.WriteLine("dialog: price '{0}', increase '{1}' / '{2}', flags current {3} (range {4}-{5}), flags max {6} (range {7}-{8}), buy button {9}, loop '{10}'",
            view.textMaxFlagCost.text, view.textIncreaseNumber.text, view.textShowIncreasedNumber.text,
            view.textFlagsCurrent.text.text, view.textFlagsCurrent.from, view.textFlagsCurrent.to,
            view.textFlagsMax.text.text, view.textFlagsMax.from, view.textFlagsMax.to,
            view.groupBuyButton.activeSelf ? "shown" : "hidden", view.animationInLoop.animationStateName);
        ShowPlay();
    }

    static void ShowPlay()
    {
        GameRoot game = Object.FindObjectOfType<GameRoot>();
        Console.WriteLine("play: hero animator speed {0}, spike ball animator speed {1}, fireball velocities {2}, clock paused {3}, world GUI camera enabled {4}",
            game.player.GetComponentsInChildren<Animator>(true)[0].speed,
            Object.FindObjectOfType<SpikeBall>().GetComponent<Animator>().speed,
            string.Join(" ", Object.FindObjectsOfType<Fireball>().Select(x => x.GetComponent<Rigidbody2D>().velocity)),
            SheMain.instance.session.sheTime.paused, game.worldGUICamera.enabled);
    }

    static void Module()
    {
        // The module works as in the editor, and the assets must exist at these paths before
        // OnGenerate runs.
        Application.isPlaying = false;
        ApplicationModule module = new ApplicationModule();
        AssetDatabase.CreateAsset(module, "Assets/Modules/Global/ModuleGlobal.asset");
        AssetDatabase.CreateAsset(new GameDesign(), "Assets/Modules/Global/Database/GameDesign.asset");
        AssetDatabase.CreateAsset(new LevelObject(), "Assets/Modules/Global/Database/Level1.asset");
        AssetDatabase.CreateAsset(new SceneAsset(), "Assets/Modules/Global/Scenes/SceneGame.unity");
        AssetDatabase.CreateAsset(new SceneAsset(), "Assets/Modules/Global/Scenes/Level1.unity");
        AssetDatabase.CreateAsset(new SceneAsset(), "Assets/Modules/GUI/Scenes/SceneGUI.unity");

        Console.WriteLine("button: " + module.GenerateButtonTitle());
        module.OnGenerate(PrintResult);
        Console.WriteLine("database: " + string.Join(", ", module.database.attributes.Select(x => x.name + " (" + x.GetType().Name + ")")));
        Console.WriteLine("scenesToLoad: " + string.Join(", ", module.scenesToLoad));

        BeatPatternDatabase beats = new BeatPatternDatabase();
        Console.WriteLine("beat pattern database button: " + beats.GenerateButtonTitle());
        int reports = 0;
        // Validation reports through the callback; only the number of reports is printed.
        beats.OnValidation(message => reports++);
        Console.WriteLine("beat pattern database validation: {0} reports", reports);
    }

    static void PrintResult(RenvaTra.InCommon.OperationResultMessage message)
    {
        Console.WriteLine("result: success {0}, {1}", message.success, message.message);
    }

    static void Menu()
    {
        SelectableButton[] buttons = Scenes.Menu();
        SelectableButton extra = buttons.Last();
        foreach (SelectableButton button in buttons)
        {
            // Extra is the fallback upwards: the top row has nothing above it.
            button.SetNeighboursFrom(buttons, button == extra ? null : extra, null, null, null);
        }

        Console.WriteLine("grid: A1 A2 A3 at y 0, B1 B2 B3 at y 100, x 0 100 200; Extra at (150, 250)");
        foreach (SelectableButton button in buttons)
        {
            Console.WriteLine("{0,-6} up {1,-6} down {2,-6} left {3,-6} right {4,-6}", button.name,
                Name(button.GetButtonInDirection(SelectableButton.Direction.Up)), Name(button.GetButtonInDirection(SelectableButton.Direction.Down)),
                Name(button.GetButtonInDirection(SelectableButton.Direction.Left)), Name(button.GetButtonInDirection(SelectableButton.Direction.Right)));
        }
    }

    static string Name(SelectableButton button)
    {
        return button == null ? "null" : button.name;
    }

    static void Privacy()
    {
        GameObject button = Host.Make("DataPrivacyButton");
        button.AddComponent<DataPrivacyButtonTK2D>();

        // Focus is regained once before any press, then twice after the presses, to show each
        // case.
        Console.WriteLine("-- focus regained, no address opened yet");
        button.SendMessage("OnApplicationFocus", true);
        for (int press = 1; press <= 2; press++)
        {
            Console.WriteLine("-- press " + press);
            button.SendMessage("OnMouseDown");
        }
        Console.WriteLine("-- focus regained");
        button.SendMessage("OnApplicationFocus", true);
        Console.WriteLine("-- focus regained again");
        button.SendMessage("OnApplicationFocus", true);
    }

    static void Twitter(string[] texts)
    {
        SheTwitterAndroid twitter = new SheTwitterAndroid();
        twitter.Initialize();
        twitter.Login(() => Console.WriteLine("login succeeded"), () => Console.WriteLine("login failed"));

        string image = Path.Combine(Path.GetTempPath(), "twitter-image.png");
        // The file only has to exist for the post with an image; its content is not checked here.
        File.WriteAllBytes(image, new byte[] { 137, 80, 78, 71 });
        foreach (string text in texts)
        {
            twitter.Post(text, result => Console.WriteLine("posted: " + text), () => Console.WriteLine("post failed: " + text));
        }
        twitter.Post("with an image", result => Console.WriteLine("posted with an image"), () => Console.WriteLine("post with an image failed"), image);
        // A post with an empty text shows the failure path.
        twitter.Post(string.Empty, result => Console.WriteLine("posted an empty text"), () => Console.WriteLine("post of an empty text failed"));
        twitter.GetHomeTimelinePosts(posts => Console.WriteLine("home timeline: " + string.Join(" | ", posts)));
        twitter.GetUserTimelinePosts(posts => Console.WriteLine("user timeline: " + string.Join(" | ", posts)));
        twitter.StopListening();

        Console.WriteLine("-- SheTwitterDefault, logged in: " + new SheTwitterDefault().IsLoggedIn);
        SheTwitterAbstract none = new SheTwitterDefault();
        none.Initialize();
        none.Login(() => Console.WriteLine("login succeeded"), () => Console.WriteLine("login failed"));
        none.Post("first", result => Console.WriteLine("posted"), () => Console.WriteLine("post failed"));
        none.GetHomeTimelinePosts(posts => Console.WriteLine("home timeline: " + string.Join(" | ", posts)));
        Console.WriteLine("-- SheTwitterDefault did nothing");
    }

    static void Stopwatch(float[] deltas)
    {
        SheTimeProvider time = new SheTimeProvider();
        SheStopWatch watch = new SheStopWatch(time);
        watch.Start();
        ShowTime("started", time, watch);

        for (int i = 0; i < deltas.Length; i++)
        {
            // Only the second tick, i equal to 1, is paused: with deltas 1 2 3 the tick of 2 runs
            // while paused.
            time.paused = i == 1;
            time.Update(deltas[i]);
            ShowTime(string.Format("tick {0}{1}", deltas[i], time.paused ? " (paused)" : string.Empty), time, watch);
        }
        // Unpaused again, so the ticks below count.
        time.paused = false;

        watch.Stop();
        ShowTime("stopped", time, watch);
        // Each step prints Elapsed, so the effect of Stop, Start and Reset on it can be read off.
        time.Update(1);
        ShowTime("tick 1", time, watch);
        watch.Start();
        time.Update(1);
        ShowTime("restarted, tick 1", time, watch);
        watch.Reset();
        ShowTime("reset", time, watch);
        time.Update(0.5f);
        ShowTime("tick 0.5", time, watch);
    }

    static void ShowTime(string what, SheTimeProvider time, SheStopWatch watch)
    {
        Console.WriteLine("{0,-18} Now {1:F2}, deltaTime {2:F2}, Elapsed {3:F2} s, running {4}", what, time.Now(), time.deltaTime, watch.Elapsed.TotalSeconds, watch.IsRunning);
    }

    static void Level(float[] seconds)
    {
        LevelObject level = new LevelObject();
        Console.WriteLine("-- validation without a scene object");
        // This is validated twice, first without a scene object and then, in the editor, with one
        // named Level1.
        level.OnValidation(PrintResult);

        Application.isPlaying = false;
        level.sceneObject = new SceneAsset { name = "Level1" };
        Console.WriteLine("-- validation with scene object Level1, in the editor");
        level.OnValidation(PrintResult);
        Console.WriteLine("sceneName: " + level.sceneName);
        Console.WriteLine("best time: '" + level.GetBestTimeAsString() + "'");

        foreach (float time in seconds)
        {
            Console.WriteLine("{0} s: {1}", time, level.GetTimeAsString(time));
        }
    }
}
