/*
 * Sets the animator's Completely Dead flag when its state is entered.
 */
using UnityEngine;

public class StayDead : StateMachineBehaviour
{
    // stay dead
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Completely Dead", true);
    }
}
