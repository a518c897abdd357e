using UnityEngine;

/// <summary>
/// An area along one side of the hero in which it looks for what it touches.
/// </summary>
public class ColliderBorderArea : MonoBehaviour
{
    public Vector2 size;

    /// <summary>
    /// The area, centred on this object's position.
    /// </summary>
    public Rect GetRect()
    {
        Vector3 center = transform.position;

        return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
    }
}
