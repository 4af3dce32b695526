/*
 * A cannon that either fires along a fixed facing or, when isCannonLevel is set, acts as an enemy
 * that turns toward the player and shoots at it. Start stores the facing in the animator's
 * Horizontal and Vertical floats and, in enemy mode, starts cannonEnemy, which sets the Lit bool
 * every two seconds while the player is spotted and firing is allowed. fire plays effects, alerts
 * nearby enemies through makeSound and launches a ball through fireRoutine. takeDamage and
 * dealFireDamage lower health, and Update leaves enemy mode for good once it reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public enum Directions { up, down, left, right }

    private Animator animator;                    //animator component on the spawner
    private AudioSource blastSound;
    private ParticleSystem cannonParticles;

    public bool isCannonLevel;
    private bool spottedPlayer;
    /// <summary>
    /// Starts at 20, the same divisor used for the health bar, so 14 health fills it to 0.7.
    /// </summary>
    private float health = 20f;
    public UnityEngine.UI.Image healthBar;

    public GameObject cannonBall;               //game object we spawn
    public Directions direction;

    private GameObject shooter;
    private bool onFire;
    private bool dontFire;
    private Coroutine tutorialCoroutine;

    private void Start()         //assign variables
    {
        animator =  GetComponent<Animator>();
        blastSound = GetComponent<AudioSource>();
        cannonParticles =  GetComponentInChildren<ParticleSystem>();

        //assign correct facing direction 
        if (direction == Directions.up || direction == Directions.down)
        {
            // fire reads these floats back as the shot direction outside enemy mode, so up gives
            // (0, 1, 0).
            animator.SetFloat("Horizontal", 0);
            if (direction == Directions.up)
                animator.SetFloat("Vertical", 1);
            if (direction == Directions.down)
                animator.SetFloat("Vertical", -1);
        }
        else
        {
            animator.SetFloat("Vertical", 0);
            if (direction == Directions.right)
                animator.SetFloat("Horizontal", 1);
            if (direction == Directions.left)
                animator.SetFloat("Horizontal", -1);
        }

        if (isCannonLevel) //special setup for enemy cannon
        {
            spottedPlayer = false;
            // The first child is the part removed on death.
            shooter = transform.GetChild(0).gameObject;
            onFire = false;
            dontFire = false;
            StartCoroutine(cannonEnemy());
        }
    }

    private void Update()
    {
        if (isCannonLevel)
        {
            // Clearing isCannonLevel stops this branch from running again, and later shots use the
            // facing floats instead of aiming at the player.
            if (health <= 0)  // if enemy dies permantly break
            {
                transform.rotation = Quaternion.identity;
                isCannonLevel = false;
                Destroy(shooter);
            }
            else
            {
                healthBar.fillAmount = health / 20;

                // check if player is in line of sight in close range 
                if (inLineOfSight() && Vector3.Distance(transform.position, PlayerController.Player.transform.position) < 15f)
                {
                    spottedPlayer = true;
                    Flag flag = GameObject.Find("Flag").GetComponent<Flag>();
                    // The flag is looked up by name every frame the player is seen, but it is
                    // raised only if it is neither raised nor taken.
                    if (!flag.IsRaised && !flag.FlagTaken)
                    {
                        flag.raiseFlag(); //raise flag if on first level
                    }
                }

                if (spottedPlayer)
                {
                    Vector3 toPlayer = PlayerController.Player.transform.position - transform.position;
                    
                    //if player is in the radius of the cannon it will follow it until player moves out of this range
                    if (Vector3.Angle(Vector3.zero - transform.position, toPlayer) < 60)
                    {
                        dontFire = false;
                        float angle = Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg;
                        // A player straight to the right gives atan2 = 0, so the target z rotation
                        // is 90°.
                        Quaternion q = Quaternion.AngleAxis(angle + 90, Vector3.forward);
                        // Slerp by deltaTime*2 eases toward the target instead of snapping to it.
                        transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * 2f);
                    }
                    else
                    {
                        dontFire = true;
                    }
                }
            }
        }
    }

    ///Repeat fire for tutorial level
    IEnumerator repeatFire()
    {
        // Fires once a second until stopConstantFire stops the stored coroutine.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            fire();
        }
    }

    public void constantFire()
    {
        tutorialCoroutine = StartCoroutine(repeatFire());
    }

    public void stopConstantFire()
    {
        StopCoroutine(tutorialCoroutine);
    }

    private bool inLineOfSight(Transform target = null) // check if player is in the line of sight
    {
        if (target == null)
        {
            target = PlayerController.Player.transform;
        }
        Vector2 targetDirection = (target.position - transform.position).normalized; // direction towards player
        float targetDistance = Vector2.Distance(transform.position, target.position); // distance towards player
        // The ray starts one unit out from the centre toward the target, so colliders right at the
        // cannon are skipped.
        RaycastHit2D[] aimCast = Physics2D.RaycastAll(transform.position + (Vector3)targetDirection, targetDirection, targetDistance); // raycast towards player
        
        foreach (RaycastHit2D raycastHit in aimCast)
        {
            // Only wall tags block sight. Other hits are ignored, and no hits at all counts as in
            // sight.
            if (raycastHit.collider.transform.gameObject.tag == "Inner Wall" || raycastHit.collider.transform.gameObject.tag == "Outer Wall")
            { // if a wall is confronted return false 
                return false;
            }
        }
        return true;
    }

    public void resetState()//reset animation for second animation
    {
        animator.SetBool("Lit", false);
    }

    public void fire()
    {
        cannonParticles.Play();
        blastSound.Play();
        makeSound();

        Vector3 shootDirection;
        //set correct shootDirection 
        if (isCannonLevel)
        {
            // Enemy mode aims straight at the player, normalised so the ball speed stays 20.
            shootDirection = (PlayerController.Player.transform.position - transform.position).normalized; // shoot in player direction 
        }
        else
        {
            shootDirection = new Vector3(animator.GetFloat("Horizontal"), animator.GetFloat("Vertical"), 0);
        }
        StartCoroutine(fireRoutine(shootDirection));
    }

    public void takeDamage(float damage)
    {
        health -= damage;
        // Any damage makes the cannon aware of the player, even out of sight.
        spottedPlayer = true;
    }

    public void setFire()
    {
        // onFire keeps burns from stacking while one is already running.
        if (!onFire)
        {
            StartCoroutine(dealFireDamage());
        }
    }

    IEnumerator dealFireDamage()
    {
        onFire = true;
        
        // The third SpriteRenderer among the children is used as the fire sprite.
        SpriteRenderer fireSprite = GetComponentsInChildren<SpriteRenderer>()[2];
        if (fireSprite)
        {
            fireSprite.enabled = true;
        }

        int damage = 0;
        // Two ticks of 2 damage, one second apart, make 4 in total.
        while (damage < 4) // deal 4 damage in total
        {
            yield return new WaitForSeconds(1);
            takeDamage(2);
            damage += 2;
        }
        if (fireSprite)
        {
            fireSprite.enabled = false;
        }
        onFire = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Boomerang" &&
            collision.gameObject.GetComponent<BoomerangCollisions>().onFire)
        {
            animator.SetBool("Lit", true);
        }
    }

    private void makeSound()
    {
        float radius = 10f;
        // Enemy-tagged colliders within 10 units hear the shot. StealthDetection is taken from the
        // collider's object or else from its parents.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius);
        foreach (Collider2D col in colliders)
        {
            if (col.gameObject.tag == "Enemy")
            {
                StealthDetection stealthScript =  col.gameObject.GetComponent<StealthDetection>();
                if (stealthScript == null)
                {
                    stealthScript = col.gameObject.GetComponentInParent<StealthDetection>();
                }
                stealthScript.registerSound(this.gameObject, transform.position); // share noise with enemy if they are renderd by this cannon 
            }
            
        }
    }

    IEnumerator cannonEnemy()
    {
        // The loop ends once health drops to zero. Until the player is spotted, it checks again
        // every frame.
        while (health > 0)
        {
            if (spottedPlayer)
            {
                if (!dontFire)
                {
                    // dontFire skips lighting but keeps the two-second rhythm.
                    animator.SetBool("Lit", true);//loop between fire and reload
                }
                yield return new WaitForSeconds(2);
            }
            else
            {
                yield return null;
            }
        }
    }

    IEnumerator fireRoutine(Vector3 shootDirection) // instead of instatiating on animation, delays for a realistic render time
    {
        // Waits 0.02 seconds before spawning the ball.
        yield return new WaitForSeconds(0.02f);
        
        Quaternion initalRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        GameObject ballInstance = Instantiate(cannonBall, ballSpawnPoint(shootDirection), initalRotation);
        // Axis facings are unit length, so fixed cannons also shoot at speed 20.
        ballInstance.GetComponent<Rigidbody2D>().velocity = shootDirection * 20;
    }

    private Vector3 ballSpawnPoint(Vector3 shootDirection)
    {
        // Spawns 1.5 units ahead along the shot direction, for example (x, y+1.5) when facing up.
        return this.transform.position + shootDirection * 1.5f;
    }
}
