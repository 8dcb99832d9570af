// Stand-in for UnityEngine.CharacterController (Unity engine): an upright capsule that Move slides out of colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;

        [NonSerialized] private CollisionFlags m_Flags;
        [NonSerialized] private Vector3 m_Velocity;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        // Touched something below during the last Move.
        public bool isGrounded => (m_Flags & CollisionFlags.Below) != 0;

        // Actual motion of the last Move per second.
        public Vector3 velocity => m_Velocity;

        // Moves by `motion` in small parts; after each part it is pushed out of every solid collider along
        // the shortest way. Each collider touched gets one OnControllerColliderHit to this object.
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 start = t.position;
            CollisionFlags flags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            List<Collider> touched = new List<Collider>();

            List<Collider> solids = new List<Collider>();
            foreach (Collider c in Physics.LiveColliders())
            {
                if (c.isTrigger || c == this || Physics.IsUnder(c.transform, t) || Physics.IsIgnored(this, c)) continue;
                solids.Add(c);
            }

            GetCapsule(out _, out _, out float r);
            float partLength = Math.Max(r * 0.5f, 0.01f);
            int parts = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / partLength), 1, 100);
            for (int i = 0; i < parts; i++)
            {
                t.position += motion / parts;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (Collider c in solids)
                    {
                        // Overlap is tested between two world-aligned boxes, this controller's
                        // bounds and the other collider's bounds, rather than the capsule against
                        // the real shape as in Unity, and there is no skin width, step offset or
                        // slope limit.
                        if (!Physics.Contact(bounds, c.bounds, 0f, out Vector3 normal, out float depth) || depth <= 0f) continue;
                        t.position += normal * depth;
                        pushed = true;
                        if (normal.y > 0.7f) flags |= CollisionFlags.Below;
                        else if (normal.y < -0.7f) flags |= CollisionFlags.Above;
                        else flags |= CollisionFlags.Sides;
                        if (!touched.Contains(c))
                        {
                            touched.Add(c);
                            // moveLength is the length of the whole requested motion here, while
                            // Unity gives how far the controller travelled before this hit.
                            hits.Add(new ControllerColliderHit(this, c, c.ClosestPoint(bounds.center), normal,
                                motion.normalized, motion.magnitude));
                        }
                    }
                    if (!pushed) break;
                }
            }

            m_Flags = flags;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (t.position - start) / dt : Vector3.zero;

            foreach (ControllerColliderHit hit in hits)
            {
                if (this == null) break;
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }

        private void GetCapsule(out Vector3 p0, out Vector3 p1, out float r)
        {
            ShapeMath.CapsuleOf(transform, m_Center, m_Radius, m_Height, 1, out p0, out p1, out r);
        }

        internal override Bounds GetWorldBounds()
        {
            GetCapsule(out Vector3 p0, out Vector3 p1, out float r);
            return ShapeMath.CapsuleBounds(p0, p1, r);
        }

        internal override Vector3 OwnExtents()
        {
            GetCapsule(out Vector3 p0, out Vector3 p1, out float r);
            return new Vector3(r, r + Vector3.Distance(p0, p1) * 0.5f, r);
        }

        internal override Vector3 GetClosestPoint(Vector3 position)
        {
            GetCapsule(out Vector3 p0, out Vector3 p1, out float r);
            return ShapeMath.ClosestOnCapsule(position, p0, p1, r);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
        {
            GetCapsule(out Vector3 p0, out Vector3 p1, out float r);
            return ShapeMath.CastCapsule(origin, direction, radius, p0, p1, r, out distance, out normal);
        }
    }
}
