/*
 * Moves and controls the player each frame: input comes through a ControlsManager, walking and
 * dashing translate the transform directly, and dashes spend stamina that recharges over time.
 * Boomerang aiming, charging and throwing are routed to BoomerangManager by the most recent input
 * device, walking noise alerts nearby enemies, and sprites follow aim or movement. On a build-up
 * level input is ignored and the player is walked upward on a fixed timeline; on a boss level a
 * short scripted walk runs and control returns once the boss reports it is done waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    public bool buildUpLevel;
    public bool bossLevel;

    /// <summary>
    /// Time.time at Awake; both scripted timelines measure elapsed time from it.
    /// </summary>
    private float buildUpStartTime;
    private const float dashDuration = 0.2f;
    private const float walkSpeed = 4.5f;
    private const float dashSpeed = 18f;
    /// <summary>
    /// Full stamina of 9 buys three dashes at 3 each; recharging at 1.6 per second, an empty bar
    /// refills in about 5.6 seconds.
    /// </summary>
    private const float maxStamina = 9f;
    private const float dashStaminaNeeded = 3f;
    private const float staminaRechargeRate = 1.6f;

    /// <summary>
    /// Build-up timeline: stand for 3 s, walk up until 28 s, stand until 31 s, then walk up for
    /// good.
    /// </summary>
    private const float buildUpLevelSpeed = 0.75f;
    private const float buildUpWaitTime = 3.0f;
    private const float stopTime = 28f;
    private const float stopEndTime = 31f;

    private BossStates bossStates;

    private const float bossLevelSpeed = 0.75f;
    private const float bossLevelWaitTime = 3.0f;
    private const float bossLevelWalkTime = 2f;

    [HideInInspector]
    public static GameObject Player;

    [HideInInspector]
    public ControlsManager controls;

    private SpriteFade spriteFade;
    
    private BoomerangManager boomerangManager;

    private SwordPickupScript swordScript;

    private SpriteSwitching spriteSwitching;

    private AudioSource walkSound;

    private AudioSource dashSound;

    private Animator animator;

    private Rigidbody2D rb;

    private Vector3 oldMovingDir;

    private bool inDash;

    private float curSpeed;

    private float stamina;

    private GameObject chargingParticlesR;
    private GameObject chargingParticlesL;

    void Awake()
    {
        Application.targetFrameRate = 60;
        Player = gameObject;
        this.chargingParticlesR = this.transform.Find("Charging Particles Right").gameObject;
        this.chargingParticlesL = this.transform.Find("Charging Particles Left").gameObject;
        controls = new ControlsManager();
        rb = GetComponent<Rigidbody2D>();
        spriteFade = GetComponentInChildren<SpriteFade>();
        swordScript = GetComponent<SwordPickupScript>();
        boomerangManager = GetComponent<BoomerangManager>();
        animator = GetComponentInChildren<Animator>();
        spriteSwitching = GetComponent<SpriteSwitching>();
        // AudioSources are picked by index, so their order on the object matters: index 1 is
        // walking and index 6 dashing.
        walkSound = GetComponents<AudioSource>()[1];
        dashSound = GetComponents<AudioSource>()[6];
        oldMovingDir = Vector3.zero;
        curSpeed = 0;
        stamina = maxStamina;
        controls.Init();
        buildUpStartTime = Time.time;
        this.chargingParticlesL.SetActive(false);
        this.chargingParticlesR.SetActive(false);
        if (bossLevel) {   
            bossStates = GameObject.Find("Boss").GetComponent<BossStates>();
        }
    }

    public float StaminaBarPercentage()
    {
        return stamina / maxStamina;
    }

    void Update()
    {
        // During a tutorial the player only plays the stopped animation and handles no input.
        if (DisplayText.InTutorial) {
            animator.SetBool("Stopped", true);
            return;
        }
        if (PauseMenuScript.GamePaused) { return; }

        if (bossLevel) {
            // Boss timeline: stand for the first 3 s, walk upward until 5 s, then stand until the
            // boss is done waiting and fall through to normal control. HandleMovement applies
            // bossLevelSpeed here, so the walk is 0.75 units per second.
            if (Time.time - buildUpStartTime < buildUpWaitTime)
            {
                animator.speed = 1f;
                HandleMovement(0, 0, walkSpeed);
                HandleSpriteSwitching(0, 0);
                return;
            }
            else if (Time.time - buildUpStartTime < bossLevelWaitTime + bossLevelWalkTime)
            {
                animator.speed = 0.3f;
                HandleMovement(0, 1, walkSpeed);
                HandleSpriteSwitching(0, 1);
                return;
            } else {
                if (!bossStates.doneWaiting()) {
                    animator.speed = 1f;
                    HandleMovement(0, 0, walkSpeed);
                    HandleSpriteSwitching(0, 0);
                    return;
                }
            }
        }
        else if (buildUpLevel)
        {
            // Checked from the latest phase back so the later one wins; before 3 s nothing moves,
            // and the method always returns, so this level never gives the player control.
            if (Time.time - buildUpStartTime > stopEndTime)
            {
                animator.speed = 0.3f;
                HandleMovement(0, 1, walkSpeed);
                HandleSpriteSwitching(0, 1);
            }
            else if (Time.time - buildUpStartTime > stopTime) {
                animator.speed = 1f;
                HandleMovement(0, 0, walkSpeed);
                HandleSpriteSwitching(0, 0);
            }
            else if (Time.time - buildUpStartTime > buildUpWaitTime)
            {
                animator.speed = 0.3f;
                HandleMovement(0, 1, walkSpeed);
                HandleSpriteSwitching(0, 1);
            }
            return;
        }

        controls.updateRecentInputDevice();
        HandleBoomerangControls();
        if (!inDash)
        {
            // Unscaled time keeps recharge independent of the time scale; no recharge happens
            // mid-dash.
            stamina = Mathf.MoveTowards(stamina, maxStamina, Time.unscaledDeltaTime * staminaRechargeRate);
        }

        float h = controls.GetAxis(ControlsManager.ButtonType.Horizontal);
        float v = controls.GetAxis(ControlsManager.ButtonType.Vertical);
        bool dash = controls.GetButtonDown(ControlsManager.ButtonType.Dash);
        if (controls.GetButtonDown(ControlsManager.ButtonType.Sword))
        {
            swordScript.toggleSword();
        }

        // Prevent action while fallen or getting up
        AnimatorStateInfo info = this.animator.GetCurrentAnimatorStateInfo(0);
        // Fallen and getting-up states drop all movement and dash input for the frame.
        if (info.IsTag("fallback") || info.IsTag("getup")){
            h = 0;
            v = 0;
            dash = false;
        }

        // Walking uses Translate and leaves the rigidbody still, so velocity here comes from
        // physics such as knockback.
        animator.SetBool("Knockback", rb.velocity.magnitude > 0.01f);

        // While a dash runs its coroutine does the moving, so Update neither walks nor starts a
        // second dash.
        if (dash && !inDash)
        {
            StartCoroutine(Dash(h, v));
        }
        else if (!inDash)
        {
            HandleMovement(h, v, walkSpeed);
            HandleSpriteSwitching(h, v);
        }

        HandleMovementSounds();
        HandleChargingParticles();
    }

    void HandleChargingParticles() {
        bool charging = boomerangManager.Charging();
        bool goingLeft = animator.GetFloat("Horizontal") < 0.5;
        this.chargingParticlesL.SetActive(charging && goingLeft);
        this.chargingParticlesR.SetActive(charging && !goingLeft);
    }

    void HandleBoomerangControls()
    {
        if (controls.RecentDevice.Equals(ControlsManager.InputDevice.controller))
        {
            this.ControllerBoomerangControls();
            return;
        }

        this.KeyboardAndMouseBoomerangControls();
    }

    void KeyboardAndMouseBoomerangControls() {
        // Holding Aim re-requests aiming every frame; Shoot starts aim and charge on press, and
        // the release hands over to the shoot coroutine, which waits for the throw animation.
        if (controls.GetButtonDown(ControlsManager.ButtonType.Aim) || controls.GetButton(ControlsManager.ButtonType.Aim))
        {
            boomerangManager.startAimingBoomerang();
        }

        if (controls.GetButtonUp(ControlsManager.ButtonType.Aim))
        {
            boomerangManager.stopAimingBoomerang();
        }

        if (controls.GetButtonDown(ControlsManager.ButtonType.Shoot))
        {
            boomerangManager.startAimingBoomerang();
            boomerangManager.startChargingBoomerang();
        }

        if (controls.GetButtonUp(ControlsManager.ButtonType.Shoot))
        {
            StartCoroutine(shoot());
        }

        if (controls.GetButtonDown(ControlsManager.ButtonType.Cancel))
        {
            boomerangManager.handleCancel();
        }
    }

    void ControllerBoomerangControls() {
        // Triggers are read as axes against 0.1 every frame, so launchBoomerang is called on each
        // frame the Shoot trigger is below 0.1, and a value of exactly 0.1 matches neither branch.
        if (controls.GetAxis(ControlsManager.ButtonType.Aim) > 0.1f)
        {
            boomerangManager.startAimingBoomerang();
        }

        if (controls.GetAxis(ControlsManager.ButtonType.Aim) < 0.1f)
        {
            boomerangManager.stopAimingBoomerang();
        }

        if (controls.GetAxis(ControlsManager.ButtonType.Shoot) > 0.1f)
        {
            boomerangManager.startAimingBoomerang();
            boomerangManager.startChargingBoomerang();
        }

        if (controls.GetAxis(ControlsManager.ButtonType.Shoot) < 0.1f)
        {
            boomerangManager.launchBoomerang();
        }

        if (controls.GetButtonDown(ControlsManager.ButtonType.Cancel))
        {
            boomerangManager.handleCancel();
        }
    }

    void makeSoundForStealth(float magnitude) {
        // Every collider tagged Enemy inside the radius gets registerSound with the player's
        // position; StealthDetection is looked for on the collider, then its parents.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, magnitude);
        foreach (var coll in colliders) {
            if (coll.gameObject.tag == "Enemy") {
                var d = coll.gameObject.GetComponent<StealthDetection>();
                if (d == null) {
                    d = coll.gameObject.GetComponentInParent<StealthDetection>();
                }
                d.registerSound(gameObject, transform.position);
            }
        }
        DebugExtension.DebugCircle(transform.position, Vector3.forward, Color.green, magnitude, 2, true);
    }

    void HandleMovementSounds() {
        var info = animator.GetCurrentAnimatorStateInfo(0);
        // Pausing instead of stopping lets the footstep clip resume where it left off.
        if (info.IsTag("walk") && !walkSound.isPlaying) {
            walkSound.Play();
        } else if (!info.IsTag("walk") && walkSound.isPlaying) {
            walkSound.Pause();
        }

        // While footsteps are audible, enemies within 4 units hear the player every frame.
        if (walkSound.isPlaying) {
            makeSoundForStealth(4);
        }
    }

    void HandleSpriteSwitching(float h, float v)
    {
        // Facing follows the aim direction while aiming or charging, and movement otherwise.
        if (boomerangManager.aimingOrCharging())
        {
            spriteSwitching.SwitchSpriteByAimDirection(boomerangManager.shootDirection(), h, v);
        }
        else
        {
            spriteSwitching.SwitchSpriteByPlayerMovement(h, v);
        }

        if (boomerangManager.Charging())
        {
            spriteSwitching.PlayChargeAnimation();
        }
    }

    void HandleMovement(float h, float v, float speed = walkSpeed)
    {
        // Speed scales with the larger axis, not the vector length, so a full diagonal moves as
        // fast as a straight one: h = 1, v = 1 gives direction (0.71, 0.71), magnitude 1 and 4.5
        // units per second.
        var dir = (h * Vector2.right + v * Vector2.up).normalized;
        var input_mag = Mathf.Max(Mathf.Abs(h), Mathf.Abs(v));
        if (dir.magnitude > 0)
        {
            oldMovingDir = dir;
        }
        else if (inDash)
        {
            // With no input mid-dash, the last movement direction at full magnitude is used;
            // before any movement that direction is zero, so such a dash goes nowhere.
            input_mag = 1;
            dir = oldMovingDir;
        }

        // Scripted levels ignore speed and scale by v alone: v = 1 gives 0.75 units per second.
        if (buildUpLevel) {
            curSpeed = v * buildUpLevelSpeed;
        }
        else if (bossLevel  && !bossStates.doneWaiting())
        {
            curSpeed = v * bossLevelSpeed;
        } else {
            curSpeed = speed * input_mag;
        }

        transform.Translate(dir * curSpeed * Time.deltaTime);
    }

    public bool hasStamina()
    {
        return stamina > 0;
    }

    public void UseStaminaForCharge(float percent)
    {
        var toRemove = (percent * maxStamina);
        // percent is a fraction of the full bar: 0.1 removes 0.9, and the result is clamped to 0
        // through 9.
        stamina = Mathf.Clamp(stamina - toRemove, 0, maxStamina);
    }

    public IEnumerator Dash(float h, float v)
    {
        if (stamina < dashStaminaNeeded)
        {
            yield break;
        }

        // The cost is paid up front, so 4 stamina leaves 1 and another dash is refused until it
        // recharges to 3.
        stamina -= dashStaminaNeeded;

        dashSound.pitch = Random.Range(0.7f, 0.9f);
        dashSound.Play();
        inDash = true;
        float startTime = Time.time;
        HandleSpriteSwitching(h, v);
        spriteFade.DashFadeEffect();
        // h and v are fixed from the press frame; at 18 units per second for 0.2 s the dash covers
        // about 3.6 units.
        while (Time.time - startTime < dashDuration)
        {
            HandleMovement(h, v, dashSpeed);
            yield return null;
        }

        inDash = false;
    }

    public IEnumerator shoot()
    {
        // Releasing Shoot only throws if a charge is running.
        if (!boomerangManager.Charging())
        {
            yield break;
        }

        AnimatorStateInfo info = this.animator.GetCurrentAnimatorStateInfo(0);
        // While fallen or getting up the boomerang is launched at once, skipping the throw
        // animation.
        if (info.IsTag("fallback") || info.IsTag("getup")){
            Debug.Log("did this");
           this.animator.SetBool("Charging", false);
           boomerangManager.launchBoomerang();
           yield break;
        }

        // Let animator finish current animation
        spriteSwitching.PlayThrowAnimation();

        // Polls each frame until the animator reaches a throw-tagged state, so the launch lines up
        // with the animation.
        while (!info.IsTag("throw"))
        {
            yield return null;
            info = this.animator.GetCurrentAnimatorStateInfo(0);
        };
        
        // Throw now that it's played
        boomerangManager.launchBoomerang();
    }

    public bool InDash { get => inDash; set => inDash = value; }
}
