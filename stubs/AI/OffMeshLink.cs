// Stand-in for UnityEngine.AI.OffMeshLink and OffMeshLinkData (Unity engine): a link between two transforms that NavMeshAgents step onto.
namespace UnityEngine.AI
{
    public class OffMeshLink : Behaviour
    {
        private bool m_Activated = true;
        private Transform m_StartTransform;
        private Transform m_EndTransform;

        public bool activated { get { return m_Activated; } set { m_Activated = value; } }
        public Transform startTransform { get { return m_StartTransform; } set { m_StartTransform = value; } }
        public Transform endTransform { get { return m_EndTransform; } set { m_EndTransform = value; } }
    }

    public struct OffMeshLinkData
    {
        private readonly Vector3 m_StartPos;
        private readonly Vector3 m_EndPos;
        private readonly OffMeshLink m_Link;

        internal OffMeshLinkData(OffMeshLink link)
        {
            m_Link = link;
            m_StartPos = link.startTransform.position;
            m_EndPos = link.endTransform.position;
        }

        public Vector3 startPos { get { return m_StartPos; } }
        public Vector3 endPos { get { return m_EndPos; } }
        public OffMeshLink offMeshLink { get { return m_Link; } }
    }
}
