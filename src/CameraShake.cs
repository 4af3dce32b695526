using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the main camera around its resting place. The shake is an offset added on top of
/// wherever the camera controllers put the camera: each step takes the last offset away and adds
/// the new one, so OldCameraController and CameraManager keep moving the resting place underneath,
/// and when the shake ends the camera is left where they put it.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public enum ShakeType
    {
        /// <summary>Explosions.</summary>
        Normal,
        /// <summary>Cannon-ball hits.</summary>
        Cannon,
        /// <summary>Boomerang bounces; the caller lowers the magnitude with each bounce.</summary>
        Boomerang
    }

    /// <summary>
    /// Magnitudes above this shake no harder or longer.
    /// </summary>
    private const float maxMagnitude = 3f;

    /// <summary>
    /// The victory shake builds up over the six seconds of the victory sequence and dies away in
    /// the fade to black after it.
    /// </summary>
    private const float creditsBuildUpTime = 6f;
    private const float creditsDieAwayTime = 1f;
    private const float creditsStartAmplitude = 0.05f;
    private const float creditsPeakAmplitude = 0.4f;

    /// <summary>
    /// How far the camera sits from its resting place now; its z is always 0.
    /// </summary>
    private Vector3 offset = Vector3.zero;

    /// <summary>
    /// The running shake: it starts at full amplitude and fades to nothing at shakeEnd.
    /// </summary>
    private Coroutine shakeRoutine;
    private float amplitude;
    private float shakeStart;
    private float shakeEnd;

    private bool creditsShaking;

    /// <summary>
    /// True while a shake, or the victory shake, runs.
    /// </summary>
    public bool Shaking
    {
        get { return shakeRoutine != null || creditsShaking; }
    }

    /// <summary>
    /// Starts a shake whose strength and length grow with the magnitude. A shake weaker than what
    /// is left of the running one is lost in it; a stronger one takes over. It runs on real time,
    /// so it ends even while the game is paused or slowed.
    /// </summary>
    public void Shake(ShakeType type, float magnitude)
    {
        if (!(magnitude > 0f))
        {
            return;
        }
        magnitude = Mathf.Min(magnitude, maxMagnitude);

        float newAmplitude;
        float duration;
        switch (type)
        {
            case ShakeType.Cannon:
                newAmplitude = 0.25f * magnitude;
                duration = 0.15f + 0.2f * magnitude;
                break;
            case ShakeType.Boomerang:
                newAmplitude = 0.12f * magnitude;
                duration = 0.05f + 0.2f * magnitude;
                break;
            default:
                newAmplitude = 0.35f * magnitude;
                duration = 0.2f + 0.3f * magnitude;
                break;
        }

        float now = Time.unscaledTime;
        if (shakeRoutine != null && newAmplitude < currentAmplitude(now))
        {
            return;
        }
        amplitude = newAmplitude;
        shakeStart = now;
        shakeEnd = now + duration;
        if (shakeRoutine == null)
        {
            shakeRoutine = StartCoroutine(shake());
        }
    }

    /// <summary>
    /// The victory shake, started by VictoryFadeScript for its six-second sequence: it grows as
    /// the explosions spread, then dies away. It runs on scaled time, like the sequence.
    /// </summary>
    public IEnumerator CreditsShake()
    {
        creditsShaking = true;
        float start = Time.time;
        float elapsed = 0f;
        while (elapsed < creditsBuildUpTime + creditsDieAwayTime)
        {
            // The camera may be gone with its scene while another object runs this.
            if (this == null)
            {
                yield break;
            }
            float strength;
            if (elapsed < creditsBuildUpTime)
            {
                strength = Mathf.Lerp(creditsStartAmplitude, creditsPeakAmplitude, elapsed / creditsBuildUpTime);
            }
            else
            {
                strength = Mathf.Lerp(creditsPeakAmplitude, 0f, (elapsed - creditsBuildUpTime) / creditsDieAwayTime);
            }
            setOffset(Random.insideUnitCircle * strength);
            yield return null;
            elapsed = Time.time - start;
        }
        if (this == null)
        {
            yield break;
        }
        creditsShaking = false;
        if (shakeRoutine == null)
        {
            setOffset(Vector3.zero);
        }
    }

    private IEnumerator shake()
    {
        while (Time.unscaledTime < shakeEnd)
        {
            float strength = currentAmplitude(Time.unscaledTime);
            setOffset(Random.insideUnitCircle * strength);
            yield return null;
        }
        shakeRoutine = null;
        if (!creditsShaking)
        {
            setOffset(Vector3.zero);
        }
    }

    /// <summary>
    /// What is left of the running shake's amplitude: full at its start, nothing at its end.
    /// </summary>
    private float currentAmplitude(float now)
    {
        if (now >= shakeEnd)
        {
            return 0f;
        }
        return amplitude * (1f - Mathf.InverseLerp(shakeStart, shakeEnd, now));
    }

    /// <summary>
    /// Moves the camera by the change in offset only, so any move made by others since the last
    /// step is kept.
    /// </summary>
    private void setOffset(Vector3 newOffset)
    {
        newOffset.z = 0f;
        transform.position = transform.position - offset + newOffset;
        offset = newOffset;
    }
}
