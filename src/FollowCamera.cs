using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the camera over the middle of its targets, at its own depth.
/// </summary>
public class FollowCamera : MonoBehaviour
{
    public List<Transform> targets = new List<Transform>();

    public void RemoveTarget(Transform target)
    {
        targets.Remove(target);
    }

    void LateUpdate()
    {
        if (targets.Count == 0)
            return;

        Vector3 middle = Vector3.zero;
        foreach (Transform target in targets)
        {
            middle += target.position;
        }
        middle = middle / targets.Count;

        transform.position = new Vector3(middle.x, middle.y, transform.position.z);
    }
}
