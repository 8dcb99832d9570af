// Stand-in for UnityEngine.BoxCollider (Unity engine): an oriented box by local center and size.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        private void GetBox(out Vector3 c, out Vector3 u0, out Vector3 u1, out Vector3 u2, out Vector3 h)
        {
            Transform t = transform;
            Quaternion rot = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.TransformPoint(m_Center);
            u0 = rot * Vector3.right;
            u1 = rot * Vector3.up;
            u2 = rot * Vector3.forward;
            h = new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) * 0.5f;
        }

        internal override Bounds GetWorldBounds()
        {
            GetBox(out Vector3 c, out Vector3 u0, out Vector3 u1, out Vector3 u2, out Vector3 h);
            return ShapeMath.BoxBounds(c, u0, u1, u2, h);
        }

        internal override Vector3 OwnExtents()
        {
            GetBox(out _, out _, out _, out _, out Vector3 h);
            return h;
        }

        internal override Vector3 GetClosestPoint(Vector3 position)
        {
            GetBox(out Vector3 c, out Vector3 u0, out Vector3 u1, out Vector3 u2, out Vector3 h);
            return ShapeMath.ClosestOnBox(position, c, u0, u1, u2, h);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
        {
            GetBox(out Vector3 c, out Vector3 u0, out Vector3 u1, out Vector3 u2, out Vector3 h);
            return ShapeMath.CastBox(origin, direction, radius, c, u0, u1, u2, h, out distance, out normal);
        }
    }
}
