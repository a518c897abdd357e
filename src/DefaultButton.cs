using System;
using RenvaTra.MultiTouch;
using UnityEngine;

/// <summary>
/// A button pressed by mouse or finger. The engine's OnMouseDown raises onPressed, and
/// OnMouseUpAsButton, a release over the button, raises onReleaseInside.
/// </summary>
public class DefaultButton : MonoBehaviour
{
    public Action<FingerSession> onPressed;
    public Action<FingerSession> onReleaseInside;

    void OnMouseDown()
    {
        if (onPressed != null)
            onPressed(new FingerSession { phase = TouchPhase.Began });
    }

    void OnMouseUpAsButton()
    {
        if (onReleaseInside != null)
            onReleaseInside(new FingerSession { phase = TouchPhase.Ended });
    }
}
