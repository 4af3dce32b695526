/*
 * Explosive barrel that destroys itself once it moves more than 2 units past the screen corner
 * markers, and explodes when hit by a burning boomerang or by another barrel's blast. Exploding
 * hides it, shakes the camera, and plays sound and fire effects. It then damages and knocks back
 * each tagged collider within 2 units, and with a 30 percent chance drops a health pickup on a
 * legal grid spot. The object is removed 3 seconds later, so the sound and the delayed particle
 * can still run.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BossBarrel : MonoBehaviour
{
    /// <summary>
    /// Set before any other work in explode, so barrels that set each other off explode once each
    /// and the chain ends.
    /// </summary>
    [HideInInspector] public bool hasExploded = false;
    public GameObject firePrefab;
    public ParticleSystem fireCloudPrefab;
    AStar aStar;
    HealthPickupManager hpr;

    int damage = 3;
    float range = 2f;
    float screenMaxY;
    float screenMinY;
    float screenMaxX;
    float screenMinX;
    AudioSource explosion;
    CameraShake cameraShake;
    float spawnTime;

    // Start is called before the first frame update
    void Start()
    {
        hasExploded = false;
        cameraShake = Camera.main.GetComponent<CameraShake>();
        explosion = GetComponent<AudioSource>();
        spawnTime = Time.time;
        aStar = PlayerController.Player.GetComponent<AStar>();
        hpr = PlayerController.Player.GetComponent<HealthPickupManager>();

        // Needs scene objects named "Top Left", "Bottom Left" and "Bottom Right"; each bound is
        // widened by 2 units.
        screenMaxY = GameObject.Find("Top Left").transform.position.y + 2; 
        screenMinY = GameObject.Find("Bottom Left").transform.position.y - 2;
        screenMaxX = GameObject.Find("Bottom Right").transform.position.x + 2; 
        screenMinX = GameObject.Find("Bottom Left").transform.position.x - 2;
    }

    // Update is called once per frame
    void Update()
    {
        if(transform.position.x > screenMaxX || transform.position.x < screenMinX || transform.position.y > screenMaxY || transform.position.y < screenMinY)
        {
            Destroy(gameObject);
        }
    }

    public void explode()
    {
        if(hasExploded)
        {
            return;
        }
        hasExploded = true;

        if(explosion == null)
        {
            return;
        }


        

       

        gameObject.GetComponentInChildren<SpriteRenderer>().enabled = false;
        // With its own collider disabled first, the overlap query below does not return this
        // barrel.
        GetComponent<Collider2D>().enabled = false;

        cameraShake.Shake(CameraShake.ShakeType.Normal, 1f);
        explosion.Play();
        // The string names the method; the 0.1 second delay stays inside the 3 second lifetime set
        // at the end.
        Invoke("playFireCloudParticle", 0.1f);

        Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        Instantiate(firePrefab, transform.position, rotation);

        Collider2D[] hit = Physics2D.OverlapCircleAll(transform.position, range);
        foreach (var item in hit)
        {
            Vector3 direction = (item.transform.position - transform.position).normalized;
            // Knockback weakens with barrel age, e.g. 12 at 1 s and 6 at 4 s. The age counts as at
            // least one physics step, so a barrel set off the frame it spawns pushes at about 85.
            float t = Mathf.Max(Time.time - spawnTime, Time.fixedDeltaTime);
            direction = direction * Mathf.Pow(t, -0.5f) * 12;
            if (item.gameObject.tag == "Player")
            {
                // The tag is read from the hit collider but the component from its root object, so
                // child colliders of a character also count.
                var player = item.gameObject.transform.root.GetComponent<PlayerState>();
                if (player)
                {
                    player.TriggerKnockbackAndTakeDamage(damage, direction);
                }
            }
            if (item.gameObject.tag == "Enemy")
            {
                var charac = item.gameObject.transform.root.GetComponent<Enemy>();
                if (charac)
                {
                    charac.takeDamage(damage);
                    // Enemies take damage plus a knockback call with 15; the boss only takes
                    // damage.
                    charac.triggerKnockback(direction, 15);
                }
            }
            if (item.gameObject.tag == "Boss")
            {
                // boss has its own states
                var boss = item.gameObject.transform.root.GetComponent<BossStates>();
                if (boss)
                {
                    boss.takeDamage(damage);
                }
                
            }
            if (item.gameObject.tag == "Barrel")
            {
                var barrel = item.gameObject.transform.root.GetComponent<BossBarrel>();
                if (barrel)
                {
                    // Chain reaction: another barrel in range explodes at once, inside this loop.
                    barrel.explode();
                }

            }
        }
        // The pickup drops on about 30 percent of explosions.
        if (Random.Range(0, 1f) > .7f)
        {
            int counter = 0;
            Vector3 center = transform.position;
            Vector3 movePos = center;
            // If the barrel's own spot is not legal, it tries up to 100 random points exactly 2
            // units away; if none is legal, the last one tried is used.
            while (!aStar.legalPositionInGrid(movePos) && counter < 100)
            {
                counter++;
                if (counter > 100)
                {
                    Debug.LogError("Doesn't work!");
                }
                movePos = center + (Vector3)(Random.insideUnitCircle.normalized * 2);
            }
            hpr.spawnHealthPickup(movePos);
        }

        Destroy(gameObject, 3);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // Any collision marks the barrel's movement as hit; only a boomerang that is on fire makes
        // it explode.
        BarrelMovement barrelMovement = GetComponent<BarrelMovement>();
        if (barrelMovement != null)
        {
            barrelMovement.hit = true;
        }
        if (other.gameObject.tag == "Boomerang" && other.gameObject.GetComponent<BoomerangCollisions>().onFire)
        {
            explode();
        }
    }


    

    void playFireCloudParticle()
    {
        ParticleSystem instantiate = Instantiate(fireCloudPrefab, transform.position, Quaternion.identity);
        instantiate.Play();
        
    }
}
