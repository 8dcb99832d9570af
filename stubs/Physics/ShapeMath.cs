// Stand-in helper for the plain physics (no Unity counterpart): box / sphere / capsule geometry for queries.
using System;

namespace UnityEngine
{
    internal static class ShapeMath
    {
        // Ray (or sphere of `radius`) against an oriented box: center c, unit axes u0..u2, half sizes h.
        internal static bool CastBox(Vector3 origin, Vector3 dir, float radius, Vector3 c, Vector3 u0, Vector3 u1, Vector3 u2,
            Vector3 h, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = origin - c;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                Vector3 u = i == 0 ? u0 : (i == 1 ? u1 : u2);
                float e = h[i] + radius;
                float po = Vector3.Dot(o, u), pd = Vector3.Dot(dir, u);
                if (Math.Abs(pd) < 1e-8f)
                {
                    if (Math.Abs(po) > e) return false;
                    continue;
                }
                float t1 = (-e - po) / pd, t2 = (e - po) / pd;
                Vector3 n = -u;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n = u; }
                if (t1 > tMin) { tMin = t1; normal = n; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMin < 0f) return false; // starts inside (or the box is behind)
            distance = tMin;
            return true;
        }

        internal static Vector3 ClosestOnBox(Vector3 p, Vector3 c, Vector3 u0, Vector3 u1, Vector3 u2, Vector3 h)
        {
            Vector3 d = p - c;
            return c + u0 * Mathf.Clamp(Vector3.Dot(d, u0), -h.x, h.x)
                     + u1 * Mathf.Clamp(Vector3.Dot(d, u1), -h.y, h.y)
                     + u2 * Mathf.Clamp(Vector3.Dot(d, u2), -h.z, h.z);
        }

        internal static Bounds BoxBounds(Vector3 c, Vector3 u0, Vector3 u1, Vector3 u2, Vector3 h)
        {
            Vector3 ext = new Vector3(
                Math.Abs(u0.x) * h.x + Math.Abs(u1.x) * h.y + Math.Abs(u2.x) * h.z,
                Math.Abs(u0.y) * h.x + Math.Abs(u1.y) * h.y + Math.Abs(u2.y) * h.z,
                Math.Abs(u0.z) * h.x + Math.Abs(u1.z) * h.y + Math.Abs(u2.z) * h.z);
            return new Bounds(c, ext * 2f);
        }

        internal static bool CastSphere(Vector3 origin, Vector3 dir, float radius, Vector3 c, float r, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float rr = r + radius;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir);
            float cc = Vector3.Dot(m, m) - rr * rr;
            if (cc <= 0f || b > 0f) return false; // starts inside, or moves away
            float disc = b * b - cc;
            if (disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - c).normalized;
            return true;
        }

        internal static Vector3 ClosestOnSphere(Vector3 p, Vector3 c, float r)
        {
            Vector3 d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        internal static bool CastCapsule(Vector3 origin, Vector3 dir, float radius, Vector3 p0, Vector3 p1, float r, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            float rr = r + radius;
            if ((origin - ClosestOnSegment(origin, p0, p1)).magnitude <= rr) return false; // starts inside

            if (CastSphere(origin, dir, radius, p0, r, out float t0, out Vector3 n0)) { distance = t0; normal = n0; }
            if (CastSphere(origin, dir, radius, p1, r, out float t1, out Vector3 n1) && t1 < distance) { distance = t1; normal = n1; }

            Vector3 ab = p1 - p0;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 a = ab / len;
                Vector3 w = origin - p0;
                Vector3 dp = dir - a * Vector3.Dot(dir, a);
                Vector3 wp = w - a * Vector3.Dot(w, a);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(wp, dp), C = Vector3.Dot(wp, wp) - rr * rr;
                float disc = B * B - 4f * A * C;
                if (A > 1e-10f && disc >= 0f)
                {
                    float t = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                    float s = Vector3.Dot(w + dir * t, a);
                    if (t >= 0f && s >= 0f && s <= len && t < distance)
                    {
                        distance = t;
                        normal = (origin + dir * t - (p0 + a * s)).normalized;
                    }
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        internal static Vector3 ClosestOnCapsule(Vector3 p, Vector3 p0, Vector3 p1, float r)
        {
            Vector3 q = ClosestOnSegment(p, p0, p1);
            Vector3 d = p - q;
            return d.magnitude <= r ? p : q + d.normalized * r;
        }

        internal static Bounds CapsuleBounds(Vector3 p0, Vector3 p1, float r)
        {
            Bounds b = new Bounds();
            b.SetMinMax(Vector3.Min(p0, p1) - Vector3.one * r, Vector3.Max(p0, p1) + Vector3.one * r);
            return b;
        }

        // Capsule of a transform: local center, radius, height and axis index (0 X, 1 Y, 2 Z) into a world segment.
        internal static void CapsuleOf(Transform t, Vector3 center, float radius, float height, int direction,
            out Vector3 p0, out Vector3 p1, out float r)
        {
            Vector3 s = t.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            int axis = Mathf.Clamp(direction, 0, 2);
            float other = axis == 0 ? Math.Max(s.y, s.z) : (axis == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y));
            r = radius * other;
            float half = Math.Max(height * s[axis] * 0.5f, r);
            Vector3 local = axis == 0 ? Vector3.right : (axis == 1 ? Vector3.up : Vector3.forward);
            Vector3 a = t.rotation * local;
            Vector3 c = t.TransformPoint(center);
            p0 = c - a * (half - r);
            p1 = c + a * (half - r);
        }
    }
}
