// Stand-in for UnityEngine.AI.NavMeshAgent (Unity engine): walks straight to its destination on a floor that is walkable everywhere, keeping its height.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private float m_Speed = 3.5f;
        private float m_StoppingDistance;
        private float m_Radius = 0.5f;
        private float m_BaseOffset;
        private int m_AreaMask = NavMesh.AllAreas;
        private bool m_AutoTraverseOffMeshLink = true;

        [NonSerialized] private bool m_HasPath;
        [NonSerialized] private bool m_IsStopped;
        [NonSerialized] private Vector3 m_Destination;
        [NonSerialized] private Vector3 m_Velocity;
        [NonSerialized] private bool m_OnLink;
        [NonSerialized] private OffMeshLinkData m_LinkData;
        // The link last completed; not taken again until the agent has left its start.
        [NonSerialized] private OffMeshLink m_LastLink;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float baseOffset { get { return m_BaseOffset; } set { m_BaseOffset = value; } }
        public int areaMask { get { return m_AreaMask; } set { m_AreaMask = value; } }
        public bool autoTraverseOffMeshLink { get { return m_AutoTraverseOffMeshLink; } set { m_AutoTraverseOffMeshLink = value; } }
        public bool isStopped { get { return m_IsStopped; } set { m_IsStopped = value; } }

        public bool hasPath { get { return m_HasPath; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

        // The point on the floor under the agent (its transform sits baseOffset above it).
        private Vector3 FloorPosition { get { return transform.position - Vector3.up * m_BaseOffset; } }

        public Vector3 destination { get { return m_HasPath ? m_Destination : FloorPosition; } }

        public Vector3 pathEndPosition { get { return destination; } }
        public Vector3 steeringTarget { get { return destination; } }

        public float remainingDistance
        {
            get { return m_HasPath ? FlatDistance(FloorPosition, m_Destination) : 0f; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || m_IsStopped || m_OnLink || remainingDistance <= m_StoppingDistance)
                    return Vector3.zero;
                Vector3 toTarget = m_Destination - FloorPosition;
                toTarget.y = 0f;
                return toTarget.normalized * m_Speed;
            }
        }

        // The movement of the last step. Setting it only stores the value: the walk itself keeps
        // to `speed` (root-motion scripts set it from an Animator that does not move).
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public bool isOnOffMeshLink { get { return m_OnLink; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return m_OnLink ? m_LinkData : default(OffMeshLinkData); } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
                return false;
            // The path ends on the floor the agent walks on.
            target.y = FloorPosition.y;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition + Vector3.up * m_BaseOffset;
            m_OnLink = false;
            return true;
        }

        // Moves by offset along the floor; the height is kept.
        public void Move(Vector3 offset)
        {
            offset.y = 0f;
            transform.position += offset;
        }

        public void CompleteOffMeshLink()
        {
            if (!m_OnLink)
                return;
            transform.position = m_LinkData.endPos + Vector3.up * m_BaseOffset;
            m_LastLink = m_LinkData.offMeshLink;
            m_OnLink = false;
        }

        internal override void EngineUpdate()
        {
            m_Velocity = Vector3.zero;
            if (m_OnLink || !m_HasPath || m_IsStopped)
                return;

            float distance = remainingDistance;
            if (distance <= m_StoppingDistance)
                return;

            // A whole step, as Unity's agent brakes inside the stopping distance rather than on it.
            float step = Mathf.Min(m_Speed * Time.deltaTime, distance);
            Vector3 move = desiredVelocity.normalized * step;
            transform.position += move;
            if (Time.deltaTime > 0f)
                m_Velocity = move / Time.deltaTime;

            if (!m_AutoTraverseOffMeshLink)
                CheckOffMeshLinks();
        }

        // Steps onto an activated link whose start the agent has reached and whose end lies
        // nearer its destination.
        private void CheckOffMeshLinks()
        {
            Vector3 position = FloorPosition;
            float reach = m_Radius + 0.5f;
            if (m_LastLink && (!m_LastLink.startTransform || FlatDistance(position, m_LastLink.startTransform.position) > reach))
                m_LastLink = null;

            foreach (OffMeshLink link in Object.FindObjectsOfType<OffMeshLink>())
            {
                if (link == m_LastLink || !link.isActiveAndEnabled || !link.activated || !link.startTransform || !link.endTransform)
                    continue;
                Vector3 start = link.startTransform.position;
                Vector3 end = link.endTransform.position;
                if (FlatDistance(position, start) > reach)
                    continue;
                if (FlatDistance(end, m_Destination) >= FlatDistance(start, m_Destination))
                    continue;
                m_OnLink = true;
                m_LinkData = new OffMeshLinkData(link);
                m_Velocity = Vector3.zero;
                return;
            }
        }

        private static float FlatDistance(Vector3 a, Vector3 b)
        {
            a.y = 0f;
            b.y = 0f;
            return Vector3.Distance(a, b);
        }
    }
}
