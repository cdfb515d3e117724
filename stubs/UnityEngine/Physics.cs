// Stand-in of the Unity engine (not the engine): box colliders in world space, triggers and raycasts; no physics solver.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The world-space bounds of the box.
        internal Bounds WorldBounds()
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = min * -1;
            for (int corner = 0; corner < 8; corner++)
            {
                var offset = new Vector3((corner & 1) - 0.5f, (corner >> 1 & 1) - 0.5f, (corner >> 2 & 1) - 0.5f);
                Vector3 p = transform.TransformPoint(center + Vector3.Scale(size, offset));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) / 2, max - min);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        internal static readonly HashSet<(BoxCollider, BoxCollider)> overlaps = new HashSet<(BoxCollider, BoxCollider)>();

        internal static List<(BoxCollider box, Bounds bounds)> Boxes()
        {
            return SceneManager.Live().SelectMany(g => g.GetComponents<BoxCollider>()).Select(b => (b, b.WorldBounds())).ToList();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(Boxes(), origin, direction, out hitInfo, maxDistance);
        }

        // The nearest box along the ray within the distance; boxes holding the origin are skipped.
        internal static bool Cast(List<(BoxCollider box, Bounds bounds)> boxes, Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach ((BoxCollider box, Bounds bounds) in boxes)
            {
                Vector3 min = bounds.min, max = bounds.max;
                float near = 0, far = maxDistance;
                bool inside = Slab(origin.x, d.x, min.x, max.x, ref near, ref far)
                    & Slab(origin.y, d.y, min.y, max.y, ref near, ref far)
                    & Slab(origin.z, d.z, min.z, max.z, ref near, ref far);
                if (!inside && near <= far && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = near, collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        // Narrows [near, far] to where the ray is between min and max on one axis; true when the origin is.
        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-8f)
            {
                far = origin < min || origin > max ? -1 : far;
            }
            else
            {
                float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return origin > min && origin < max;
        }

        // A trigger whose box starts or stops overlapping another box gets OnTriggerEnter / OnTriggerExit(other).
        internal static void SendTriggers()
        {
            List<(BoxCollider box, Bounds bounds)> boxes = Boxes();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach ((BoxCollider trigger, Bounds a) in boxes.Where(b => b.box.isTrigger))
            {
                foreach ((BoxCollider other, Bounds b) in boxes)
                {
                    if (other != trigger && a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z)
                    {
                        now.Add((trigger, other));
                    }
                }
            }
            foreach ((BoxCollider trigger, BoxCollider other) in now.Where(pair => !overlaps.Contains(pair)).ToList())
            {
                Send(trigger, "OnTriggerEnter", other);
            }
            foreach ((BoxCollider trigger, BoxCollider other) in overlaps.Where(pair => !now.Contains(pair) && pair.Item1 && pair.Item2).ToList())
            {
                Send(trigger, "OnTriggerExit", other);
            }
            overlaps.Clear();
            overlaps.UnionWith(now);
        }

        static void Send(BoxCollider trigger, string message, Collider other)
        {
            foreach (MonoBehaviour behaviour in trigger.gameObject.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled))
            {
                SceneManager.Call(behaviour, message, other);
            }
        }
    }
}
