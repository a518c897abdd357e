/*
 * Plays its Animator's Activated state on activation and reports googleKey as its key.
 */
using UnityEngine;

public class TrapStatic : AbstractTrapStatic
{
    public string googleKey;

    public override void OnActivatedStart()
    {
        GetComponent<Animator>().Play("Activated");
    }

    public override string GetGoogleKey()
    {
        return googleKey;
    }
}
