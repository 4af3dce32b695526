/*
 * Splits a flying boomerang in two when it passes through a Splitter-tagged trigger. The original
 * is turned 30 degrees one way, and BoomerangManager spawns a copy turned 30 degrees the other way
 * with the same speed and drag. A frame later the copy inherits fire and tornado effects. A static
 * counter caps splits across all boomerangs at three, and each boomerang returns its own splits to
 * that pool when destroyed.
 */
using System.Collections;
using UnityEngine;

public class SplitPower : MonoBehaviour
{
    private BoomerangState bmgState;
    private BoomerangCollisions collisions;
    private TornadoPower tornado;
    private BoomerangManager manager;
    private Rigidbody2D rb;
    private float birthTime;

    /// <summary>
    /// Shared across all boomerangs; reduced in OnDestroy and reset to 0 by
    /// SceneChanger.ReloadSceneAndResetStatics.
    /// </summary>
    [HideInInspector] public static int numActiveSplits = 0;
    private const int activeSplitNumMax = 3;
    
    private int numTimesThisOneSplit = 0;
    private const float splitAge = 0.03f;
    [HideInInspector] public bool clone = false; // a hack because of delayed destroy with splits

    void Start()
    {
        bmgState = GetComponent<BoomerangState>();
        rb = GetComponent<Rigidbody2D>();
        manager = PlayerController.Player.GetComponent<BoomerangManager>();
        tornado = GetComponent<TornadoPower>();
        collisions = GetComponent<BoomerangCollisions>();

        birthTime = Time.time;
        numTimesThisOneSplit = 0;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Splitter" && numActiveSplits < activeSplitNumMax
            && oldEnoughToSplit() && !bmgState.returningToPlayer())
        {
            split();
        }
    }

    private bool oldEnoughToSplit()
    {
        // A clone younger than 0.03 seconds can't split, so a copy spawned inside the splitter
        // isn't split again right away.
        if (!clone) // only clones do not split on frame they are created
            return true;
        float age = Time.time - birthTime;
        Debug.Log(age);
        return age > splitAge;
    }

    private void split()
    {
        numTimesThisOneSplit++;
        numActiveSplits++;
        StartCoroutine(splitCoroutine());
    }

    private IEnumerator splitCoroutine()
    {
        Vector3 velocity = rb.velocity;
        Vector3 dir = velocity.normalized;
        float magnitude = velocity.magnitude;

        // With forward along +z and a velocity of (10, 0), the two new velocities are about (8.66,
        // 5) and (8.66, -5), both of magnitude 10.
        Vector3 rightBoomerangVel = Quaternion.AngleAxis(30, transform.forward) * dir * magnitude;
        Vector3 leftBoomerangVel = Quaternion.AngleAxis(-30, transform.forward) * dir * magnitude;
        
        rb.velocity = rightBoomerangVel;

        Rigidbody2D newBoomerang = manager.spawnBoomerang(transform.position, leftBoomerangVel, rb.drag);
        BoomerangCollisions newCol = newBoomerang.GetComponent<BoomerangCollisions>();
        TornadoPower newTornado = newBoomerang.GetComponent<TornadoPower>();
        SplitPower newSplitPower = newBoomerang.GetComponent<SplitPower>();
        newSplitPower.clone = true; // pretty hacky since these might be in same frame even when delayed like this, so cant check by time

        yield return new WaitForEndOfFrame();  

        // pass this boomerangs effects
        newCol.onFire = collisions.onFire;
        if (tornado.isActive)
        {
            newTornado.enable();
        }
    }

    private void OnDestroy()
    {
        numActiveSplits -= numTimesThisOneSplit;
    }
}
