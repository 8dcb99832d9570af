// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): the current state's length and normalized time.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly float m_Length;
        private readonly float m_Time;

        internal AnimatorStateInfo(float length, float time)
        {
            m_Length = length;
            m_Time = time;
        }

        public float length { get { return m_Length; } }
        public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 0f; } }
    }
}
