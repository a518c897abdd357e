using UnityEngine;

/// <summary>
/// A trap that stays in place: the hero is dragged into it.
/// </summary>
public abstract class AbstractTrapStatic : MonoBehaviour
{
    public abstract void OnActivatedStart();

    /// <summary>
    /// The key that names the trap in the game's analytics.
    /// </summary>
    public abstract string GetGoogleKey();
}
