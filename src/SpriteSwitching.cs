/*
 * Drives the player's Animator parameters: facing comes from movement input or from the aim
 * direction. The Charging and Throwing flags are set here and cleared by StopThrowing when the
 * throw state exits.
 */
using UnityEngine;

public class SpriteSwitching : MonoBehaviour
{
    private Animator animator;

    // Use this for initialization
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void SwitchSpriteByPlayerMovement(float hFloat, float vFloat)
    {
        // Rounding and adding 1 maps each axis to 0, 1 or 2, so (1, 1) means neither axis rounds
        // to a move. An input of 0.4 counts as idle, and Mathf.RoundToInt sends 0.5 to 0 as well.
        int deltaX = Mathf.RoundToInt(hFloat) + 1;
        int deltaY = Mathf.RoundToInt(vFloat) + 1;
        if ((deltaX.Equals(1) && deltaY.Equals(1)) ||
            animator.GetBool("Throwing"))
        {
            animator.SetBool("Stopped", true);
            return;
        }
        animator.SetBool("Stopped", false);
        animator.SetFloat("Horizontal", hFloat);
        animator.SetFloat("Vertical", vFloat);
    }

    public void SwitchSpriteByAimDirection(Vector3 direction, float hMove, float vMove)
    {
        float x = Vector2.Dot(Vector2.right, direction);
        float y = Vector2.Dot(Vector2.up, direction);
        
        int deltaX = Mathf.RoundToInt(hMove) + 1;
        int deltaY = Mathf.RoundToInt(vMove) + 1;
        var state = animator.GetCurrentAnimatorStateInfo(0);
        // While the current state is tagged throw or charge, the player keeps facing the aim even
        // when standing still.
        if ((deltaX.Equals(1) && deltaY.Equals(1)) && !state.IsTag("throw") 
            && !state.IsTag("charge"))
        {
            animator.SetBool("Stopped", true);
            return;
        }

        animator.SetBool("Stopped", false);
        animator.SetFloat("Horizontal", x);
        animator.SetFloat("Vertical", y);
    }

    public void PlayChargeAnimation()
    {
        animator.SetBool("Charging", true);
    }

    public void PlayThrowAnimation()
    {
        animator.SetBool("Throwing", true);
    }
    
}
