using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuFadeScript : MonoBehaviour
{
    private Image image;
    void Start()
    {
        AudioListener.pause = false; //Just resume audio, in case the pause script stopped menu music, it will come back up
        Time.timeScale = 1; // unfreeze time in the case that it was stopped by pausing before entering boss room or dying
        image = GetComponent<Image>();
        // fading stays true until fadeIn ends, so it marks the screen as still fading in.
        ButtonSceneChange.fading = true;
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        StartCoroutine(fadeIn());

    }//start

    /// <summary>
    /// Starts from the current alpha; at 0.5 per second a fade from 0 takes about 2 seconds.
    /// </summary>
    public IEnumerator fadeOut()
    {
        image.gameObject.SetActive(true);
        float alpha = image.color.a;
        while (alpha < .99f)
        {
            alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime * .5f);
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            yield return null;
        }
    }
    private IEnumerator fadeIn()
    {
        image.gameObject.SetActive(true);
        float alpha = image.color.a;
        while (alpha > 0.01f)
        {
            alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * .5f);
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            yield return null;
        }
        ButtonSceneChange.fading = false;
        // The image is hidden after fading in, so fadeOut has to activate it again.
        image.gameObject.SetActive(false);
    }//fadeIn

}
