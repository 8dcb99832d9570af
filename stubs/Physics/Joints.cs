// Stand-in for UnityEngine joints (Joint, CharacterJoint, HingeJoint, SoftJointLimit): they only hold their values.
using System;

namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public Vector3 connectedAnchor { get; set; }
        public bool enablePreprocessing { get; set; } = true;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's HingeJoint, which has limit, motor, spring and angle
    /// members.
    /// </summary>
    public class HingeJoint : Joint
    {
    }

    [Serializable]
    public struct SoftJointLimit
    {
        public float limit { get; set; }
        public float bounciness { get; set; }
        public float contactDistance { get; set; }
    }
}
