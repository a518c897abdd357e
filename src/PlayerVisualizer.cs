/*
 * Draws editor gizmos for the player. Each of the four probe rectangles is drawn red, faint unless
 * that side reports contact. An optional yellow jump arc samples a ballistic curve at
 * fixed-timestep intervals until it hits geometry or exceeds maxTimeDrawJumpArc.
 * PlayerController's OnDrawGizmos supplies every value.
 */
using UnityEngine;

public class PlayerVisualizer : MonoBehaviour
{
    const float NOT_ACTIVATED_ALPHA = 0.1f;
    const float ACTIVATED_ALPHA = 0.7f;

    [SerializeField]
    private bool showJumpArc = false;

    private Vector2 upperLeft;

    private Vector2 upperRight;

    private Vector2 lowerLeft;

    private Vector2 lowerRight;

    /// <summary>
    /// Simulated flight time in seconds; with fixedDeltaTime 0.02, the default 10 allows up to 500
    /// segments.
    /// </summary>
    public float maxTimeDrawJumpArc = 10.0f;

    public void Visualize(
        bool grounded, 
        bool hasSideCollision, 
        ColliderBorderArea colliderBorderLeft, 
        ColliderBorderArea colliderBorderRight, 
        ColliderBorderArea colliderBorderUp, 
        ColliderBorderArea colliderBorderDown,
        float constantForce,
        float currentSpeedMultiplier,
        float jumpForce,
        LayerMask ignoreLayers
    )
    {
        DrawArea(colliderBorderDown, grounded);
        DrawArea(colliderBorderLeft, hasSideCollision);
        DrawArea(colliderBorderRight, hasSideCollision);
        DrawArea(colliderBorderUp, false);

        DrawJumpArc(transform.position, constantForce, currentSpeedMultiplier, jumpForce, ignoreLayers);
    }

    /// <summary>
    /// Outlines the area from its corners, stronger while that side touches something.
    /// </summary>
    private void DrawArea(ColliderBorderArea area, bool activated)
    {
        Rect rect = area.GetRect();

        upperLeft = new Vector2(rect.min.x, rect.max.y);
        upperRight = rect.max;
        lowerLeft = rect.min;
        lowerRight = new Vector2(rect.max.x, rect.min.y);

        Gizmos.color = new Color(1, 0, 0, activated ? ACTIVATED_ALPHA : NOT_ACTIVATED_ALPHA);

        Gizmos.DrawLine(upperLeft, upperRight);
        Gizmos.DrawLine(upperRight, lowerRight);
        Gizmos.DrawLine(lowerRight, lowerLeft);
        Gizmos.DrawLine(lowerLeft, upperLeft);
    }

    /// <summary>
    /// Starts from run speed horizontally and treats jumpForce as the vertical start speed. That
    /// matches the jump impulse only on a body of mass 1.
    /// </summary>
    private void DrawJumpArc(Vector2 startPos, float constantForce, float currentSpeedMultiplier, float jumpForce, LayerMask ignoreLayers)
    {
        if (showJumpArc == false)
            return;

        Gizmos.color = Color.yellow;

        Vector2 startVelocity = new Vector2(constantForce * currentSpeedMultiplier, jumpForce);
        Vector2 previous = startPos;

        RaycastHit2D hit;
        int ignore = ignoreLayers.value;
        ignore = ~ignore;   // flip to get what we are interested in, not what we need to ignore
        
        int step = 1;

        while (true)
        {
            float time = Time.fixedDeltaTime * step;

            if (time > maxTimeDrawJumpArc)
                break;

            Vector2 next = PlotTrajectoryAtTime(startPos, startVelocity, time);

            // Each segment is linecast against every layer outside ignoreLayers; the first hit
            // gets a sphere and ends the arc.
            if ((hit = Physics2D.Linecast(previous, next, ignore)))
            {
                Gizmos.DrawSphere(hit.point, 0.2f);

                break;
            }
            else
            {
                Gizmos.DrawLine(previous, next);
                previous = next;
            }

            step++;
        }

    }

    /// <summary>
    /// Position p0 + v·t + ½·g·gravityScale·t²: from v (8, 10), g -9.81, scale 1 and t 1, the
    /// offset is (8, 5.095). Needs a Rigidbody2D on this object.
    /// </summary>
    public Vector2 PlotTrajectoryAtTime(Vector2 start, Vector2 startVelocity, float time)
    {
        return start + startVelocity * time + Physics2D.gravity * GetComponent<Rigidbody2D>().gravityScale * time * time * 0.5f;
    }
}
