/*
 * On entering its state, sets the animator's Dying flag; leaving the state does nothing.
 */
using UnityEngine;

public class StopDeath : StateMachineBehaviour
{
    // stop from entering death animation again
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Dying", true);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

}
