/*
 * Makes an enemy repeat a demonstration attack every AttackFrequency seconds; for melee enemies,
 * AttackTarget alternates between its original spot and the enemy's starting spot. A coroutine
 * waits for the tutorial text to start and then finish. It then disables this component and sends
 * every enemy into scan patrol.
 */
using System.Collections;
using UnityEngine;

public class ShowAttackForTutorial : MonoBehaviour
{
    private Enemy Enemy;

    public Transform AttackTarget;
    public float AttackFrequency = 1.0f;

    public DisplayText DisplayText;

    private Vector3 StartPos;

    private Vector3 AttackPos;

    private bool AttackTargetIsStartPos;

    private float lastAttackTime;

    private void Start()
    {
        this.Enemy = GetComponent<Enemy>();

        if (this.Enemy.attackType.Equals(Enemy.AttackType.melee))
        {
            this.StartPos = this.transform.position;
            this.AttackTargetIsStartPos = false;
            this.AttackPos = AttackTarget.position;
        }
        else
        {
            // A ranged guard's target stays where it was placed.
            this.StartPos = this.AttackPos = AttackTarget.position;
        }

        // A far-past time makes the first Update fire an attack immediately, aimed at the target's
        // original spot.
        this.lastAttackTime = -1000;

        StartCoroutine(StopTutorialAttackOnceTutorialEnds());
    }

    private void Update()
    {
        if (Time.time - lastAttackTime > AttackFrequency)
        {
            if (AttackTargetIsStartPos)
            {
                AttackTarget.position = StartPos;
            }
            else
            {
                AttackTarget.position = AttackPos;
            }


            lastAttackTime = Time.time;
            Enemy.TutorialAttack(AttackTarget, AttackFrequency);
            AttackTargetIsStartPos = !AttackTargetIsStartPos;
        }
    }

    private IEnumerator StopTutorialAttackOnceTutorialEnds()
    {
        // Both loops are needed: the first covers the time before the text begins, so that early
        // not-playing state doesn't end the demo.
        while (!DisplayText.Playing)
        {
            yield return null;
        }

        while (DisplayText.Playing)
        {
            yield return null;
        }

        this.enabled = false;
        
        Enemy[] enemies = GameObject.FindObjectsOfType<Enemy>();
        foreach (Enemy e in enemies)
        {
            e.PutInScanPatrol();
        }
    }

}
