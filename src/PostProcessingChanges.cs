/*
 * Drives two effects on the main camera's post-processing profile. Each frame, Update eases the
 * tonemapper's neutral black-in toward a darker target while the BoomerangManager reports slowed
 * time or the tutorial flag is set, and back toward the normal value otherwise. A hit starts a
 * coroutine that ramps chromatic aberration up, holds it, then fades it out. Both settings are
 * structs, so every change is copied out, edited and assigned back. Start must run first, since it
 * fetches the profile and zeroes the aberration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class PostProcessingChanges : MonoBehaviour
{
    private bool InTutorial;
    private PostProcessingProfile profile;
    private BoomerangManager bmg;
    private Coroutine HitCoroutine;
    private float blackInNormal = 0.01f;
    private float blackInTimeSlow = 0.06f;

    public void StartTutorial() {
        InTutorial = true;
    }

    public void StopTutorial() {
        InTutorial = false;
    }

    private void Start()
    {
        profile = Camera.main.GetComponent<PostProcessingBehaviour>().profile;
        bmg = GetComponent<BoomerangManager>();
        ChromaticAberrationModel.Settings chromaticAberration = profile.chromaticAberration.settings;

        chromaticAberration.intensity = 0.0f;
        profile.chromaticAberration.settings = chromaticAberration;
    }

    private void Update()
    {
        ColorGradingModel.Settings col = profile.colorGrading.settings;

        // Unscaled time keeps the fade going even when time is slowed. Darkening from 0.01 to 0.06
        // at 0.2 per second takes 0.25 s, and recovering at 0.1 per second takes 0.5 s.
        if (bmg.SlowingDownTime||InTutorial) col.tonemapping.neutralBlackIn = Mathf.MoveTowards(col.tonemapping.neutralBlackIn, blackInTimeSlow, Time.unscaledDeltaTime * 0.2f);
        else col.tonemapping.neutralBlackIn = Mathf.MoveTowards(col.tonemapping.neutralBlackIn,blackInNormal, Time.unscaledDeltaTime * 0.1f);

        profile.colorGrading.settings = col;
    }

    public void GetHitEffects() {
        // Stopping the running flash keeps two coroutines from fighting over the intensity. The
        // new one starts from whatever intensity is current.
        if (HitCoroutine != null) StopCoroutine(HitCoroutine);
        HitCoroutine = StartCoroutine(GetHitEffectsInternal());
    }

    private IEnumerator GetHitEffectsInternal()
    {
        ChromaticAberrationModel.Settings chromaticAberration = profile.chromaticAberration.settings;
        while (chromaticAberration.intensity < 0.6f)
        {
            // At 8 per scaled second, the intensity climbs from 0 to 0.6 in about 0.075 s.
            chromaticAberration.intensity = Mathf.MoveTowards(chromaticAberration.intensity, 0.6f, Time.deltaTime * 8.0f);
            profile.chromaticAberration.settings = chromaticAberration;
            yield return null;
        }

        // This wait and both ramps use scaled time, so slow motion stretches the whole flash.
        yield return new WaitForSeconds(0.3f);

        while(chromaticAberration.intensity > 0)
        {
            // At 0.4 per second, fading from 0.6 to 0 takes 1.5 s.
            chromaticAberration.intensity = Mathf.MoveTowards(chromaticAberration.intensity, 0.0f, Time.deltaTime * 0.4f);
            profile.chromaticAberration.settings = chromaticAberration;
            yield return null;
        }

    }
}
