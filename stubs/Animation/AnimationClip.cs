// Stand-in for UnityEngine.AnimationClip (Unity engine): a named clip with a length the host sets.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
