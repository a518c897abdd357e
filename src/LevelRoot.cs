using RenvaTra.Applications;
using RenvaTra.InCommon;
using UnityEngine;

/// <summary>
/// The root of a level's scene: its checkpoints, the hero's start point and its spike balls.
/// </summary>
public class LevelRoot : SceneRoot
{
    public Checkpoint[] checkpoints = new Checkpoint[0];
    public Checkpoint playerStartPoint;

    public SpikeBall[] spikeBalls = new SpikeBall[0];

    public Checkpoint flagPrefab;

    /// <summary>
    /// Puts a new flag checkpoint at the position. The previous checkpoint is removed when
    /// replacePrevious, and the flag becomes the hero's checkpoint when makeCurrent.
    /// </summary>
    public void PlaceCheckpointsAtPosition(Vector3 position, Checkpoint previous, PlayerController player, bool replacePrevious, bool makeCurrent)
    {
        Checkpoint flag = Instantiate(flagPrefab);
        flag.transform.position = position;

        if (replacePrevious && previous != null)
            Destroy(previous.gameObject);

        if (makeCurrent)
            player.SetCheckpoint(flag);
    }

    protected override void OnValidateSceneRoot(OperationResultHandler resultHandler)
    {
        AssertNotNull(playerStartPoint, "playerStartPoint");
        AssertNotNull(flagPrefab, "flagPrefab");
    }

    protected override void OnDisposeSceneRoot()
    {
    }
}
