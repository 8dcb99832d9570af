// Stand-in for UnityEngine.Physics (Unity engine): gravity, queries against collider shapes, IgnoreCollision.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        // Every layer except 2 "Ignore Raycast".
        public const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Collider pairs (by instance id, smaller first) that never collide or trigger.
        private static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) s_Ignored.Add(Key(collider1, collider2));
            else s_Ignored.Remove(Key(collider1, collider2));
        }

        internal static bool IsIgnored(Collider a, Collider b) => s_Ignored.Contains(Key(a, b));

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // Enabled colliders on active objects.
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive) live.Add(c);
            }
            return live;
        }

        internal static bool IsUnder(Transform t, Transform root)
        {
            for (Transform x = t; x != null; x = x.parent)
            {
                if (x == root) return true;
            }
            return false;
        }

        // ---- Raycast: the nearest hit; a collider the ray starts inside is not hit. ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // ---- SphereCast: the nearest collider the moving sphere touches; ones it starts in are skipped. ----

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // All colliders the moving sphere touches, nearest first; ones it starts in come first with distance 0
        // and point zero, as Unity reports them.
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        // Colliders touching or inside the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, queryTriggerInteraction)) continue;
                if ((c.ClosestPoint(position) - position).magnitude <= radius) found.Add(c);
            }
            return found.ToArray();
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            // UseGlobal behaves as Unity's default setting: triggers are hit.
            return !(c.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        private static bool CastFirst(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction query, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            List<RaycastHit> hits = CastAll(origin, direction, radius, maxDistance, layerMask, query, false);
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            return true;
        }

        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction query, bool keepStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, query)) continue;
                if (keepStartOverlaps && (c.ClosestPoint(origin) - origin).magnitude <= radius)
                {
                    hits.Add(new RaycastHit { m_Collider = c, point = Vector3.zero, normal = -dir, distance = 0f });
                    continue;
                }
                if (!c.Cast(origin, dir, radius, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                Vector3 center = origin + dir * distance;
                Vector3 point = radius > 0f ? c.ClosestPoint(center) : center;
                hits.Add(new RaycastHit { m_Collider = c, point = point, normal = normal, distance = distance });
            }
            // Unity's SphereCastAll promises no order for its results, so code that works here
            // because hits come nearest first may get them in another order in Unity.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
    }
}
