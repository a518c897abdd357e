/*
 * Plays the hero in the scene from Scenes.StartHero by holding keys and stepping frames, checking
 * running, jumping, ceilings, moving platforms, checkpoints and death. Body reads the hero's
 * Rigidbody2D and Teleport puts the hero at rest. Jumps holds Space until the vertical speed
 * passes 3, which counts as a jump, then releases it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests
{
    public HeroTests()
    {
        Host.Reset();
    }

    static Rigidbody2D Body(PlayerController player)
    {
        return player.GetComponent<Rigidbody2D>();
    }

    /// <summary>Puts the hero at rest at the place given.</summary>
    static void Teleport(PlayerController player, float x, float y)
    {
        player.transform.position = new Vector3(x, y, 0);
        Body(player).velocity = Vector2.zero;
    }

    /// <summary>Holds jump for up to the frames given; true once the hero goes up.</summary>
    static bool Jumps(PlayerController player, int frames)
    {
        Input.keysDown.Add(KeyCode.Space);
        bool jumped = false;
        for (int i = 0; i < frames && !jumped; i++)
        {
            Host.Frame();
            jumped = Body(player).velocity.y > 3;
        }
        Input.keysDown.Remove(KeyCode.Space);
        return jumped;
    }

    [Fact]
    public void HeroRunsRightJumpsAndLandsWithNoValidationError()
    {
        PlayerController player = null;
        // Setting up the hero's scene must log nothing containing Error.
        Assert.DoesNotContain("Error", Play.Output(() => { player = Scenes.StartHero(); }));

        Play.Hold(KeyCode.RightArrow, 30);
        // After 30 frames of Right, the hero runs at 8 to the right with no vertical speed on the
        // ground.
        Assert.Equal(new Vector2(8, 0), Body(player).velocity);
        Assert.True(player.transform.position.x > 4);

        Play.Hold(KeyCode.Space, 1);
        float highest = 0;
        for (int i = 0; i < 60; i++)
        {
            Host.Frame();
            highest = System.Math.Max(highest, player.transform.position.y);
        }
        Assert.True(highest > 2);
        // The jump goes above 2 and the hero is back at height 1 within 60 frames, with the
        // animator's Grounded set; the search includes inactive children.
        Assert.Equal(1, player.transform.position.y, 3);
        Assert.True(player.GetComponentsInChildren<Animator>(true)[0].GetBool("Grounded"));
    }

    [Fact]
    public void JumpWaitsItsIntervalAndRemembersTheGroundForAMoment()
    {
        PlayerController player = Scenes.StartHero();
        Host.Frames(30);
        Assert.True(Jumps(player, 2));

        // Back on the ground at once: no jump until 0.4 s after the last one.
        Teleport(player, 5, 1);
        Host.Frame();
        // The first ten frames fall within the jump interval, so there is no jump; the next ten
        // reach past it.
        Assert.False(Jumps(player, 10));
        Assert.True(Jumps(player, 10));

        // Just off the ground the hero may still jump, 0.2 s later not.
        Teleport(player, 5, 1);
        Host.Frames(25);
        Teleport(player, 5, 3);
        Assert.True(Jumps(player, 3));
        Teleport(player, 5, 1);
        Host.Frames(25);
        Teleport(player, 5, 3);
        Host.Frames(12);
        Assert.False(Jumps(player, 3));
    }

    [Fact]
    public void CeilingReflectsTheRiseByHeadBouncyness()
    {
        PlayerController player = Scenes.StartHero();
        Host.Frames(25);
        Input.keysDown.Add(KeyCode.Space);
        Vector2 before = Body(player).velocity;
        // Space stays held, and before keeps the last velocity that still had a rise, which is the
        // speed just before the head hit.
        while (Body(player).velocity.y >= 0)
        {
            before = Body(player).velocity;
            Host.Frame();
        }
        Assert.True(before.y > 3);
        // The rise is reflected by -0.3 and one step of gravity is added, so a rise of 5 gives
        // -1.5 - 9.81 * fixedDeltaTime.
        Assert.Equal(-0.3f * before.y - 9.81f * Time.fixedDeltaTime, Body(player).velocity.y, 3);
    }

    [Fact]
    public void MovingPlatformWinsOverTheGroundBesideIt()
    {
        PlayerController player = Scenes.StartHero();
        Transform platform = Object.FindObjectsOfType<Rigidbody2D>().First(x => x.name == "Platform").transform;
        Play.Hold(KeyCode.RightArrow, 70);
        Host.Frames(2);
        float heroX = player.transform.position.x;
        float platformX = platform.position.x;

        Host.Frames(50);
        // On the platform the hero's own x speed is 0, yet the hero moves as far as the platform
        // did, to 3 decimals.
        Assert.Equal(0, Body(player).velocity.x);
        Assert.Equal(platform.position.x - platformX, player.transform.position.x - heroX, 3);
    }

    [Fact]
    public void CheckpointCountsOnlyAChangeAndTheHeroDiesOnce()
    {
        PlayerController player = Scenes.StartHero();
        FollowCamera followCamera = Object.FindObjectOfType<FollowCamera>();
        GameObject hat = player.GetComponentsInChildren<SwagPlayerApperance>(true)[0].gameObject;
        int checkpoints = 0;
        int deaths = 0;
        player.onCheckpoint = lives => checkpoints++;
        player.onDeath = () => deaths++;

        Checkpoint flag = Host.Make("Flag", null, 3, 1).AddComponent<Checkpoint>();
        player.SetCheckpoint(flag);
        // Setting the same flag twice counts once, since only a change fires onCheckpoint.
        player.SetCheckpoint(flag);
        Assert.Equal(1, checkpoints);

        player.EnterStaticTrap(Object.FindObjectOfType<TrapStatic>(), null);
        Host.Frames(30);
        player.Kill("spikes", null);
        // The trap and the Kill together give one death; the camera drops its targets and the hat
        // is hidden.
        Assert.Equal(1, deaths);
        Assert.Equal(6, player.transform.position.x);
        Assert.Empty(followCamera.targets);
        Assert.False(hat.activeSelf);

        player.ResetPlayer();
        // ResetPlayer brings the hero back to the flag set above and shows the hat again.
        Assert.Equal(flag.transform.position, player.transform.position);
        Assert.True(hat.activeSelf);
    }
}
