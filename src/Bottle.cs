/*
 * Thrown bottle that moves toward a target given by setTarget at 8 units per second and breaks
 * once it comes within 0.3 units of it, or when destroy is called. Breaking hides it, disables its
 * collider, plays its sound if present, leaves a puddle and removes the object 3 seconds later.
 */
using UnityEngine;

public class Bottle : MonoBehaviour
{
    public GameObject puddle;
    float bottleSpeed=  8f;
    public int damage = 1;

    AudioSource breakSound;

    /// <summary>
    /// Until setTarget runs, the target is the zero vector, so the bottle heads for the world
    /// origin.
    /// </summary>
    Vector3 target;
    bool destroyed;
    float spawnTime;

    // Start is called before the first frame update
    void Start()
    {
        breakSound = GetComponent<AudioSource>();
        destroyed = false;
        spawnTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Vector3.Distance(transform.position, target) < .3f && !destroyed)
        {
            destroy();
        }

        // moves itself
        transform.position = Vector2.MoveTowards(transform.position, target, bottleSpeed * Time.deltaTime);
    }

    public bool Destroyed
    {
        get { return destroyed; }
    }

    public Vector3 throwVelocity()
    {
        Vector3 dir = (target - transform.position).normalized;
        // The bottle's age minus 1 second is clamped to 0.5 through 1.5, and the speed is 24 ×
        // delay^-0.1: about 25.7 at 0.5 and about 23.0 at 1.5.
        float delay = Mathf.Clamp(Time.time - spawnTime - 1f, 0.5f, 1.5f);
        float magnitude = Mathf.Pow(delay, -0.1f) * bottleSpeed * 3;
        return dir * magnitude;
    }

    /// <summary>
    /// The destroyed flag makes repeated calls do nothing.
    /// </summary>
    public void destroy()
    {
        if (!destroyed)
        {
            destroyed = true;
            GetComponentInChildren<SpriteRenderer>().enabled = false;
            GetComponent<Collider2D>().enabled = false;
            if (breakSound)
            {
                breakSound.Play();
            }
            Instantiate(puddle, transform.position, Quaternion.identity);
            if (gameObject)
            {
                Destroy(gameObject, 3f);
            }
            
        }
   
    }

    public void setTarget(Vector3 _target)
    {
        target = _target;
    }
}
