/*
 * Runs the blast spawned in place of a barrel: after 1.2 s it plays its sound, alerts nearby
 * enemies, shakes the camera, hides itself, and damages and pushes everything within 2 units, then
 * lingers 1.8 s before destroying itself.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BarrelExplosion : MonoBehaviour
{
    public GameObject firePrefab;
    public ParticleSystem fireCloudPrefab;
    public ParticleSystem smokeCloudPrefab;
    private int damage = 3;
    private CameraShake cameraShake;
    private AudioSource explosion;
    private float range = 2f;
    private float spawnTime;

    // Start is called before the first frame update
    private void Start()
    {
        cameraShake = Camera.main.GetComponent<CameraShake>();
        explosion = GetComponent<AudioSource>();
        StartCoroutine(explodeBarrel());
    }

    private IEnumerator explodeBarrel()
    {
        yield return new WaitForSeconds(1.2f);

        explosion.Play();
        makeSound();

        cameraShake.Shake(CameraShake.ShakeType.Normal, 1f);
        Invoke("playFireCloudParticle", 0.1f);

        gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // Disabling the collider before the overlap query keeps the explosion's own collider out
        // of the results.
        gameObject.GetComponent<Collider2D>().enabled = false;
        var objects = Physics2D.OverlapCircleAll(transform.position, range);
        foreach (var obj in objects)
        {
            var dir = (obj.transform.position - transform.position).normalized;
            // Push falls off with the inverse square root of distance: 20 at 1 unit, about 14.1 at
            // the 2-unit edge.
            dir *= Mathf.Pow(Vector3.Distance(obj.transform.position, transform.position), -0.5f) *
                   20f;
            if (obj.gameObject.tag == "Player")
            {
                // Looked up in parents because the hit collider may sit on a child object.
                var playerState = obj.GetComponentInParent<PlayerState>();
                playerState.TriggerKnockbackAndTakeDamage(damage, dir);
            }

            if (obj.gameObject.tag == "Enemy")
            {
                var enemyState = obj.GetComponentInParent<Enemy>();
                enemyState.takeDamage(damage);
                enemyState.triggerKnockback(dir, 15.0f);
            }

            if (obj.gameObject.tag == "Boss")
            {
                var bossState = obj.GetComponentInParent<BossStates>();
                bossState.takeDamage(damage);
            }

            if (obj.gameObject.tag == "Barrel")
            {
                // Barrels in range explode too, each spawning its own delayed explosion, so blasts
                // chain.
                obj.GetComponentInParent<Barrel>().explode();
            }
        }

        // The object stays alive but hidden so its AudioSource can keep playing the explosion
        // sound.
        yield return new WaitForSeconds(1.8f);
        Destroy(gameObject);
    }

    private void makeSound()
    {
        // Every Enemy-tagged collider within 10 units hears the blast; each must have a
        // StealthDetection on itself or a parent.
        var loudness = 10f;
        var objs = Physics2D.OverlapCircleAll(transform.position, loudness);
        foreach (var obj in objs)
        {
            if (obj.gameObject.tag == "Enemy")
            {
                var stealthDetection = obj.gameObject.GetComponent<StealthDetection>();
                if (stealthDetection == null)
                {
                    stealthDetection = obj.gameObject.GetComponentInParent<StealthDetection>();
                }

                stealthDetection.registerSound(gameObject, transform.position);
            }
        }
    }

    /// <summary>
    /// Called through Invoke by name 0.1 s after the blast, so renaming it breaks the delayed call.
    /// </summary>
    private void playFireCloudParticle()
    {
        var particleSys = Instantiate(fireCloudPrefab, transform.position, Quaternion.identity);
        particleSys.Play();
    }

    private void playSmokeCloudParticle()
    {
        var particleSys = Instantiate(smokeCloudPrefab, transform.position, Quaternion.identity);
        particleSys.Play();
    }
}
