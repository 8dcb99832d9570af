// Stand-in for Unity's physics simulation step (Unity engine): integrate bodies, push them out, send contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        // Solid shapes closer than this count as touching (Unity's default contact offset).
        private const float ContactOffset = 0.01f;

        // A touching or overlapping collider pair; normal points from b toward a.
        private class Pair
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 normal, point;
            public Vector3 relativeVelocity; // b's velocity minus a's, before the push-out
            public Vector3 impulse;          // impulse given to a
        }

        // Set when a pass of the step moved a body.
        private static bool s_Pushed;

        // Pairs in contact after the last step, by collider instance ids.
        private static Dictionary<(int, int), Pair> s_Contacts = new Dictionary<(int, int), Pair>();

        // Clears ignore pairs and contact state and restores gravity (called by StandIn.Reset).
        internal static void ResetState()
        {
            s_Ignored.Clear();
            s_Contacts = new Dictionary<(int, int), Pair>();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        // One fixed step, called by the player loop after FixedUpdate.
        public static void Simulate(float step)
        {
            if (step <= 0f) return;

            Dictionary<Rigidbody, Vector3> before = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body == null) continue;
                body.Integrate(step);
                before[body] = body.velocity;
            }

            List<Collider> colliders = LiveColliders();
            int n = colliders.Count;
            Rigidbody[] attached = new Rigidbody[n];
            Bounds[] bounds = new Bounds[n];
            for (int i = 0; i < n; i++)
            {
                attached[i] = colliders[i].attachedRigidbody;
                bounds[i] = colliders[i].bounds;
            }

            // A few passes so stacked bodies settle; a pair met again adds up its impulse.
            Dictionary<(int, int), Pair> current = new Dictionary<(int, int), Pair>();
            for (int pass = 0; pass < 4; pass++)
            {
                s_Pushed = false;
                for (int i = 0; i < n; i++)
                {
                    for (int j = i + 1; j < n; j++)
                    {
                        Pair pair = Touch(colliders, attached, bounds, i, j, before);
                        if (pair == null) continue;
                        if (current.TryGetValue(Key(pair.a, pair.b), out Pair seen)) pair.impulse += seen.impulse;
                        current[Key(pair.a, pair.b)] = pair;
                    }
                }
                if (!s_Pushed) break;
            }

            // Enter / Stay for pairs touching now, Exit for pairs that stopped.
            List<(GameObject target, string method, object arg)> messages = new List<(GameObject, string, object)>();
            foreach (KeyValuePair<(int, int), Pair> entry in current)
            {
                if (s_Contacts.TryGetValue(entry.Key, out Pair old))
                {
                    if (old.trigger == entry.Value.trigger)
                    {
                        AddMessages(messages, entry.Value, "Stay");
                        continue;
                    }
                    AddMessages(messages, old, "Exit");
                }
                AddMessages(messages, entry.Value, "Enter");
            }
            foreach (KeyValuePair<(int, int), Pair> entry in s_Contacts)
            {
                if (!current.ContainsKey(entry.Key)) AddMessages(messages, entry.Value, "Exit");
            }
            s_Contacts = current;

            foreach ((GameObject target, string method, object arg) in messages)
            {
                if (target != null && target.activeInHierarchy)
                    target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Checks colliders i and j; pushes a dynamic body out of a solid collider; returns the pair if they touch.
        private static Pair Touch(List<Collider> colliders, Rigidbody[] attached, Bounds[] bounds, int i, int j,
            Dictionary<Rigidbody, Vector3> before)
        {
            Collider a = colliders[i], b = colliders[j];
            Rigidbody ra = attached[i], rb = attached[j];
            if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) return null;
            if (ra != null && ra == rb) return null;
            if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) return null;
            if (IsIgnored(a, b)) return null;

            if (a.isTrigger || b.isTrigger)
            {
                if (!bounds[i].Intersects(bounds[j])) return null;
                return new Pair { a = a, b = b, trigger = true };
            }

            bool dynA = ra != null && ra.IsDynamic, dynB = rb != null && rb.IsDynamic;
            if (!dynA && !dynB) return null;
            if (!ShapeContact(a, b, bounds[i], bounds[j], out Vector3 normal, out float depth)) return null;

            Vector3 vA = ra != null && before.TryGetValue(ra, out Vector3 va) ? va : Vector3.zero;
            Vector3 vB = rb != null && before.TryGetValue(rb, out Vector3 vb) ? vb : Vector3.zero;
            Vector3 impulse = Vector3.zero;

            if (depth > 1e-5f)
            {
                s_Pushed = true;
                // Push apart along the normal; two dynamic bodies share it by mass.
                float shareA = dynA && dynB ? rb.mass / (ra.mass + rb.mass) : (dynA ? 1f : 0f);
                if (dynA) ra.transform.position += normal * (depth * shareA);
                if (dynB) rb.transform.position -= normal * (depth * (1f - shareA));

                // Remove the velocity going into each other (a fully inelastic hit along the normal).
                Vector3 curA = ra != null ? ra.velocity : Vector3.zero;
                Vector3 curB = rb != null ? rb.velocity : Vector3.zero;
                float approach = Vector3.Dot(curA - curB, normal);
                if (approach < 0f)
                {
                    float impulseSize = dynA && dynB ? -approach * ra.mass * rb.mass / (ra.mass + rb.mass)
                        : -approach * (dynA ? ra.mass : rb.mass);
                    if (dynA) ra.velocity += normal * (impulseSize / ra.mass);
                    if (dynB) rb.velocity -= normal * (impulseSize / rb.mass);
                    impulse = normal * impulseSize;
                }

                for (int k = 0; k < colliders.Count; k++)
                {
                    if (attached[k] != null && ((dynA && attached[k] == ra) || (dynB && attached[k] == rb)))
                        bounds[k] = colliders[k].bounds;
                }
            }

            return new Pair
            {
                a = a, b = b, trigger = false, normal = normal,
                point = ContactPointOf(bounds[i], bounds[j], normal),
                relativeVelocity = vB - vA, impulse = impulse
            };
        }

        // As Contact, but a capsule against another shape's box goes by the capsule's rounded surface, so it
        // rides over a low edge as in Unity; other pairs (and a capsule whose core is inside the box) by boxes.
        private static bool ShapeContact(Collider a, Collider b, Bounds ba, Bounds bb, out Vector3 normal, out float depth)
        {
            if (a is CapsuleCollider ca && !(b is CapsuleCollider) && CapsuleContact(ca, bb, out normal, out depth)) return depth > -ContactOffset;
            if (b is CapsuleCollider cb && !(a is CapsuleCollider) && CapsuleContact(cb, ba, out normal, out depth))
            {
                normal = -normal;
                return depth > -ContactOffset;
            }
            return Contact(ba, bb, ContactOffset, out normal, out depth);
        }

        // Nearest points of the capsule's core segment and the box (by alternating projections): the normal
        // from the box toward the capsule and how deep the capsule reaches in. False when the core is inside.
        private static bool CapsuleContact(CapsuleCollider c, Bounds box, out Vector3 normal, out float depth)
        {
            ShapeMath.CapsuleOf(c.transform, c.center, c.radius, c.height, c.direction, out Vector3 p0, out Vector3 p1, out float r);
            Vector3 p = ShapeMath.ClosestOnSegment(box.center, p0, p1);
            for (int k = 0; k < 4; k++) p = ShapeMath.ClosestOnSegment(box.ClosestPoint(p), p0, p1);
            Vector3 gap = p - box.ClosestPoint(p);
            float dist = gap.magnitude;
            normal = dist > 1e-5f ? gap / dist : Vector3.zero;
            depth = r - dist;
            return dist > 1e-5f;
        }

        // Axis-aligned boxes a and b within `margin` of each other: the shortest way to move a out of b
        // (normal) and how far (depth; zero or less when only touching).
        internal static bool Contact(Bounds a, Bounds b, float margin, out Vector3 normal, out float depth)
        {
            normal = Vector3.zero;
            depth = float.MaxValue;
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            for (int k = 0; k < 3; k++)
            {
                float overlap = Math.Min(amax[k], bmax[k]) - Math.Max(amin[k], bmin[k]);
                if (overlap < -margin) return false;
                float up = bmax[k] - amin[k], down = amax[k] - bmin[k];
                float d = Math.Min(up, down);
                if (d < depth)
                {
                    depth = d;
                    Vector3 axis = Vector3.zero;
                    axis[k] = up <= down ? 1f : -1f;
                    normal = axis;
                }
            }
            return true;
        }

        // Middle of the boxes' shared region, on b's face.
        private static Vector3 ContactPointOf(Bounds a, Bounds b, Vector3 normal)
        {
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            Vector3 p = (lo + hi) * 0.5f;
            for (int k = 0; k < 3; k++)
            {
                if (normal[k] > 0f) p[k] = b.max[k];
                else if (normal[k] < 0f) p[k] = b.min[k];
            }
            return p;
        }

        // Messages of one pair to both sides: each collider's object and its rigidbody's object.
        private static void AddMessages(List<(GameObject, string, object)> messages, Pair p, string phase)
        {
            // As Unity: a collider destroyed, disabled or deactivated while touching gets no Exit, nor does its partner.
            if (!p.a.IsLive || !p.b.IsLive) return;
            if (p.trigger)
            {
                AddReceivers(messages, p.a, "OnTrigger" + phase, p.b);
                AddReceivers(messages, p.b, "OnTrigger" + phase, p.a);
                return;
            }
            bool exit = phase == "Exit";
            ContactPoint[] forA = exit ? new ContactPoint[0] : new[] { new ContactPoint(p.point, p.normal, p.a, p.b) };
            ContactPoint[] forB = exit ? new ContactPoint[0] : new[] { new ContactPoint(p.point, -p.normal, p.b, p.a) };
            AddReceivers(messages, p.a, "OnCollision" + phase, new Collision(p.b, p.relativeVelocity, p.impulse, forA));
            AddReceivers(messages, p.b, "OnCollision" + phase, new Collision(p.a, -p.relativeVelocity, -p.impulse, forB));
        }

        private static void AddReceivers(List<(GameObject, string, object)> messages, Collider self, string method, object arg)
        {
            GameObject own = self.gameObject;
            messages.Add((own, method, arg));
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != own) messages.Add((body.gameObject, method, arg));
        }
    }
}
