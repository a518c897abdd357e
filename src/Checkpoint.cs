using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// How many flag tiers must be owned for this checkpoint to count.
    /// </summary>
    public int requiresFlagTier;
}
