// Stand-in for UnityEngine.Rigidbody (Unity engine): plain state + integration each fixed step, no physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float m_Mass = 1f;
        private float m_Drag = 0f;
        private float m_AngularDrag = 0.05f;
        private bool m_UseGravity = true;
        private bool m_IsKinematic = false;
        private bool m_FreezeRotation = false;

        // Runtime state (not copied by Instantiate).
        [NonSerialized] private bool m_DetectCollisions = true;
        [NonSerialized] private Vector3 m_Velocity;
        [NonSerialized] private Vector3 m_AngularVelocity;
        // Forces gathered since the last step: as accelerations and as immediate velocity changes.
        [NonSerialized] private Vector3 m_Acceleration;
        [NonSerialized] private Vector3 m_VelocityChange;
        [NonSerialized] private Vector3 m_AngularAcceleration;
        [NonSerialized] private Vector3 m_AngularVelocityChange;

        /// <summary>
        /// Fixed at Unity's default of 7 radians per second; Unity lets each body change this
        /// through its maxAngularVelocity property, which this stub does not have.
        /// </summary>
        private const float MaxAngularVelocity = 7f;

        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool freezeRotation { get => m_FreezeRotation; set => m_FreezeRotation = value; }
        public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector3 angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }

        // The body's pose is its transform's.
        public Vector3 position { get => transform.position; set => transform.position = value; }

        // Kinematic bodies ignore forces, as in Unity.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / m_Mass; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: m_VelocityChange += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            float inertia = Inertia();
            switch (mode)
            {
                case ForceMode.Force: m_AngularAcceleration += torque / inertia; break;
                case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
                case ForceMode.Impulse: m_AngularVelocityChange += torque / inertia; break;
                case ForceMode.VelocityChange: m_AngularVelocityChange += torque; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenterOfMass(), force), mode);
        }

        // Pushes away from the explosion, falling off linearly to nothing at the radius (0 radius: no falloff).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = WorldCenterOfMass() - from;
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 unit = dist > 1e-6f ? dir / dist : Vector3.up;
            AddForce(unit * explosionForce * falloff, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - WorldCenterOfMass());
        }

        public Vector3 GetRelativePointVelocity(Vector3 relativePoint)
        {
            return GetPointVelocity(transform.TransformPoint(relativePoint));
        }

        // Colliders that move with this body (on it or its children, not under another body).
        internal List<Collider> OwnColliders()
        {
            List<Collider> own = new List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.IsLive && !c.isTrigger && c.attachedRigidbody == this) own.Add(c);
            }
            return own;
        }

        private Bounds? ColliderBounds()
        {
            Bounds? all = null;
            foreach (Collider c in OwnColliders())
            {
                Bounds b = c.bounds;
                if (all == null) all = b;
                else { Bounds a = all.Value; a.Encapsulate(b); all = a; }
            }
            return all;
        }

        // Center of the body's colliders, else its transform position.
        internal Vector3 WorldCenterOfMass()
        {
            // For a single collider this gives its middle, as Unity does; with several colliders
            // it gives the middle of their combined box, whereas Unity weights each collider by
            // its volume.
            Bounds? b = ColliderBounds();
            return b.HasValue ? b.Value.center : transform.position;
        }

        // A single inertia value taken from the colliders' own sizes and their distances from their
        // middle, which turning the body does not change (a unit cube gives mass / 6).
        private float Inertia()
        {
            // Unity keeps a per-axis inertia tensor worked out from each collider's shape; this
            // stub uses one value for every axis, so a long thin body turns as easily about its
            // length as across it.
            List<Collider> own = OwnColliders();
            Vector3 mid = Vector3.zero;
            foreach (Collider c in own) mid += c.bounds.center / own.Count;
            float reach = own.Count > 0 ? 0f : Vector3.one.magnitude * 0.5f;
            foreach (Collider c in own) reach = Math.Max(reach, Vector3.Distance(c.bounds.center, mid) + c.OwnExtents().magnitude);
            return Math.Max(m_Mass * reach * reach * 2f / 9f, 1e-6f);
        }

        internal bool IsDynamic => !m_IsKinematic;

        // One fixed step: forces, gravity and drag into velocity, then velocity into the transform.
        internal void Integrate(float dt)
        {
            if (m_IsKinematic)
            {
                ClearForces();
                return;
            }

            Vector3 v = m_Velocity + m_VelocityChange + m_Acceleration * dt;
            if (m_UseGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - m_Drag * dt);
            m_Velocity = v;

            Vector3 w = m_AngularVelocity + m_AngularVelocityChange + m_AngularAcceleration * dt;
            w *= Mathf.Clamp01(1f - m_AngularDrag * dt);
            w = Vector3.ClampMagnitude(w, MaxAngularVelocity);
            if (m_FreezeRotation) w = Vector3.zero;
            m_AngularVelocity = w;
            ClearForces();

            Transform t = transform;
            t.position += v * dt;

            float speed = w.magnitude;
            if (speed > 1e-6f)
            {
                Vector3 com = WorldCenterOfMass();
                Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed);
                Vector3 offset = t.position - com;
                t.rotation = turn * t.rotation;
                t.position = com + turn * offset;
            }
        }

        private void ClearForces()
        {
            m_Acceleration = Vector3.zero;
            m_VelocityChange = Vector3.zero;
            m_AngularAcceleration = Vector3.zero;
            m_AngularVelocityChange = Vector3.zero;
        }
    }
}
