// Stand-in for the Unity engine's 2D physics: axis-aligned boxes only. Each Simulate step moves
// the bodies by their velocity and pushes a non-kinematic box out of the boxes it overlaps. Not the
// engine's physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1;
        public float mass = 1;

        /// <summary>An impulse changes the velocity by force/mass; a force by that over one physics step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal Rect bounds
        {
            get
            {
                Vector3 center = transform.TransformPoint(offset);
                Vector3 scale = transform.lossyScale;
                float width = size.x * Mathf.Abs(scale.x);
                float height = size.y * Mathf.Abs(scale.y);
                return new Rect(center.x - width / 2, center.y - height / 2, width, height);
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>The enabled boxes of active objects on the layers of the mask.</summary>
        private static IEnumerable<BoxCollider2D> Boxes(int layerMask)
        {
            return Object.FindObjectsOfType<BoxCollider2D>().Where(box => box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0);
        }

        /// <summary>How deep two rectangles overlap on each axis; they overlap when both are positive.</summary>
        private static Vector2 Overlap(Rect a, Rect b)
        {
            return new Vector2(Math.Min(a.max.x, b.max.x) - Math.Max(a.x, b.x), Math.Min(a.max.y, b.max.y) - Math.Max(a.y, b.y));
        }

        /// <summary>
        /// Only box colliders are tested, so a PolygonCollider2D is never put into the results,
        /// unlike Unity, which tests every kind of 2D collider on the mask.
        /// </summary>
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask)
        {
            Rect area = new Rect(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y), Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y));
            int count = 0;
            foreach (BoxCollider2D box in Boxes(layerMask))
            {
                Vector2 depth = Overlap(area, box.bounds);
                if (count < results.Length && depth.x > 0 && depth.y > 0)
                {
                    results[count++] = box;
                }
            }
            return count;
        }

        /// <summary>The nearest box that the segment from start to end meets, with the point where it enters.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            // Only collider and point are set, while Unity's RaycastHit2D also reports the
            // distance, fraction and surface normal of the hit, which this struct lacks.
            RaycastHit2D nearest = new RaycastHit2D();
            float nearestDistance = float.MaxValue;
            Vector2 delta = end - start;
            foreach (BoxCollider2D box in Boxes(layerMask))
            {
                Rect rect = box.bounds;
                float enter = 0;
                float exit = 1;
                if (Clip(start.x, delta.x, rect.x, rect.max.x, ref enter, ref exit) && Clip(start.y, delta.y, rect.y, rect.max.y, ref enter, ref exit) && enter < nearestDistance)
                {
                    nearestDistance = enter;
                    nearest.collider = box;
                    nearest.point = start + delta * enter;
                }
            }
            return nearest;
        }

        private static bool Clip(float start, float delta, float min, float max, ref float enter, ref float exit)
        {
            if (delta == 0)
            {
                return start >= min && start <= max;
            }
            float first = (min - start) / delta;
            float second = (max - start) / delta;
            enter = Math.Max(enter, Math.Min(first, second));
            exit = Math.Min(exit, Math.Max(first, second));
            return enter <= exit;
        }

        /// <summary>
        /// An overlap is settled only by moving the dynamic body out and zeroing one axis of its
        /// velocity, with no mass, material or collision messages involved, unlike Unity, whose
        /// solver weighs them and sends collision messages to scripts.
        /// </summary>
        public static void Simulate(float step)
        {
            Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic)
                {
                    body.velocity += gravity * body.gravityScale * step;
                }
                body.transform.position = body.transform.position + (Vector3)(body.velocity * step);
            }

            foreach (Rigidbody2D body in bodies.Where(x => !x.isKinematic))
            {
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                if (own == null || !own.enabled)
                {
                    continue;
                }
                foreach (BoxCollider2D other in Boxes(~0).Where(x => x.gameObject != body.gameObject))
                {
                    Rect a = own.bounds;
                    Rect b = other.bounds;
                    Vector2 depth = Overlap(a, b);
                    if (depth.x <= 0 || depth.y <= 0)
                    {
                        continue;
                    }
                    // Out along the shallower axis, away from the other box's centre.
                    Vector2 velocity = body.velocity;
                    Vector3 push = Vector3.zero;
                    if (depth.x < depth.y)
                    {
                        push.x = a.x + a.width / 2 < b.x + b.width / 2 ? -depth.x : depth.x;
                        velocity.x = 0;
                    }
                    else
                    {
                        push.y = a.y + a.height / 2 < b.y + b.height / 2 ? -depth.y : depth.y;
                        velocity.y = 0;
                    }
                    body.transform.position = body.transform.position + push;
                    body.velocity = velocity;
                }
            }
        }
    }
}
