/*
 * Reacts to an outbound boomerang hitting things: each bounce plays a sound, alerts enemies within
 * a speed-based radius and shakes the camera less with every bounce. Once the boomerang starts
 * returning, Update turns this collider off for good. It also passes barrel contacts to the
 * tornado power on the same boomerang.
 */
using UnityEngine;

public class BoomerangBounce : MonoBehaviour
{
    private CameraShake cameraShake;
    private int bounceCount;
    private BoomerangManager manager;
    private BoomerangState bmg;
    private GameObject[] innerWalls;
    private GameObject[] outerWalls;
    private GameObject[] doors;
    private bool ignoredIW;
    private AudioSource bounceSound;
    private TornadoPower tornado;

    // Start is called before the first frame update
    private void Start()
    {
        bounceSound = GetComponent<AudioSource>();
        manager = PlayerController.Player.GetComponent<BoomerangManager>();
        outerWalls = GameObject.FindGameObjectsWithTag("Outer Wall");
        innerWalls = GameObject.FindGameObjectsWithTag("Inner Wall");
        doors = GameObject.FindGameObjectsWithTag("Door");
        bmg = GetComponentInParent<BoomerangState>();
        tornado = GetComponentInParent<TornadoPower>();
        cameraShake = Camera.main.GetComponent<CameraShake>();
        ignoredIW = false;
        bounceCount = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // ignoredIW latches, so the collider is disabled and a carried bomb dropped only on the
        // first returning frame.
        if (!ignoredIW && bmg.returningToPlayer())
        {
            ignoredIW = true;
            GetComponent<Collider2D>().enabled = false;
            if (tornado.isActive && tornado.type == TornadoPower.ChildType.bomb)
            {
                tornado.dropItem();
            }
        }
    }

    private float soundMagnitude(Vector3 velocity)
    {
        // The hearing radius grows slower than speed: speed 10 gives 10^0.7 ≈ 5.0 units.
        return Mathf.Pow(velocity.magnitude, 0.7f);
    }

    private float shakeMagnitude(Vector3 velocity)
    {
        // Fraction of the manager's maximum speed, so a full-speed throw gives 1.
        return velocity.magnitude / manager.maxVelocity();
    }

    private void makeSound(float magnitude)
    {
        var objs = Physics2D.OverlapCircleAll(transform.position, magnitude);
        foreach (var obj in objs)
        {
            if (obj.gameObject.tag == "Enemy")
            {
                var stealthDetection = obj.gameObject.GetComponent<StealthDetection>();
                if (stealthDetection == null)
                {
                    stealthDetection = obj.gameObject.GetComponentInParent<StealthDetection>();
                }

                // The sound is reported at the parent, the boomerang itself, not at this child
                // collider.
                stealthDetection.registerSound(transform.parent.gameObject, transform.parent.position);
            }
        }

        DebugExtension.DebugCircle(transform.parent.position, Vector3.forward, Color.green, magnitude, 2f, true);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!bmg.returningToPlayer())
        {
            bounceCount += 1;
            var velocity = GetComponentInParent<Rigidbody2D>().velocity;
            var magnitude = soundMagnitude(velocity);
            var shake = shakeMagnitude(velocity);
            bounceSound.volume = bmg.boomerangBounceVolume();
            bounceSound.pitch = bmg.boomerangBouncePitch();
            bounceSound.Play();
            makeSound(magnitude);
            // bounceCount only grows here, so the shake is divided by its square: the third bounce
            // shakes at 1/9 of the first at equal speed.
            cameraShake.Shake(CameraShake.ShakeType.Boomerang, shake / Mathf.Pow(bounceCount, 2));
        }

        if (tornado.isActive)
        {
            // A carried bomb is let go on barrel contact; a barrel with BossBarrel is instead
            // handed to the tornado to pick up.
            if (tornado.HoldingBomb() && collision.gameObject.tag == "Barrel")
            {
                tornado.dropItem();
            }

            if (collision.gameObject.tag == "Barrel" &&
                collision.gameObject.GetComponent<BossBarrel>() != null)
            {
                Debug.Log("Im here");
                tornado.pickupBarrel(collision.gameObject);
            }
        }
    }
}
