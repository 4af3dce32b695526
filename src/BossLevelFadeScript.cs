/*
 * On boss levels, keeps a child Image fully opaque for 1 second after Start, then lowers its alpha
 * by 0.5 per second, so it clears two seconds later. On other levels the object destroys itself in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossLevelFadeScript : MonoBehaviour
{
    Image fadeIn;
    const float buildUpSpeed = 0.5f;
    const float buildUpWaitTime = 1f;
    float buildUpStartTime;
    float a;
    bool ENABLED;

    // Start is called before the first frame update
    void Start()
    {
        ENABLED = PlayerController.Player.GetComponent<PlayerController>().bossLevel;

        if (ENABLED)
        {
            fadeIn = GetComponentInChildren<Image>();
            a = 1f;
            fadeIn.color = new Color(fadeIn.color.r, fadeIn.color.g, fadeIn.color.b, 1f);
            buildUpStartTime = Time.time;
        }
        else
        {
            Destroy(gameObject);
        }
       
    }

    // Update is called once per frame
    void Update()
    {
        // Once alpha reaches 0, MoveTowards keeps it there, so the image stays clear.
        if( ENABLED && Time.time - buildUpStartTime > buildUpWaitTime )
        {
            a = Mathf.MoveTowards(a, 0f, Time.deltaTime * buildUpSpeed);
            fadeIn.color = new Color(fadeIn.color.r, fadeIn.color.g, fadeIn.color.b, a);
        }
    }
}
