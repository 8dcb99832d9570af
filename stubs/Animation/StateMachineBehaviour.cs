// Stand-in for UnityEngine.StateMachineBehaviour (Unity engine): a script on an animator state, updated every frame by its Animator.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
