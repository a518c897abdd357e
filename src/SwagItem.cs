/*
 * An item asset with an equipped flag held only at runtime.
 */
using System;
using UnityEngine;

public class SwagItem : ScriptableObject
{
    [NonSerialized]
    public bool equipped;
}
