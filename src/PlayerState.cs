/*
 * Tracks the player's health, damage, knockback, burning, keys and death. Static health and
 * keyCount carry values across scene loads; Awake pushes health into the Health component and
 * Update copies it back each frame. Damage arrives through TriggerKnockbackAndTakeDamage, bottles
 * entering the trigger included, which lowers health, sets a knockback velocity and starts an
 * invincibility blink. At zero health DeathSequence sets PauseMenuScript's flags, cancels any
 * boomerang aim, pans and zooms the camera onto the player, waits for the death animation and
 * opens the death menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerState : MonoBehaviour
{
    /// <summary>
    /// Static so health carries across scene loads; PauseMenuScript resets it to 10 when skipping a
    /// level or leaving for the menu.
    /// </summary>
    [HideInInspector]
    public static float health = 10f;

    [HideInInspector]
    public static int keyCount;

    public GameObject HurtSoundRandomizer;
    private PlayRandomSound hurtSounds;

    private Camera cam;

    private Rigidbody2D rb;

    private bool onFire;

    private PostProcessingChanges PostProcessingChanges;

    private PlayerController playerController;

    private BoomerangManager bmg;

    private AudioSource heartBeat;

    private SceneController sc;

    private SpriteRenderer sp;

    private Animator animator;

    private Health healthScript;

    private float blinkDuration = 0.5f;
    private float blinkStartTime;

    private float suspicion;

    private float damageTimer;

    private bool invincible;
    private const float iTime = 2.0f; // in seconds

    private bool startedDying;

    public bool StartedDying { get => startedDying; }

    void Awake()
    {
        this.GetComponent<Health>().health = health;
        this.GetComponent<Health>().maxHealth = 10f;
        invincible = false;
        Enemy.flagRunner = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        blinkStartTime = 0;
        suspicion = 0;
        invincible = false;
        onFire = false;
        cam = Camera.main;
        hurtSounds = Instantiate<GameObject>(HurtSoundRandomizer).GetComponent<PlayRandomSound>();
        PostProcessingChanges = GetComponent<PostProcessingChanges>();
        this.bmg = GetComponent<BoomerangManager>();
        playerController = GetComponent<PlayerController>();
        healthScript = GetComponent<Health>();
        rb = GetComponent<Rigidbody2D>();
        sc = GetComponent<SceneController>();
        heartBeat = GetComponents<AudioSource>()[4];
        animator = GetComponentInChildren<Animator>();
        sp = transform.Find("sprite").GetComponent<SpriteRenderer>();
        sc.setInitialPosition();
    }

    // Update is called once per frame
    void Update()
    {
        if (PauseMenuScript.GamePaused) { return; }
        health = this.GetComponent<Health>().health;
        // Death starts only once, guarded by startedDying; at 2 health or less a heartbeat plays
        // and the sprite toggles red and white every 0.5 s while not invincible.
        if (this.GetComponent<Health>().health <= 0f && !startedDying)
        {
            StartCoroutine(DeathSequence());
        }
        else if (this.GetComponent<Health>().health <= 2f) {
            if (!heartBeat.isPlaying) {
                heartBeat.Play();
            }
            if (!invincible && Time.time - blinkStartTime > blinkDuration)
            {
                blinkStartTime = Time.time;
                if (sp.color == Color.red)
                {
                    sp.color = Color.white;
                }
                else
                {
                    sp.color = Color.red;
                }
            }
        }
        else {
            heartBeat.Stop();
            if (!invincible) {
                sp.color = Color.white;
            }
        }
    }

    IEnumerator DeathSequence() {
        this.sp.color = Color.white;
        startedDying = true;
        PauseMenuScript.WaitingToDie = true;
        PauseMenuScript.InDeathScreen = true;
        PauseMenuScript.GamePaused = true;
        // WaitingToDie stops PauseMenuScript from zeroing the time scale, and any aim or charge is
        // cancelled frame by frame until BoomerangManager reports none, with time kept at 1.
        while (bmg.aimingOrCharging())
        {
            bmg.handleCancel();
            bmg.StopCharging();
            bmg.stopAimingBoomerang();
            Time.timeScale = 1;
            yield return null;
        }
        Time.timeScale = 1;
        Transform camTrans = cam.transform;
        // The camera aims 0.1 left of and 0.95 below the player at its own depth, recomputed each
        // frame so it follows a moving body.
        Vector3 endPos = new Vector3(transform.position.x - 0.1f, transform.position.y - 0.95f, camTrans.position.z);
        Vector3 startPos = camTrans.position; 

        float startSize = cam.orthographicSize;
        float endSize = 5;

        float t = 0;
        while (t < 1f)
        {
            endPos = new Vector3(transform.position.x - 0.1f, transform.position.y - 0.95f, camTrans.position.z);
            camTrans.position = Vector3.Lerp(startPos, endPos, t);
            cam.orthographicSize = Mathf.Lerp(startSize, endSize, t);
            // t rises 0.7 per second, so the zoom to size 5 takes about 1.4 s and the death
            // animation starts about 1 s in.
            t += Time.deltaTime * 0.7f;
            if (t > 0.7 && !this.animator.GetBool("Death")) {
                this.animator.SetBool("Death", true);
            }
            yield return null;
        }

        while (!this.animator.GetBool("Completely Dead")) {
            yield return null;
        }

        // Realtime wait, then OpenDeathMenu, which sets the time scale to 0.
        yield return new WaitForSecondsRealtime(1f);
        PauseMenuScript.WaitingToDie = false;
        PauseMenuScript.Instance.OpenDeathMenu();
    }

    private void OnDestroy() {
        StopCoroutine(invincibilityBlink());    
        invincible = false;
    }

    public bool OnFire { get => onFire; }

    IEnumerator invincibilityBlink()
    {
        invincible = true;
        var maxTime = 0.5f;
        var startWaitTime = Time.time;
        // Invincibility covers up to 0.5 s waiting for the getup state plus about 2 s of blinking:
        // four cycles of 0.25 s at alpha 0.2 and 0.25 s fully opaque.
        var info = this.animator.GetCurrentAnimatorStateInfo(0);
        while (!info.IsTag("getup")) {
            if (Time.time - startWaitTime > maxTime) {
                break;
            }
            info = this.animator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        float startTime = Time.time;
        while (Time.time - startTime < iTime)
        {
            sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 0.2f);
            yield return new WaitForSeconds(0.25f);
            sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 1f);
            yield return new WaitForSeconds(0.25f);
        }

        sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 1f);
        invincible = false;
    }

    public void TriggerKnockbackAndTakeDamage(int damage, Vector3 atkVelocity) {
        if (!invincible && !startedDying) {
            // Order matters: knockback returns early once invincible, and the blink coroutine sets
            // invincible before its first yield, so knockback must run before it starts.
            takeDamageInternal(damage);
            triggerKnockbackInternal(atkVelocity);
            StartCoroutine(invincibilityBlink());
            this.PostProcessingChanges.GetHitEffects();
        }
    }

    void triggerKnockbackInternal(Vector3 atkVelocity) {
        if (invincible || startedDying)
        {
            return;
        }

        // Random diagonal direction
        var direction_factor = UnityEngine.Random.Range(0f, 1f) > 0.5f ? -1f : 1f;
      
        // The push follows the attack direction tilted to a random side by adding 0.2 of its
        // 90-degree turn (-y, x), about 11 degrees; dir is already unit length, so that divisor is
        // 1.
        var mag = atkVelocity.magnitude;  
        var dir = atkVelocity.normalized;

        // Linearly independent direction
        var linear_independent_normalized_vector = new Vector3(-dir.y, dir.x, 0) / Mathf.Pow(Mathf.Pow(dir.y, 2) + Mathf.Pow(dir.x, 2), 0.5f);

        // *Slightly* change the direction by adding the perpendicular
        var mid_dir = (dir + (linear_independent_normalized_vector * 0.2f * direction_factor)).normalized;

        // Push speed grows faster than the hit: an attack speed of 10 gives about 15.8.
        var mag_powered = Mathf.Pow(mag, 1.2f);

        var vel = mid_dir * mag_powered;
        rb.velocity = vel;
    }

    void takeDamageInternal(int damage) {
        if(!invincible) {
            healthScript.addHealth(-damage);
            if (hurtSounds != null) { hurtSounds.Play(); }
        }
    }

    public void setFire() {
        if (!onFire)
        {
            StartCoroutine(doFireDamage());
        }
    }

    /// <summary>
    /// Burning deals 1 damage at 1 s and 2 s, each skipped at health 1 or below, so fire alone
    /// never kills; the flame is the second SpriteRenderer found on this object and its children,
    /// and setFire is ignored while burning.
    /// </summary>
    IEnumerator doFireDamage()
    {
        onFire = true;
        var fire = GetComponentsInChildren<SpriteRenderer>()[1];
        fire.enabled = true;
        var damage = 0;

        while (damage < 2)
        {
            yield return new WaitForSeconds(1);
            if (GetComponent<Health>().health > 1)
            {
                takeDamageInternal(1);
            }

            damage += 1;
        }
        fire.enabled = false;
        onFire = false;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag == "Bottle") {
            var bottle = other.gameObject.GetComponent<Bottle>();
            TriggerKnockbackAndTakeDamage(bottle.damage, bottle.throwVelocity());
            bottle.destroy();
        }
    }

    public void removeKey() {
        // Key counts are mirrored in SceneController.numKeys, so both change together.
        keyCount--;
        SceneController.numKeys--;
    }

    public void addKeys(int numKeys) {
        keyCount += numKeys;
        SceneController.numKeys += numKeys;
    }

    public void setSpawn(int index) {
        SceneController.spawnPoint = index;
    }
}
