/*
 * Shows the child Trail renderer only while this enemy's dash state is InDash, checking every
 * frame.
 */
using UnityEngine;

public class DashTrailEffect : MonoBehaviour
{
    private TrailRenderer trail;
    private Enemy enemyScript;

    void Start()
    {
        trail = transform.Find("Trail").GetComponent<TrailRenderer>();
        trail.enabled = false;
        enemyScript = GetComponent<Enemy>();
    }

    void Update() {
        trail.enabled = enemyScript.DashAttackState.Equals(Enemy.DashState.InDash);
    }

}
