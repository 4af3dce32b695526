/*
 * Drives a carryable bomb: picking it up starts a countdown and a red flash, and when time runs
 * out, or explode is called, it blasts everything within 2 units for 5 damage. A respawning bomb
 * leaves a fresh copy at its starting spot. Update owns the countdown, blink only colours the
 * sprite, and explodeBomb does the blast and destroys the object 1.8 s later.
 */
using System.Collections;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject firePrefab;
    public GameObject bombPrefab;
    public ParticleSystem fireCloudPrefab;
    public ParticleSystem smokeCloudPrefab;
    public GameObject tornadoTrigger;
    private int damage = 5;
    private CameraShake cameraShake;
    private AudioSource explosion;
    private bool hasExploded;
    private float range = 2f;
    private bool respawn;
    private bool pickedUp;
    private float spawnTime;
    private Vector3 startPos;
    private SpriteRenderer sprite;
    private float timeToLive;

    // Start is called before the first frame update
    private void Start()
    {
        cameraShake = Camera.main.GetComponent<CameraShake>();
        explosion = GetComponent<AudioSource>();
        startPos = transform.position;
        pickedUp = false;
        timeToLive = 5f;
        sprite = GetComponent<SpriteRenderer>();
        hasExploded = false;
    }

    private void Update()
    {
        if (pickedUp)
        {
            timeToLive -= Time.deltaTime;
            // hasExploded stops the countdown from starting a second blast on later frames while
            // the object lingers.
            if (timeToLive <= 0 && !hasExploded)
            {
                explode();
            }
        }
        else
        {
            // Clears any leftover red tint while the bomb is not carried.
            sprite.color = Color.white;
        }
    }

    public void explode()
    {
        StartCoroutine(explodeBomb());
    }

    public void pickUp(float blinkTime = 5f, bool _respawn = true)
    {
        // A second pickUp while carried is ignored, so the countdown is not restarted.
        if (!pickedUp)
        {
            respawn = _respawn;
            timeToLive = blinkTime;
            pickedUp = true;
            StartCoroutine(blink());
        }
    }

    private IEnumerator blink()
    {
        while (true)
        {
            sprite.color = Color.red;
            // Each wait reads the remaining time when it is created, so flashes speed up: 1 s
            // halves with 5 s left, 0.4 s with 2 s left; the loop ends when the object is
            // destroyed.
            yield return new WaitForSeconds(timeToLive / 5f);
            sprite.color = Color.white;
            yield return new WaitForSeconds(timeToLive / 5f);
        }
    }

    private IEnumerator explodeBomb()
    {
        hasExploded = true;
        if (respawn)
        {
            // The replacement is a new instance at the spot recorded in Start, scaled to 2.
            var realBomb = Instantiate(bombPrefab, startPos, Quaternion.identity);
            realBomb.transform.localScale = new Vector3(2f, 2f, 2f);
        }

        explosion.Play();

        cameraShake.Shake(CameraShake.ShakeType.Normal, 1f);
        Invoke("playFireCloudParticle", 0.1f);

        gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // Hiding the object and disabling its collider also keeps it out of the overlap query
        // below.
        gameObject.GetComponent<Collider2D>().enabled = false;
        var objects = Physics2D.OverlapCircleAll(transform.position, range);
        foreach (var obj in objects)
        {
            var dir = (obj.transform.position - transform.position).normalized;
            // Same falloff as the barrel blast: push 20 at 1 unit, about 14.1 at 2 units.
            dir *= Mathf.Pow(Vector3.Distance(obj.transform.position, transform.position), -0.5f) *
                   20f;
            if (obj.gameObject.tag == "Player")
            {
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
                // A Barrel-tagged collider is expected to carry either Barrel or BossBarrel on its
                // own object.
                if (obj.GetComponent<Barrel>())
                {
                    obj.GetComponent<Barrel>().explode();
                }
                else
                {
                    obj.GetComponent<BossBarrel>().explode();
                }
            }
        }

        yield return new WaitForSeconds(1.8f);
        Destroy(gameObject);
    }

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
