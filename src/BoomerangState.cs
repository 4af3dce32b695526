/*
 * Drives a thrown boomerang after launch: it flies under physics until its speed drops to the
 * return threshold, then switches to a return state in which Update steers it toward the player by
 * rotating and translating it, while FixedUpdate raises the Rigidbody2D drag. Being out too long,
 * getting close, or an outside call-back each pick faster speed goals and a steeper drag ramp.
 * Each frame it also picks one of four AudioSources from the tornado and fire flags, fades the
 * others out, swaps the fire and regular trail objects, and spins the child sprite. A tryCatch
 * request destroys it if the player is within catch distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangState : MonoBehaviour
{
    public GameObject smokePrefab;

    /// <summary>
    /// Only Start sets Going, so once a boomerang is Returning it stays Returning until it is
    /// destroyed.
    /// </summary>
    public enum AirState
    {Going, Returning }
    AirState state;
    TornadoPower tornadoPower;

    Rigidbody2D rb;
    Transform player;
    /// <summary>
    /// The four sources are taken by index from GetComponents in Start, so component order on the
    /// object decides the roles: 0 normal, 1 fire boomerang, 2 fire tornado, 3 tornado.
    /// </summary>
    AudioSource normalSound, fireBoomerangSound, fireTornadoSound, tornadoSound;
    AudioSource prevSound;
    BoomerangCollisions boomerangCollisions;
    BoomerangManager manager;
    Transform child;
    GameObject fireTrails;
    GameObject regularTrails;
    bool InTutorial;
    /// <summary>
    /// Only beenOutTooLong sets this, and nothing in this class clears it; once true it selects the
    /// fastest drag ramp and the fixed high steering goals.
    /// </summary>
    bool outTooLong;
    bool calledBackBoomerang;
    bool catchingBoomerang;
    int counter;
    /// <summary>
    /// Time.time at the start of the return, compared against maxReturnStateTime to force the fast
    /// return after 2 seconds.
    /// </summary>
    float returnStartTime;
    /// <summary>
    /// travelSpeed and turnSpeed are the live steering values; each frame they move toward the goal
    /// values at a capped rate, so a change of mode eases in instead of jumping.
    /// </summary>
    float travelSpeed;
    float turnSpeed;
    float goalTurnSpeed;
    float goalTravelSpeed;

    const float speedUpReturnDistance = 5f;
    const float stopFireDistance = 5f;
    const float maxReturnStateTime = 2f;
    public const float boomerangReturnDestroyDistance = 1.7f;
    /// <summary>
    /// Radius within which a tryCatch succeeds; it is larger than boomerangReturnDestroyDistance,
    /// so a catch can end the flight before the boomerang reaches the player.
    /// </summary>
    public const float catchDistance = 3f;

    //Should match with BoomerangManager's threshold
    public const float boomerangReturnThreshold = 15;

    public AirState State
    {
        get {
            return state;
        }
    }
    /// <summary>
    /// Needs PlayerController.Player already set, at least four AudioSources, a child at index 0 to
    /// spin, and children named "Fire Trails" and "Regular Trails".
    /// </summary>
    void Start()
    {
        state = AirState.Going;
        calledBackBoomerang = false;
        catchingBoomerang = false;

        // transform.Find returns null when no child has that name, so a missing trail child makes
        // Start throw here.
        fireTrails = transform.Find("Fire Trails").gameObject;
        regularTrails = transform.Find("Regular Trails").gameObject;

        tornadoPower = GetComponent<TornadoPower>();
        player = PlayerController.Player.transform;
        manager = player.GetComponent<BoomerangManager>();
        rb = GetComponent<Rigidbody2D>();

        normalSound = GetComponents<AudioSource>()[0];
        fireBoomerangSound = GetComponents<AudioSource>()[1];
        fireTornadoSound = GetComponents<AudioSource>()[2];
        tornadoSound = GetComponents<AudioSource>()[3];

        boomerangCollisions = GetComponent<BoomerangCollisions>();

        child = transform.GetChild(0);
        counter = 0;

        prevSound = normalSound;
    }

    public bool CalledBackBoomerang
    {
        get {
            return calledBackBoomerang;
        }
    }

    /// <summary>
    /// With drag at 0 and velocity cut to 30 percent (50 becomes 15), the boomerang drifts slowly
    /// at constant speed, because Update skips the state logic and FixedUpdate leaves drag alone
    /// while InTutorial is set.
    /// </summary>
    public void StartTutorial()
    {
        InTutorial = true;
        rb.drag = 0;
        rb.velocity *= 0.3f;
    }

    public void StopTutorial()
    {
        InTutorial = false;
    }

    void Update()
    {
        // Each catch request is checked once: within 3 units the tornado is disabled and the
        // object destroyed, otherwise the request is dropped.
        if(catchingBoomerang)
        {
            if (Vector2.Distance(player.position, transform.position) < catchDistance)
            {
                tornadoPower.disable();
                Destroy(gameObject);
            }
            else
            {
                //Currently just stops catching if player can't reach boomerang.
                catchingBoomerang = false;
            }
        }

        if(!InTutorial)
        {
            if (state.Equals(AirState.Going))
            {
                // At a speed of 15 or less Going turns into Returning; a throw that slows under
                // drag from 40 begins returning on the first frame its speed reaches 15.
                if(rb.velocity.magnitude <= boomerangReturnThreshold)
                {
                    StartReturning();
                }
            }

            if (state.Equals(AirState.Returning))
            {
                float dist = Vector2.Distance(transform.position, player.position);
                // Either more than 2 seconds in the return or coming within 5 units of the player
                // calls beenOutTooLong; the outTooLong guard makes this a one-time switch.
                if (!outTooLong && Time.time - returnStartTime > maxReturnStateTime)
                {
                    beenOutTooLong();
                }
                else if (!outTooLong && dist < speedUpReturnDistance)
                {
                    //Speeds up return state when close.
                    beenOutTooLong();
                }

                // Within 1.7 units the boomerang counts as back and is destroyed; farther out it
                // keeps steering. The steering formulas raise distance to a negative power, and
                // this check keeps that distance above 1.7.
                if (dist > boomerangReturnDestroyDistance)
                {
                    returnToPlayer();
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
        
        // Sound, trails and spin run every frame, in the tutorial too.
        playBoomerangSound();
        displaySmokeTrail();
        spin();
    }


    /// <summary>
    /// Drag moves toward 30 at 25 per second when out too long or called back, otherwise toward 6
    /// at 3 per second; from 0, the fast ramp reaches 30 in 1.2 seconds and the slow one reaches 6
    /// in 2 seconds. This bleeds off the physics velocity left from the throw, while returnToPlayer
    /// moves the transform directly.
    /// </summary>
    void FixedUpdate()
    {
        //Handles the slow-down of the Boomerang while returning
        if (!InTutorial && state.Equals(AirState.Returning))
        {
            if (outTooLong)
            {
                rb.drag = Mathf.MoveTowards(rb.drag, 30f, Time.fixedDeltaTime * 25f);
            }
            else if (calledBackBoomerang)
            {
                rb.drag = Mathf.MoveTowards(rb.drag, 30f, Time.fixedDeltaTime * 25f);
            }
            else
            {
                rb.drag = Mathf.MoveTowards(rb.drag, 6f, Time.fixedDeltaTime * 3f);
            }
        }
    }

    /// <summary>
    /// Public and also used by callBack. It aims the boomerang 60 degrees counter-clockwise off the
    /// line to the player, so the return starts as a wide curve, and restarts travelSpeed at 6.
    /// </summary>
    public void StartReturning()
    {
        returnStartTime = Time.time;
        state = AirState.Returning;
        tornadoPower.disable();
        Vector3 dir = (player.position - transform.position).normalized;
        // Atan2 gives the heading in degrees with 0 along +x, which matches the local-x Translate
        // in returnToPlayer.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion remRotation = Quaternion.AngleAxis(angle + 60, Vector3.forward);
        transform.rotation = remRotation;
        travelSpeed = 6;
    }

    /// <summary>
    /// Turns toward a heading slightly off the direct line to the player, eases the speeds toward
    /// the goals for the current mode, then moves forward along its own x axis.
    /// </summary>
    void returnToPlayer()
    {
        float dist = Vector2.Distance(transform.position, player.position);
        Vector3 dir = (player.position - transform.position).normalized;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        //need to multiply angle differently depending on distance from player
        float speedUpMultiplier = Mathf.Lerp(6, 1, Mathf.Clamp(dist - boomerangReturnThreshold, 0, boomerangReturnThreshold) / boomerangReturnThreshold);
        // The multiplier is 6 at 15 units or closer and 1 at 30 or more, linear between. At 22.5
        // units it is 3.5, giving a 7 degree offset; close in, the offset is 12 degrees.
        float anglePushMultiplier = 2f * speedUpMultiplier;
        Quaternion remRotation = Quaternion.AngleAxis(angle + anglePushMultiplier, Vector3.forward);

        if (outTooLong)
        {
            goalTravelSpeed = 100;
            goalTurnSpeed = 30;
            travelSpeed = Mathf.MoveTowards(travelSpeed, goalTravelSpeed, Time.deltaTime * 19);
            turnSpeed = Mathf.MoveTowards(turnSpeed, goalTurnSpeed, Time.deltaTime * 30);
        }
        else if (calledBackBoomerang)
        {
            // Called back: the goals fall with distance. At 9 units the turn goal is 30/3 = 10 and
            // the travel goal is about 300/1.93 ≈ 155.
            goalTurnSpeed = 30f* Mathf.Pow(dist, -0.5f);
            goalTravelSpeed = 300f * Mathf.Pow(dist, -0.3f);
            travelSpeed = Mathf.MoveTowards(travelSpeed, goalTravelSpeed, Time.deltaTime * 19);
            turnSpeed = Mathf.MoveTowards(turnSpeed, goalTurnSpeed, Time.deltaTime * 30);
        }
        else
        {
            // Default return: at 9 units, 9^-0.4 ≈ 0.415, giving a turn goal near 5 and a travel
            // goal near 104. Turn speed changes only 10 per second here, against 30 in the other
            // modes.
            goalTurnSpeed = 12f* Mathf.Pow(dist, -0.4f);
            goalTravelSpeed = 250f* Mathf.Pow(dist, -0.4f);
            travelSpeed = Mathf.MoveTowards(travelSpeed, goalTravelSpeed, Time.deltaTime * 19);
            turnSpeed = Mathf.MoveTowards(turnSpeed, goalTurnSpeed, Time.deltaTime * 10);
        }

        // Quaternion.Lerp clamps t to 0..1; a turn speed of 30 at 60 fps gives t = 0.5, covering
        // half the remaining angle each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, remRotation, Time.deltaTime * turnSpeed);

        // Translate works in local space by default, so the boomerang travels in the direction the
        // rotation above points it.
        transform.Translate(Vector3.right * Time.deltaTime * travelSpeed);
    }

    void spin()
    {
        // Spins only the child at 2500 degrees per second, so the spin does not touch the parent
        // heading that Translate follows.
        child.Rotate(Vector3.forward, Time.deltaTime * 2500);
    }

    void displaySmokeTrail()
    {
        if (boomerangCollisions.onFire || boomerangCollisions.ManualStopFire)
        {
            fireTrails.SetActive(true);
            regularTrails.SetActive(false);
        }
        else
        {
            fireTrails.SetActive(false);
            regularTrails.SetActive(true);
        }
    }

    /// <summary>
    /// When called while Going, it skips StartReturning, so returnStartTime, the tornado and the
    /// heading stay as they were.
    /// </summary>
    public void beenOutTooLong()
    {
        state = AirState.Returning;
        outTooLong = true;
    }

    /// <summary>
    /// Waits one end of frame, or four while Returning, then spawns one smoke sprite near the given
    /// position and fades it over 20 frames. The smoke is destroyed after 0.5 seconds either way.
    /// </summary>
    IEnumerator displaySingleSmokeSprite(Vector3 position, float curBoomerangSpeed)
    {
        yield return new WaitForEndOfFrame();
        if (state.Equals(AirState.Returning))
        {
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        float offSetRange = .1f;
        // Jitters each axis by up to 0.1 and sets z to 0.
        Vector3 randomizedPos = new Vector3(position.x + Random.Range(-offSetRange, offSetRange), position.y + Random.Range(-offSetRange, offSetRange), 0);
        GameObject newSmoke = Instantiate(smokePrefab, randomizedPos, Quaternion.identity);
        Destroy(newSmoke, 0.5f);

        // making trail dissipate faster
        if (boomerangCollisions.onFire)
        {
            Color cur = newSmoke.GetComponent<SpriteRenderer>().color;

            for (int i = 0; i < 20; i++)
            {
                // Unity's == reports a destroyed object as null, so the fade stops once the 0.5
                // second Destroy takes effect.
                if (newSmoke == null)
                {
                    yield break;
                }

                float t = i / 20f;
                // Fire smoke goes from black toward grey 0.5 as alpha falls from 1; at i = 10 both
                // grey and alpha are 0.25 and 0.5. The last step uses t = 0.95, so alpha ends near
                // 0.05.
                float newRGB = Mathf.Lerp(0f, 0.5f, t);
                float newA = Mathf.Lerp(1, 0, t);
                newSmoke.GetComponent<SpriteRenderer>().color = new Color(newRGB, newRGB, newRGB, newA);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // Non-fire smoke is scaled to 0.6 and keeps its colour; only the alpha fades.
            newSmoke.transform.localScale = new Vector3(.6f, .6f);
            Color cur = newSmoke.GetComponent<SpriteRenderer>().color;
            for (int i = 0; i < 20; i++)
            {
                if (newSmoke == null)
                {
                    yield break;
                }

                float t = i / 20f;
                float newA = Mathf.Lerp(1, 0, t);
                newSmoke.GetComponent<SpriteRenderer>().color = new Color(cur.r, cur.g, cur.b, newA);
                yield return new WaitForEndOfFrame();
            }
        }
    }


    /// <summary>
    /// Volume rises linearly as the boomerang nears the player: the source's minimum at 12 units or
    /// more, its maximum at 0. The normal sound at 6 units gets 0.4 + 0.5 × 0.6 = 0.7.
    /// </summary>
    float boomerangVolumeCalculation(AudioSource s)
    {
        float maxVolume = MaxVolume(s);
        float minVolume = MinVolume(s);

        float maxDist = 12;
        float distance = Vector3.Distance(transform.position, player.transform.position);
        float lerpToValue = Mathf.Clamp(maxDist - distance, 0, maxDist) / maxDist;

        float returnNum = minVolume + lerpToValue * (maxVolume - minVolume);
        return returnNum;
    }

    public float boomerangBounceVolume()
    {
        return 1;
    }

    /// <summary>
    /// Maps the current speed within the manager's velocity range onto pitch 0.4 to 1.1, clamped; a
    /// speed halfway through the range gives 0.75. The tutorial always uses 0.4.
    /// </summary>
    public float boomerangBouncePitch()
    {
        if (InTutorial)
        {
            return 0.4f;
        }
        float minPitch = 0.4f;
        float maxPitch = 1.1f;

        float speedRange = manager.velocityRange();
        float lerpToValue = Mathf.Clamp((rb.velocity.magnitude - manager.minVelocity()) / speedRange, 0, 1);

        float returnNum = minPitch + lerpToValue * (maxPitch - minPitch);
        return returnNum;
    }

    float boomerangPanStereoCalculation()
    {
        Vector3 directionBoomerang = transform.position - player.position;
        // Only the sign of the horizontal offset matters: 2 when the boomerang is right of the
        // player, -2 when left, with no change by distance.
        float returnNum = 2f * (directionBoomerang.x / Mathf.Abs(directionBoomerang.x));
        return returnNum;
    }

    /// <summary>
    /// The tornado sound spans 0.1 to 0.8 volume; every other source spans 0.4 to 1.
    /// </summary>
    float MaxVolume(AudioSource s)
    {
        if(s.Equals(tornadoSound))
        {
            return 0.8f;
        }
        else
        {
            return 1f;
        }
    }

    float MinVolume(AudioSource s)
    {
        if (s.Equals(tornadoSound))
        {
            return 0.1f;
        }
        else
        {
            return 0.4f;
        }
    }

    /// <summary>
    /// The chosen source is set up and started if it is silent. Each other source fades at 0.6 per
    /// second and is stopped and disabled once it is not playing or below 0.01, so a switch fades
    /// out the old sound; from volume 1 that takes about 1.65 seconds.
    /// </summary>
    void playBoomerangSound()
    {
        AudioSource currentAudio = currentBoomerangSound();
        currentAudio.volume = boomerangVolumeCalculation(currentAudio);
        currentAudio.panStereo = boomerangPanStereoCalculation();
        currentAudio.pitch = InTutorial ? 0.8f : 1f;
        // Turns back on a source that an earlier frame disabled after it faded out; a disabled
        // AudioSource does not play.
        currentAudio.enabled = true;

        if (!currentAudio.isPlaying)
        {
            currentAudio.Play();
        }

        AudioSource[] allAudio = GetComponents<AudioSource>();
        foreach(AudioSource audio in allAudio)
        {
            if(!audio.Equals(currentAudio))
            {
                if(!audio.isPlaying || audio.volume < 0.01f)
                {
                    audio.Stop();
                    audio.enabled = false;
                }
                else
                {
                    audio.volume = Mathf.MoveTowards(audio.volume, 0f, Time.deltaTime * 0.6f);
                }
                
            }
        }
    }

    /// <summary>
    /// Tornado and fire flags pick one of the four sources: tornado with fire, tornado, fire, or
    /// normal.
    /// </summary>
    AudioSource currentBoomerangSound()
    {
        if(tornadoPower.isActive)
        {
            return boomerangCollisions.onFire ? fireTornadoSound : tornadoSound;
        }

        return boomerangCollisions.onFire ? fireBoomerangSound : normalSound;

    }

    /// <summary>
    /// Runs StartReturning first, then replaces its 60 degree aim with 20 degrees and its
    /// travelSpeed of 6 with 10. The physics velocity is capped at 80 so the fast drag ramp has
    /// less speed to remove.
    /// </summary>
    public void callBack()
    {
        StartReturning();
        calledBackBoomerang = true;
        Vector3 dir = (player.position - transform.position).normalized;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion remRotation = Quaternion.AngleAxis(angle + 20, Vector3.forward);
        transform.rotation = remRotation;
        travelSpeed = 10;

        if(rb.velocity.magnitude > 80)
        {
            rb.velocity = rb.velocity.normalized * 80;
        }
    }

    /// <summary>
    /// Only raises a flag; the distance check happens in the next Update.
    /// </summary>
    public void tryCatch()
    {
        catchingBoomerang = true;
    }

    public bool returningToPlayer()
    {
        return state.Equals(AirState.Returning);
    }

    public bool Going()
    {
        return state.Equals(AirState.Going);
    }
}
