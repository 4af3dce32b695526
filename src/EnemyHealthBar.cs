/*
 * Sets a UI image's fill each frame to the fraction of health left on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnemyHealthBar : MonoBehaviour
{
    public Image healthBarFill;
    private float percent;
    void Awake() {
        percent = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        // For example, health 3 out of a maxHealth of 4 gives a fill of 0.75.
        percent = GetComponent<Health>().health / GetComponent<Health>().maxHealth;
        updateHealthBarSize(percent);
    }

    void updateHealthBarSize(float percent) {
        healthBarFill.fillAmount = percent;
    }
}
