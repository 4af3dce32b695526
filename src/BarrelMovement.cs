using UnityEngine;

/// <summary>
/// Belongs on the barrels that the boss throws (BossStates.throwBarrel spawns them with a velocity
/// toward the player). It keeps the thrown barrel rolling at its throw velocity, with no drag, until
/// BossBarrel reports that something struck it; from then on the barrel's drag slows it to a stop.
/// </summary>
public class BarrelMovement : MonoBehaviour
{
    /// <summary>
    /// Set by BossBarrel when something strikes the barrel.
    /// </summary>
    [HideInInspector]
    public bool hit;

    /// <summary>
    /// The drag that stops a struck barrel when the prefab itself has none.
    /// </summary>
    private const float defaultStopDrag = 3f;

    private Rigidbody2D rb;
    private Vector2 rollVelocity;
    private float stopDrag;
    private bool stopping;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // The thrower sets the velocity right after spawning the barrel, before this Start runs.
        rollVelocity = rb.velocity;
        stopDrag = rb.drag > 0f ? rb.drag : defaultStopDrag;
        rb.drag = 0f;
        stopping = false;
    }

    void FixedUpdate()
    {
        if (hit)
        {
            if (!stopping)
            {
                stopping = true;
                rb.drag = stopDrag;
            }
            return;
        }
        // A velocity given after Start is taken as the throw.
        if (rollVelocity.magnitude == 0f)
        {
            rollVelocity = rb.velocity;
            return;
        }
        rb.velocity = rollVelocity;
    }
}
