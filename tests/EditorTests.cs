/*
 * Checks the pause-aware stopwatch, level validation and time formatting, module generation from
 * asset folders, gizmo drawing and the jump arc. Several tests set Application.isPlaying to false
 * to take the path used outside play mode.
 */
using System.Collections.Generic;
using System.Linq;
using RenvaTra.Applications;
using UnityEditor;
using UnityEngine;
using Xunit;

public class EditorTests
{
    public EditorTests()
    {
        Host.Reset();
    }

    [Fact]
    public void StopWatchCountsOnlyTheProvidersUnpausedTime()
    {
        SheTimeProvider time = new SheTimeProvider();
        SheStopWatch watch = new SheStopWatch(time);
        watch.Start();
        time.Update(0.5f);
        time.paused = true;
        time.Update(0.25f);
        Assert.Equal(0.5f, time.Now());
        // A paused Update leaves Now at 0.5 and keeps the last deltaTime of 0.5 rather than taking
        // 0.25, so the watch gets 0.5 + 1 = 1.5 seconds.
        Assert.Equal(0.5f, time.deltaTime);
        time.paused = false;
        time.Update(1);
        Assert.Equal(1.5, watch.Elapsed.TotalSeconds);

        watch.Stop();
        time.Update(1);
        watch.Start();
        time.Update(1);
        // The second that passes while stopped is not counted: 1.5 + 1 = 2.5. Reset then clears
        // the total but leaves the watch running.
        Assert.Equal(2.5, watch.Elapsed.TotalSeconds);
        watch.Reset();
        Assert.Equal(0, watch.Elapsed.TotalSeconds);
        Assert.True(watch.IsRunning);
    }

    [Fact]
    public void LevelNeedsItsSceneAndTakesItsNameInTheEditor()
    {
        LevelObject level = new LevelObject();
        List<string> failures = new List<string>();
        level.OnValidation(x => failures.Add(x.message));
        Assert.Equal(new[] { "No sceneObject" }, failures);

        Application.isPlaying = false;
        level.sceneObject = new SceneAsset { name = "Level1" };
        level.OnValidation(x => failures.Add(x.message));
        // Outside play mode a level with a scene passes validation, so failures keeps only the
        // first message, and the level takes the scene asset's name.
        Assert.Single(failures);
        Assert.Equal("Level1", level.sceneName);
        Assert.Equal(string.Empty, level.GetBestTimeAsString());
        // 75.456 s is 1 min 15.456 s; the hundredths are cut, not rounded, which gives 15.45.
        Assert.Equal("01:15.45", level.GetTimeAsString(75.456f));
    }

    [Fact]
    public void TimeShowsHoursOnlyWhenThereAreAnyAndOverflowsAtADay()
    {
        LevelObject level = new LevelObject();
        // 3599.995 s would round up to a full hour; the digits are cut instead, and with no whole
        // hour the hour field is left out.
        Assert.Equal("59:59.99", level.GetTimeAsString(3599.995f));
        Assert.Equal("01:02:05.50", level.GetTimeAsString(3725.5f));
        Assert.Equal("23:59:59.00", level.GetTimeAsString(86399));
        // 86400 s is a whole day, and from there on the time is replaced by the overflow message.
        Assert.Equal(LevelObject.TIME_OVERFLOW_MESSAGE, level.GetTimeAsString(86400));
        Assert.Equal(LevelObject.TIME_OVERFLOW_MESSAGE, level.GetTimeAsString(90000));
    }

    [Fact]
    public void ModuleGeneratesFromTheFoldersBesideIt()
    {
        ApplicationModule module = new ApplicationModule();
        GameDesign design = new GameDesign();
        AssetDatabase.CreateAsset(module, "Assets/Global/ModuleGlobal.asset");
        AssetDatabase.CreateAsset(design, "Assets/Global/Database/GameDesign.asset");
        AssetDatabase.CreateAsset(new SceneAsset(), "Assets/Global/Scenes/SceneGame.unity");
        AssetDatabase.CreateAsset(new SceneAsset(), "Assets/Other/Scenes/SceneGUI.unity");

        // Only assets under the module's own Global folder are taken: GameDesign from its Database
        // folder and SceneGame from its Scenes folder, while SceneGUI under Other is left out.
        module.OnGenerate(x => { });
        Assert.Equal(new ScriptableObject[] { design }, module.database.attributes);
        Assert.Equal(new[] { "SceneGame" }, module.scenesToLoad);

        int reports = 0;
        BeatPatternDatabase beats = new BeatPatternDatabase();
        beats.OnValidation(x => reports++);
        Assert.Equal(0, reports);
        Assert.Equal("Generate", beats.GenerateButtonTitle());
    }

    [Fact]
    public void GizmosDrawTheHerosAreasAndJumpArcTheMenusArrowsAndPutASceneRootBack()
    {
        PlayerController player = Scenes.StartHero();
        Host.Set(player.GetComponent<PlayerVisualizer>(), "showJumpArc", true);
        Host.Frames(5);
        player.gameObject.SendMessage("OnDrawGizmos");
        List<Gizmos.Drawing> drawn = Gizmos.drawn.ToList();
        // Drawings 0, 4, 8 and 12 carry alpha 0.7, 0.1, 0.1 and 0.1. After the first sixteen, more
        // than 50 lines trace the arc, and the last drawing is a sphere at height 0.
        Assert.Equal(new[] { 0.7f, 0.1f, 0.1f, 0.1f }, Enumerable.Range(0, 4).Select(i => drawn[4 * i].color.a));
        Assert.Equal(-0.2f, drawn[3].from.y, 3);
        Assert.True(drawn.Skip(16).Count(x => x.shape == "line") > 50);
        Assert.Equal(0, drawn.Last().from.y, 3);
        Assert.Equal("sphere", drawn.Last().shape);

        Gizmos.drawn.Clear();
        SelectableButton[] buttons = Scenes.Menu().Take(2).ToArray();
        buttons[0].SetNeighboursFrom(buttons, null, null, null, null);
        buttons[0].gameObject.SendMessage("OnDrawGizmos");
        Assert.Equal(3, Gizmos.drawn.Count);
        Assert.Equal(new Vector3(100, -20, 0), Gizmos.drawn[0].to);

        GameObject root = Host.Make("LevelRoot", Host.Make("Holder", null, 5, 5), 3, 4);
        root.AddComponent<LevelRoot>();
        // Outside play mode, the root's gizmo pass detaches it from its holder and moves it back
        // to local zero.
        Application.isPlaying = false;
        root.SendMessage("OnDrawGizmos");
        Assert.Null(root.transform.parent);
        Assert.Equal(Vector3.zero, root.transform.localPosition);
    }

    [Fact]
    public void ArcFollowsTheScaledGravity()
    {
        PlayerVisualizer visualizer = Host.Make("Hero").AddComponent<PlayerVisualizer>();
        visualizer.gameObject.AddComponent<Rigidbody2D>();
        // Starting at the origin with velocity (8, 10) for 1 s at gravity scale 1 gives x = 8·1 =
        // 8 and y = 10·1 − ½·9.81·1² = 5.095.
        Vector2 point = visualizer.PlotTrajectoryAtTime(Vector2.zero, new Vector2(8, 10), 1);
        Assert.Equal(8, point.x, 3);
        Assert.Equal(5.095f, point.y, 3);
    }
}
