/*
 * Clears the Charging and Throwing flags that SpriteSwitching sets when its state exits.
 */
using UnityEngine;

public class StopThrowing : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Charging", false);
        animator.SetBool("Throwing", false);
    }

}
