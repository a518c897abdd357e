using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where a flag would be placed. Each dissabler in the list stops flags being placed.
/// </summary>
public class FlagPlacer : MonoBehaviour
{
    public List<Object> dissablers = new List<Object>();

    public void ClearDissablers()
    {
        dissablers.Clear();
    }
}
