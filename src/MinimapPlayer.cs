using UnityEngine;

/// <summary>
/// The hero's mark on the minimap.
/// </summary>
public class MinimapPlayer : MonoBehaviour
{
    public enum State
    {
        Idle,
        Run,
        Die
    }

    public State state { get; private set; }

    public void SetState(State state)
    {
        this.state = state;
    }
}
