/*
 * Plays the boss victory sequence on a full-screen panel and its text. VictoryFade fades the panel
 * to half opacity while the text grows. It then starts particle explosions, explosion sounds and a
 * camera shake, waits six seconds, and fades the panel to opaque while the text fades out. The
 * inVictory flag it sets and clears keeps the explosion, sound and text loops running. Start must
 * run first, since it finds the panel, text and camera shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class VictoryFadeScript : MonoBehaviour
{
    
    public IEnumerator VictoryFade(Vector3 bossPos)
    {
        inVictory = true;
        StartCoroutine(textExpansion());
        // Panel alpha rises at 0.5 per second, so from 0 it reaches 0.5 in one second; text alpha
        // is kept at twice the panel's, so it reaches full at the same moment.
        float prevVal = panel.color.a;
        while(prevVal < 0.5f)
        {
            prevVal = Mathf.MoveTowards(prevVal, .5f, (Time.deltaTime*0.5f));
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, prevVal);
            text.color = new Color(text.color.r, text.color.g, text.color.b, prevVal*2);
            yield return null;
        }

        StartCoroutine(explosions(bossPos));
        StartCoroutine(explosionSounds());
        StartCoroutine(camShake.CreditsShake());
        yield return new WaitForSeconds(6);

        // The panel goes from 0.5 to 1 at 1 per second while the text drops from 1 to 0 at 2 per
        // second, both taking about half a second.
        prevVal = panel.color.a;
        float prevValText = text.color.a;
        while(prevVal < 1f)
        {
            prevVal = Mathf.MoveTowards(prevVal, 1f, (Time.deltaTime*1f));
            prevValText = Mathf.MoveTowards(prevValText, 0f, (Time.deltaTime*2f));
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, prevVal);
            text.color = new Color(text.color.r, text.color.g, text.color.b, prevValText);
            yield return null;
        }

        inVictory = false;
    }

    public GameObject FireCloudParticles;
    private CameraShake camShake;
    private IEnumerator explosions(Vector3 bossPos)
    {
        // Each frame spawns five bursts within this radius, which starts at 1 and grows by 2 per
        // second, so the blasts spread outward; each burst is destroyed after 6 seconds.
        float explosionRadius = 1f;

        while(inVictory)
        {
            for(int i = 0; i < 5; i++)
            {
                GameObject parts = Instantiate(FireCloudParticles, bossPos+((Vector3)Random.insideUnitCircle*explosionRadius), Quaternion.identity);
                parts.GetComponent<ParticleSystem>().Play();
                Destroy(parts, 6);
            }
            explosionRadius += Time.deltaTime*2;
            yield return null;
        }
    }

    private IEnumerator explosionSounds()
    {
        // The first AudioSource is a template cloned for each blast; the second is a fire loop
        // whose volume climbs 0.05 per blast from 0.1 toward 1.
        AudioSource sound = GetComponents<AudioSource>()[0];
        sound.volume = 0.8f;
        AudioSource fire = GetComponents<AudioSource>()[1];
        fire.volume = 0.1f;
        fire.Play();
        float increment = 1.3f;
        while(inVictory)
        {
            AudioSource newSound = Instantiate(sound);
            newSound.pitch = Random.Range(1.1f, 0.8f);
            newSound.Play();
            fire.volume = Mathf.MoveTowards(fire.volume, 1f, 0.05f);
            Destroy(newSound.gameObject, 5f);
            yield return new WaitForSeconds(increment);
            // The gap between blasts shrinks by 0.15 toward 0.6 seconds: 1.3, 1.15, 1.0, 0.85,
            // 0.7, then 0.6.
            increment = Mathf.MoveTowards(increment, 0.6f, 0.15f);
        }
    }

    private IEnumerator textExpansion()
    {
        while(inVictory)
        {
            // Spacing and size grow by 12 units per second for as long as the victory runs.
            text.characterSpacing = Mathf.MoveTowards(text.characterSpacing, 10000f, Time.deltaTime*12);
            text.fontSize = Mathf.MoveTowards(text.fontSize, 100000f, Time.deltaTime*12);
            yield return null;
        }
    }

    private Image panel;
    private TextMeshProUGUI text;
    private bool inVictory;
    void Start()
    {
        // Expects the panel Image as this object's first child and the text as the panel's first
        // child; both start fully transparent.
        panel = transform.GetChild(0).GetComponent<Image>();
        text = panel.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, 0f);
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
        camShake = Camera.main.GetComponent<CameraShake>();
    }

    
}
