using UnityEngine;

/// <summary>
/// Draws an arrow with Gizmos: a line from pos along direction, and two head lines back from its
/// tip, each turned by arrowHeadAngle degrees.
/// </summary>
public static class DrawArrow
{
    public static void ForGizmo(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength, float arrowHeadAngle)
    {
        Gizmos.color = color;

        Vector3 tip = pos + direction;
        Gizmos.DrawLine(pos, tip);

        Vector3 back = -direction.normalized * arrowHeadLength;
        Gizmos.DrawLine(tip, tip + Turn(back, arrowHeadAngle));
        Gizmos.DrawLine(tip, tip + Turn(back, -arrowHeadAngle));
    }

    // Turns the vector about the z axis.
    private static Vector3 Turn(Vector3 vector, float degrees)
    {
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);

        return new Vector3(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos, vector.z);
    }
}
