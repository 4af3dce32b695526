/*
 * Each frame reads the object's health and draws it as five heart images, two points per heart.
 * When health is two or less, the first heart blinks through an animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBarScript : MonoBehaviour
{
    public Sprite fullHeart, halfHeart, emptyHeart;
    private Canvas healthBarCanvas;
    private Animator animator;
    private float health;
    void Start()
    {
        healthBarCanvas = UIManager.HealthBarCanvas.GetComponent<Canvas>();
        animator = healthBarCanvas.transform.GetChild(0).GetChild(0).GetComponent<Animator>();
    }//start

    void Update()
    {
        health = GetComponent<Health>().health;
        UpdateHealthBar((int)health);

    }//update
    private void UpdateHealthBar(int currHealth)
    {
        // This is the index of the last heart at least half full. Health 7 gives (7 - 1) / 2 = 3,
        // so hearts 0 to 3 are set full and heart 4 empty. Since (7 - 1) % 2 is 0, heart 3 then
        // turns half.
        int numFullHearts = currHealth > 0 ? ((currHealth - 1) / 2) : 0;
        for (int i = numFullHearts + 1; i < 5; i++)
        {
            healthBarCanvas.transform.GetChild(0).GetChild(i).GetComponent<Image>().sprite = emptyHeart;
        }

        for (int i = 0; i < numFullHearts + 1; i++)
        {
            healthBarCanvas.transform.GetChild(0).GetChild(i).GetComponent<Image>().sprite = fullHeart;
        }
        // Odd health leaves the last counted heart half; even health such as 8 leaves it full.
        if ((currHealth - 1) % 2 == 0)
        {
            healthBarCanvas.transform.GetChild(0).GetChild(numFullHearts).GetComponent<Image>().sprite = halfHeart;
        }

        //add a blinking effect when health is between 0 and 2

        if (health <= 2)
        {
            // At zero the loops above leave heart 0 full, as (0 - 1) % 2 is -1 in C#, so it is
            // emptied here.
            if (health <= 0)
            {
                animator.enabled = false;
                healthBarCanvas.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = emptyHeart;
            }
            else
            {
                animator.enabled = true;
                // Half is set only at exactly 1; at 2 the animator runs with Half false.
                if (health.Equals(1f))
                {
                    animator.SetBool("Half", true);
                }
                else
                {
                    animator.SetBool("Half", false);
                }
            }
        }
        else
        {
            animator.SetBool("Half", false);
            animator.enabled = false;
        }
    }
}
