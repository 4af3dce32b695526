/*
 * Heals the object one point right away and then every three seconds while health stays above
 * zero. The check comes after each wait, and once the loop ends nothing restarts it, even if
 * health rises later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthRegenScript : MonoBehaviour
{
    private Health healthScript;
    private float healAmount = 1;
    private float coolDownTime = 3f;
    void Start()
    {
        healthScript = GetComponent<Health>();
        StartCoroutine(regainHealthOverTime());
    }//start

    IEnumerator regainHealthOverTime()
    {
        Debug.Log("got here");
        while (healthScript.health > 0)
        {
            healthScript.addHealth(healAmount);
            yield return new WaitForSeconds(coolDownTime);
            Debug.Log("Health: " + healthScript.health);
        }//while health > 0
    }//regainHealthOverTime
}
