/*
 * Makes a light flicker by driving its intensity and range together from one Perlin noise track
 * around their starting values.
 */
using UnityEngine;

public class DynamicFlame : MonoBehaviour
{
    private Light light;
    // these two stay the same
    private float baseIntensity;
    private float baseRange;
    private const float deltaIntensity = .15f;
    private const float deltaRange = 1f;

    private float random;

    private float minIntensity;
    private float maxIntensity;
    private float minRange;
    private float maxRange;

    void Start()
    {
        light = GetComponent<Light>();
        // A random row in the noise field, so that different flames sample different tracks and
        // don't flicker in step.
        random = Random.Range(0f, 65535f);

        baseIntensity = light.intensity;
        baseRange = light.range;

        minIntensity = baseIntensity - deltaIntensity;
        maxIntensity = baseIntensity + deltaIntensity;

        minRange = baseRange - deltaRange;
        maxRange = baseRange + deltaRange;
    }


    void Update()
    {
        float perlin = Mathf.PerlinNoise(random, Time.time * 10);
        // Lerp clamps the noise to 0..1. With a base intensity of 1, the intensity varies between
        // 0.85 and 1.15, and the range varies by one unit either way.
        light.intensity = Mathf.Lerp(minIntensity, maxIntensity, perlin);
        light.range = Mathf.Lerp(minRange, maxRange, perlin);
    }
}
