/*
 * Makes a pickup sprite vanish on a timer. It stays unchanged for seven seconds, then blinks
 * between its own colour and 0.1 alpha with shrinking pauses and quickening fades. Blinking
 * continues until a cycle ends past seven more seconds, and then the object destroys itself.
 */
using System.Collections;
using UnityEngine;

public class DisappearScript : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private Color present; 
    private Color absent;
    private float t;
    private float tGoal;
    private float gapTime;
    private float tSpeed;
    private const float lifeTime = 12f;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        present = spriteRenderer.color;
        absent = new Color(present.r, present.g, present.b, 0.1f);
        StartCoroutine(blinkFasterAndFaster());
    }

    IEnumerator blinkFasterAndFaster() {
        // lifeTime minus 5 gives the seven-second still period.
        yield return new WaitForSeconds(lifeTime - 5f);
        tSpeed = 6f;
        gapTime = 1f;
        t = 1f;
        float birthTime = Time.time;
        while (Time.time - birthTime < 7f) {
            tGoal = 0f;
            yield return StartCoroutine(HalfBlink());
            tGoal = 1f;
            yield return StartCoroutine(HalfBlink());
            yield return new WaitForSeconds(gapTime);
            // Pauses shrink by 30% per cycle (1, 0.7, 0.49 seconds), while the fade speed rises
            // 10% per cycle.
            gapTime *= .7f;
            if (Time.time - birthTime > 8f) {
                tSpeed *= 3;
            } else {
                tSpeed *= 1.1f;
            }
        }
        Destroy(gameObject);
    }

    IEnumerator HalfBlink()
    {            
        while (Mathf.Abs(tGoal - t) > .0000001f)
        {
            // t goes between 0 and 1 at tSpeed per second, so at the starting speed of 6 each half
            // blink takes about a sixth of a second.
            t = Mathf.MoveTowards(t, tGoal, tSpeed * Time.deltaTime);
            spriteRenderer.color = Color.Lerp(absent, present, t);
            yield return new WaitForEndOfFrame();
        }
    }
}
