/*
 * Checks, when the scene root is validated, that each of its five references is set. On disposal
 * it asks both fireball pools to take their fireballs back.
 */
using RenvaTra.Applications;
using RenvaTra.InCommon;
using UnityEngine;

/// <summary>
/// The root of the game scene: the hero, the cameras and the fireball pools.
/// </summary>
public class GameRoot : SceneRoot
{
    public PlayerController player;
    public Camera worldGUICamera;

    public PoolFireball poolFireball;
    public PoolFireball poolFireballLarge;

    public FollowCamera followCamera;

    /// <summary>
    /// Five separate checks, so each unset reference is named on its own.
    /// </summary>
    protected override void OnValidateSceneRoot(OperationResultHandler resultHandler)
    {
        AssertNotNull(player, "player");
        AssertNotNull(worldGUICamera, "worldGUICamera");
        AssertNotNull(poolFireball, "poolFireball");
        AssertNotNull(poolFireballLarge, "poolFireballLarge");
        AssertNotNull(followCamera, "followCamera");
    }

    protected override void OnDisposeSceneRoot()
    {
        poolFireball.ReturnAllToPool();
        poolFireballLarge.ReturnAllToPool();
    }
}
