// Stand-in for UnityEngine.Animations.Rigging (Animation Rigging package): rig and IK weights as plain state, no solving.
namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        [SerializeField] private float m_Weight = 1f;

        public float weight
        {
            get => m_Weight;
            set => m_Weight = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// The package's data also has a hint and weights; only these four references exist here.
    /// </summary>
    [System.Serializable]
    public struct TwoBoneIKConstraintData
    {
        public Transform root;
        public Transform mid;
        public Transform tip;
        public Transform target;
    }

    public class TwoBoneIKConstraint : MonoBehaviour
    {
        [SerializeField] private float m_Weight = 1f;
        public TwoBoneIKConstraintData data;

        public float weight
        {
            get => m_Weight;
            set => m_Weight = Mathf.Clamp01(value);
        }
    }
}
