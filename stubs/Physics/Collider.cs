// Stand-in for UnityEngine.Collider (Unity engine): a shape on an object, used by the plain physics step and queries.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;
        private PhysicMaterial m_Material;
        // True once `material` made this collider its own copy of the shared material.
        [NonSerialized] private bool m_OwnsMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public PhysicMaterial sharedMaterial
        {
            get => m_Material;
            set { m_Material = value; m_OwnsMaterial = false; }
        }

        // As Unity: the first read makes a copy named "<name> (Instance)" ("Default (Instance)" without a material).
        public PhysicMaterial material
        {
            get
            {
                if (m_Material == null || !m_OwnsMaterial)
                {
                    string baseName = m_Material != null ? m_Material.name : "Default";
                    m_Material = new PhysicMaterial(baseName + " (Instance)");
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = false; }
        }

        // The Rigidbody on this object or its nearest parent.
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World-space axis-aligned box around the shape.
        public Bounds bounds => GetWorldBounds();

        // The point of the shape nearest to `position` (the position itself when inside).
        public Vector3 ClosestPoint(Vector3 position) => GetClosestPoint(position);

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        // Shape hooks; the base collider is a point at its transform.
        internal virtual Bounds GetWorldBounds() => new Bounds(transform.position, Vector3.zero);

        // Half the collider's own size (scaled, however it is turned).
        internal virtual Vector3 OwnExtents() => Vector3.zero;

        internal virtual Vector3 GetClosestPoint(Vector3 position) => GetWorldBounds().ClosestPoint(position);

        // Sweeps a sphere of `radius` (0 for a ray) from `origin` along the unit `direction`: distance travelled
        // to the first touch and the surface normal there. False when missed or when the start already touches.
        internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
        {
            return ShapeMath.CastBox(origin, direction, radius, GetWorldBounds().center,
                Vector3.right, Vector3.up, Vector3.forward, GetWorldBounds().extents, out distance, out normal);
        }

        // True when this collider is a live participant in physics (not destroyed, enabled, object active).
        internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;
    }
}
