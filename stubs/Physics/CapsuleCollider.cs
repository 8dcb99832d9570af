// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule by local center, radius, height and axis.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;
        private int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        // Axis of the capsule: 0 X, 1 Y, 2 Z.
        public int direction { get => m_Direction; set => m_Direction = value; }

        private void GetCapsule(out Vector3 p0, out Vector3 p1, out float r)
        {
            ShapeMath.CapsuleOf(transform, m_Center, m_Radius, m_Height, m_Direction, out p0, out p1, out r);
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
