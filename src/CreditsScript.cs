/*
 * Scrolls a credits panel upward in stages, then loads the main menu. It starts at y -200 and
 * glides to about -135. For each goal 0, 100, …, 900 it eases toward that goal for 4.9 seconds. It
 * then accelerates to at least 860, drifts slowly toward 1050 for 14 seconds, waits one second and
 * loads MainMenu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class CreditsScript : MonoBehaviour
{
    public AudioSource music;

    void Start()
    {
        // Time scale and volume are reset so the scroll (driven by scaled deltaTime) and the music
        // run even if either was left at zero.
        Time.timeScale = 1;
        AudioListener.volume = 1;
        transform.localPosition = new Vector3(0f, -200f, 0f);
        StartCoroutine(creditsScroll());

    }

    IEnumerator creditsScroll()
    {
        if (!music.isPlaying) {
            music.Play();
        }
        float smoothing = 0f;
        while (transform.localPosition.y < -135f)
        {
            // smoothing is the scroll speed in units per second. It ramps from 0 up to 100 over
            // half a second.
            smoothing = Mathf.MoveTowards(smoothing, 100f, Time.deltaTime * 200f);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0f, -100f, 0f), Time.deltaTime * smoothing);
            yield return null;
        }
        for (float goal = 0f; goal <= 900f; goal += 100f)
        {
            yield return StartCoroutine(scrollToNext(goal));
        }
        while (transform.localPosition.y < 860f)
        {
            smoothing = Mathf.MoveTowards(smoothing, 100f, Time.deltaTime * 200f);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0f, 900f, 0f), Time.deltaTime * smoothing);
            yield return null;
        }
        float startTime = Time.time;
        while (Time.time - startTime < 14f)
        {
            // The speed now drops toward 6, so the last stretch crawls upward for the full 14
            // seconds.
            smoothing = Mathf.MoveTowards(smoothing, 6f, Time.deltaTime * 200f);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0f, 1050f, 0f), Time.deltaTime * smoothing);
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("MainMenu");

    }

    IEnumerator scrollToNext(float goal, float smoothing = 100f)
    {
        float startTime = Time.time;
        while (Time.time - startTime < 4.9f)
        {
            // Speed falls from its starting 100 to 5 in under half a second, so the panel slows
            // and settles as it nears goal.
            smoothing = Mathf.MoveTowards(smoothing, 5f, Time.deltaTime * 200f);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0f, goal, 0f), Time.deltaTime * smoothing);
            yield return null;
        }
        // This phase runs only if the panel is still more than 35 below goal; the speed climbs
        // back to 100 until that point is passed.
        while (transform.localPosition.y < goal - 35f)
        {
            smoothing = Mathf.MoveTowards(smoothing, 100f, Time.deltaTime * 200f);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0f, goal, 0f), Time.deltaTime * smoothing);
            yield return null;
        }
    }
}
