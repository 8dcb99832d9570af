// Stand-in for UnityEngine.Animation (Unity engine, legacy animation): holds its clip; nothing plays.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
    }
}
