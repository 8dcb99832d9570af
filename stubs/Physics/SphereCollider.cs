// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere by local center and radius.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        private void GetSphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(m_Center);
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override Bounds GetWorldBounds()
        {
            GetSphere(out Vector3 c, out float r);
            return new Bounds(c, Vector3.one * (2f * r));
        }

        internal override Vector3 OwnExtents()
        {
            GetSphere(out _, out float r);
            return Vector3.one * r;
        }

        internal override Vector3 GetClosestPoint(Vector3 position)
        {
            GetSphere(out Vector3 c, out float r);
            return ShapeMath.ClosestOnSphere(position, c, r);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
        {
            GetSphere(out Vector3 c, out float r);
            return ShapeMath.CastSphere(origin, direction, radius, c, r, out distance, out normal);
        }
    }
}
