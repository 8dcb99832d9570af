/*
 * Scales animator playback per state update: while Run is set and Speed is at least 0.01, playback
 * runs at a fifth of Speed (Speed 5 gives 1.0); otherwise it runs at normal speed.
 */
using UnityEngine;

public class AnimatorSpeed : StateMachineBehaviour
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool("Run") && animator.GetFloat("Speed") >= 0.01f)
        {
            animator.speed = animator.GetFloat("Speed") * 0.2f;
        }
        else
        {
            if (animator.GetBool("StumbleBackwards"))
            {
                animator.speed = animator.GetFloat("Speed");
                animator.speed = 1;
                return;
            }
            animator.speed = 1f;
        }
    }
}
