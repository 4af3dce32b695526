/*
 * Crossfades two wall tilemaps and a before-floor tilemap out and an after-floor tilemap in once
 * Move is called, then destroys its own object. Start makes the first three opaque and the last
 * invisible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Tilemaps;
using UnityEngine;

public class MovingWallScript : MonoBehaviour
{
    public Tilemap mw1, mw2, fBefore, fAfter;
    // Start is called before the first frame update
    void Start()
    {
        mw1.color = new Color(mw1.color.r, mw1.color.g, mw1.color.b, 1f);
        mw2.color = new Color(mw2.color.r, mw2.color.g, mw2.color.b, 1f);
        fBefore.color = new Color(fBefore.color.r, fBefore.color.g, fBefore.color.b, 1f);
        // fAfter takes fBefore's colour channels rather than its own, both here and during the
        // fade.
        fAfter.color = new Color(fBefore.color.r, fBefore.color.g, fBefore.color.b, 0);
    }

    public void Move()
    {
        StartCoroutine(fadeOut());
    }

    IEnumerator fadeOut()
    {
        float alpha = mw1.color.a;
        while (alpha > 0.00f)
        {
            // Alpha falls 0.4 per second, so the crossfade takes about 2.5 seconds; MoveTowards
            // lands exactly on 0, which ends the loop.
            alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * .4f);
            mw1.color = new Color(mw1.color.r, mw1.color.g, mw1.color.b, alpha);
            mw2.color = new Color(mw2.color.r, mw2.color.g, mw2.color.b, alpha);
            fBefore.color = new Color(fBefore.color.r, fBefore.color.g, fBefore.color.b, alpha);
            // Using 1 - alpha keeps the two floor layers' alphas summing to one throughout.
            fAfter.color = new Color(fBefore.color.r, fBefore.color.g, fBefore.color.b, 1 - alpha);
            yield return null;
        }

        Destroy(gameObject);
    }
}
