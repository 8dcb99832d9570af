// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): one contact pair as seen by the receiving collider.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        // Points from the other collider toward this one.
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    public class Collision
    {
        private readonly ContactPoint[] m_Contacts;

        internal Collision(Collider other, Vector3 relativeVelocity, Vector3 impulse, ContactPoint[] contacts)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
            m_Contacts = contacts;
        }

        // The collider that was hit.
        public Collider collider { get; }

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        public GameObject gameObject => collider != null ? collider.gameObject : null;

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        // Velocity of the other body minus this body's, taken before the bodies were separated.
        public Vector3 relativeVelocity { get; }

        public Vector3 impulse { get; }

        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();

        public int contactCount => m_Contacts.Length;

        public ContactPoint GetContact(int index) => m_Contacts[index];
    }
}
