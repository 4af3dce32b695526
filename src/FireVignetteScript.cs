/*
 * Shows a screen overlay of fire images when the player catches fire and fades it out. Update
 * enables the canvas and starts a single fade, and the fade disables the canvas when it ends,
 * which lets a later fire show it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class FireVignetteScript : MonoBehaviour
{

    Canvas fireCanvas;
    PlayerState playerState;
    Image[] fires;
    // Start is called before the first frame update
    void Start()
    {
        fireCanvas = transform.GetChild(0).GetComponent<Canvas>();
        playerState = PlayerController.Player.GetComponent<PlayerState>();
        fireCanvas.enabled = false;
        fires = fireCanvas.GetComponentsInChildren<Image>();

    }

    // Update is called once per frame
    void Update()
    {
        // The enabled check keeps a second fade from starting during one in progress; while the
        // player stays on fire, a new fade begins the frame after one ends.
        if (!fireCanvas.enabled && playerState.OnFire)
        {
            fireCanvas.enabled = true;
            StartCoroutine(fadeOut());
        }
    }//update

    IEnumerator fadeOut()
    {
        float alpha = 1f;
        while (alpha > 0.01f)
        {
            // Alpha falls 0.25 per second from 1, so each fade lasts about four seconds before the
            // loop stops below 0.01.
            alpha = Mathf.MoveTowards(alpha, 0, .25f * Time.deltaTime);
            foreach (Image f in fires)
            {
                f.color = new Color(f.color.r, f.color.g, f.color.b, alpha);
            }//foreach
            yield return null;
        }//while alpha
        fireCanvas.enabled = false;
    }//fadeout
}
