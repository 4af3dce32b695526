/*
 * Holds current and maximum health and changes current health only within zero and the maximum.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    [HideInInspector]
    public float health, maxHealth;
    public void addHealth(float value)
    {
        health = Mathf.Clamp(health + value, 0, maxHealth);
    }
}
