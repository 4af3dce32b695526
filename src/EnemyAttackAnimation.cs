/*
 * Caches this object's Animator once, then clears its Attacking bool when stopAttacking runs.
 */
using UnityEngine;

public class EnemyAttackAnimation : MonoBehaviour
{
    private Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an Animator on this same GameObject.
        animator = GetComponent<Animator>();
    }

    public void stopAttacking() {
        animator.SetBool("Attacking", false);
    }
}
