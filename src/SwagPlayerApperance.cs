using UnityEngine;

/// <summary>
/// How one swag item looks on the hero.
/// </summary>
public class SwagPlayerApperance : MonoBehaviour
{
    public SwagItem item;

    /// <summary>
    /// Shown when its item is equipped, hidden otherwise.
    /// </summary>
    public void Synch()
    {
        gameObject.SetActive(item.equipped);
    }
}
