// Stand-in of the Unity engine (not the engine): box colliders as their transforms place and turn them, triggers
// by the turned boxes' overlap, raycasts by the boxes' world-axis bounds; no physics solver.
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

        // The world-space corners of the box: bit 0 of the index is its x side, bit 1 its y side, bit 2 its z side.
        internal Vector3[] Corners()
        {
            var corners = new Vector3[8];
            for (int corner = 0; corner < 8; corner++)
            {
                var offset = new Vector3((corner & 1) - 0.5f, (corner >> 1 & 1) - 0.5f, (corner >> 2 & 1) - 0.5f);
                corners[corner] = transform.TransformPoint(center + Vector3.Scale(size, offset));
            }
            return corners;
        }

        // The world-space bounds of the box.
        internal Bounds WorldBounds()
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = min * -1;
            foreach (Vector3 p in Corners())
            {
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

        static IEnumerable<BoxCollider> Colliders()
        {
            return SceneManager.Live().SelectMany(g => g.GetComponents<BoxCollider>());
        }

        internal static List<(BoxCollider box, Bounds bounds)> Boxes()
        {
            return Colliders().Select(b => (b, b.WorldBounds())).ToList();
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
            List<(BoxCollider box, Vector3[] corners)> boxes = Colliders().Select(b => (b, b.Corners())).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach ((BoxCollider trigger, Vector3[] a) in boxes.Where(b => b.box.isTrigger))
            {
                foreach ((BoxCollider other, Vector3[] b) in boxes)
                {
                    if (other != trigger && Overlap(a, b))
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

        // Two boxes overlap unless their corners fall apart along one of the separating axes: the faces'
        // normals of either box and the crosses of their edges.
        static bool Overlap(Vector3[] a, Vector3[] b)
        {
            Vector3[] edgesA = { a[1] - a[0], a[2] - a[0], a[4] - a[0] }, edgesB = { b[1] - b[0], b[2] - b[0], b[4] - b[0] };
            var axes = new List<Vector3>();
            foreach (Vector3[] edges in new[] { edgesA, edgesB })
            {
                axes.Add(Vector3.Cross(edges[1], edges[2]));
                axes.Add(Vector3.Cross(edges[2], edges[0]));
                axes.Add(Vector3.Cross(edges[0], edges[1]));
            }
            axes.AddRange(edgesA.SelectMany(e => edgesB.Select(f => Vector3.Cross(e, f))));
            foreach (Vector3 axis in axes.Select(x => x.normalized).Where(x => x != Vector3.zero))
            {
                float[] onA = a.Select(p => Dot(p, axis)).ToArray(), onB = b.Select(p => Dot(p, axis)).ToArray();
                if (onA.Max() < onB.Min() - 1e-4f || onB.Max() < onA.Min() - 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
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
