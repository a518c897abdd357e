using System;
using UnityEngine;

public class View : MonoBehaviour
{
    /// <summary>
    /// Hides the view, then calls onDone.
    /// </summary>
    public void TransitionOut(Action onDone)
    {
        gameObject.SetActive(false);
        onDone();
    }
}
