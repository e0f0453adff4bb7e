// Stand-in for the Unity engine: Physics2D queries, tested against the world bounds of the enabled
// 2D colliders on active objects (no simulation runs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;

        static IEnumerable<Collider2D> colliders(int layerMask)
        {
            foreach (Object o in Engine.findObjects(typeof(Collider2D)))
            {
                Collider2D c = (Collider2D)o;
                if (!c.isActiveAndEnabled) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                yield return c;
            }
        }

        // Slab test of a ray against a box: entry distance and normal.
        static bool rayBox(Vector2 o, Vector2 d, Bounds b, float maxDistance, out float dist, out Vector2 normal)
        {
            // tmin starts at 0, so a ray that starts inside a box hits it at distance 0; this stub
            // has no queriesStartInColliders switch to turn that off as Unity has.
            float tmin = 0f, tmax = maxDistance;
            normal = Vector2.zero;
            Vector2 mn = b.min, mx = b.max;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis];
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < mn[axis] || oa > mx[axis]) { dist = 0f; return false; }
                    continue;
                }
                float t1 = (mn[axis] - oa) / da, t2 = (mx[axis] - oa) / da;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = Vector2.zero;
                    normal[axis] = sign;
                }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) { dist = 0f; return false; }
            }
            dist = tmin;
            return true;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance, DefaultRaycastLayers); }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) return hits.ToArray();
            foreach (Collider2D c in colliders(layerMask))
            {
                float t;
                Vector2 n;
                if (!rayBox(origin, d, c.bounds, distance, out t, out n)) continue;
                RaycastHit2D h = new RaycastHit2D();
                h.hitCollider = c;
                h.distance = t;
                h.point = origin + d * t;
                h.normal = n == Vector2.zero ? -d : n;
                h.fraction = float.IsInfinity(distance) ? 0f : t / distance;
                h.centroid = h.point;
                hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (Collider2D c in colliders(layerMask))
                if (c.OverlapPoint(point)) return c;
            return null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in colliders(layerMask))
                if (c.OverlapPoint(point)) list.Add(c);
            return list.ToArray();
        }
    }
}
