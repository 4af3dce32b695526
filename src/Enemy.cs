/*
 * Drives one enemy guard in a 2D top-down stealth game: each frame Update reruns a state machine
 * (patrol, scan, run to flag, run to player, attack, or barrel throwing for the boss) and then
 * carries out the chosen state. Sight and hearing come from a StealthDetection component, and path
 * directions come from the player's AStar component through setMoveDirection, which move() then
 * follows. Guards share what they know through direct calls on nearby Enemy components and through
 * the static scanLocked and flagRunner fields. Damage, fire, knockback, tornado and death arrive
 * as public calls from other scripts. Coroutines carry out timed actions: scan legs, dashes,
 * throws and fire.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

/// <summary>
/// One component per guard; the boss variant is the same class with barrelThrower set, which skips
/// sight and hearing and only throws barrels.
/// </summary>
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// InDash spans the whole dash coroutine, wind-up included; move(), setSprite, stateDecision
    /// and OnTriggerEnter2D all read it.
    /// </summary>
    public enum DashState
    {
        InDash,
        NotInDash,
    }

    /// <summary>
    /// stateDecision chooses among these values each frame, and Update then acts on the chosen one;
    /// scan itself is mostly carried out by the scan coroutine.
    /// </summary>
    private enum States
    {
        patrol,
        scan,
        runToPlayer,
        runToFlag,
        attack,
        throwBarrels
    }

    /// <summary>
    /// Shared by every enemy: only one guard at a time may pick a scan point in scan(), and Start
    /// resets it to false.
    /// </summary>
    public static bool scanLocked = false;
    public bool use_waypoints;
    public bool barrelThrower;
    public bool isBombEnemy;
    public Transform barrelTarget;
    /// <summary>
    /// Grid id handed to aStar.legalPositionInGrid whenever this guard tests a candidate position.
    /// </summary>
    [SerializeField]
    public int id;

    /// <summary>
    /// Play-area bounds read in Start from the AStar corner transforms; clampLoc keeps positions
    /// inside them.
    /// </summary>
    private float screenMaxY, screenMinY, screenMaxX, screenMinX;
    public Sprite rightSprite, leftSprite, frontSprite, backSprite;
    public GameObject HurtSoundRandomizer;
    public GameObject ArghSoundRandomizer;
    public GameObject waveLinePrefab;
    public GameObject swordPrefab;
    public GameObject projectilePrefab;
    public GameObject barrelPrefab;
    public AttackType attackType;
    public bool startInScan;
    public Transform[] waypoints;

    [HideInInspector]
    public Transform player;

    private PlayRandomSound hurtSounds;
    private PlayRandomSound arghSounds;
    private Animator animator;
    private Transform terrainCollider;

    private GameObject curBarrel;
    public enum AttackType
    {
        ranged,
        melee
    }

    private AudioSource deathSound;
    private Vector3 barrelLoc;
    private BossStates bossStates;
    private AStar aStar;
    private Vector3 moveDirection;
    private HealthPickupManager hpr;
    private Health health;
    private Rigidbody2D rb;
    private StealthDetection detection;
    private float rbDrag;
    /// <summary>
    /// Radius of the circle around barrelTarget on which each thrown barrel aims.
    /// </summary>
    private const float barrelDistance = 4f;
    /// <summary>
    /// Radius of the retry circle used when a target or pickup position is not legal in the grid;
    /// scan() uses its own local radius instead.
    /// </summary>
    private float minRadius = 2f;
    private const float dashRange = 10f;
    private const float dashFrequency = 3f;
    private const float dashStopDistance = 1.5f;
    /// <summary>
    /// Evaluates to 28 / 3.5 = 8, so a dash moves at 3.5 * 8 = 28 units per second, and the melee
    /// knockback is 8 squared = 64.
    /// </summary>
    private const float dashMoveSpeedMultiplier = 28f / defaultMoveSpeed;

    private bool alive;

    private float attackFrequency;
    private const float barrelThrowFrequency = 6;
    private const float barrelVelocityMultiplier = 5f;
    private const float defaultDrag = 15f;
    private const float defaultMoveSpeed = 3.5f;
    private const float scanMoveSpeed = 2.5f;
    private const float patrolMoveSpeed = 1.3f;
    private float moveSpeed;
    private const float lookDistance = 20f;
    private float attackDistance;
    private const float maxScanTime = 5f;
    private const float setMaxHealthTo = 15f;
    /// <summary>
    /// Counts down after a hit; while it is above zero Update leaves the red tint in place.
    /// </summary>
    private float colorResetTimer;
    private float onFireTime;
    private bool targetIsPlayer;
    private Vector3 targetPos;
    private bool inTornado;
    private States state;
    private bool onFire;
    private int curr_waypoint;
    /// <summary>
    /// Shared by normal attacks and barrel throws; Update adds deltaTime to it and each attack
    /// resets it to zero.
    /// </summary>
    private float timeSinceLastAttack;
    private float timeSinceLastDash;
    private float scanStartTime;
    private TextMeshProUGUI stealthText;
    private DashState dashAttackState;
    private bool doneDashingSignal;
    private Coroutine scanCoroutine;
    private Coroutine tutorialDash;
    private GameObject flag;
    private ShowAttackForTutorial showAttackForTutorial;

    public bool TargetIsPlayer
    {
        get { return targetIsPlayer; }
    }

    /// <summary>
    /// Shared by every enemy: the one guard currently running to raise the flag. It is set in
    /// stateDecision and cleared when that guard reaches the flag or dies.
    /// </summary>
    public static GameObject flagRunner;

    public bool Alive
    {
        get { return alive; }
    }

    // Use this for initialization
    void Start()
    {
        // Only logs the missing-waypoints case; Update would still index waypoints in patrol when
        // use_waypoints is set and startInScan is not.
        if (use_waypoints)
        {
            if (waypoints == null || (waypoints != null && waypoints.Length == 0))
            {
                Debug.LogError(
                    "This enemy is set to use waypoints, but no waypoints are given. You either need to uncheck use_waypoints, or drag waypoints in");
            }
        }

        hurtSounds = Instantiate(HurtSoundRandomizer).GetComponent<PlayRandomSound>();
        arghSounds = Instantiate(ArghSoundRandomizer).GetComponent<PlayRandomSound>();
        showAttackForTutorial = GetComponent<ShowAttackForTutorial>();
        
        // The player's root transform is the target for distance, sight and attack checks
        // everywhere below.
        player = GameObject.FindGameObjectWithTag("Player").transform.root;
        terrainCollider = transform.Find("Terrain Collider");
        detection = GetComponent<StealthDetection>();
        aStar = PlayerController.Player.GetComponent<AStar>();
        hpr = PlayerController.Player.GetComponent<HealthPickupManager>();
        health = GetComponent<Health>();
        animator = GetComponentInChildren<Animator>();
        deathSound = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        stealthText = transform.Find("Stealth Text").GetChild(0).GetComponent<TextMeshProUGUI>();

        // Bounds come from three corners: the x range from bottom-left to bottom-right, and the y
        // range from bottom-left to top-left.
        screenMaxX = aStar.bottomRight.position.x;
        screenMinX = aStar.bottomLeft.position.x;
        screenMinY = aStar.bottomLeft.position.y;
        screenMaxY = aStar.topLeft.position.y;
        timeSinceLastAttack = 0f;

        // The boss never takes hits: all its child colliders are disabled and its health-bar child
        // (index 4) is destroyed.
        if (barrelThrower)
        {
            //We are the boss
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            bossStates = barrelTarget.GetComponent<BossStates>();

            foreach (Collider2D col in colliders)
            {
                col.enabled = false;
            }

            Destroy(transform.GetChild(4).gameObject);
            colorResetTimer = 0f;
            state = States.throwBarrels;
            animator.SetBool("Idle", true);
            // Starting at barrelThrowFrequency (6) means the first Update pushes the timer past 6,
            // so the first barrel flies as soon as BossStates allows it.
            timeSinceLastAttack = barrelThrowFrequency;
        }
        else
        {
            state = States.patrol;
        }

        // Ranged guards attack from up to 16 units away; melee guards use the dash range of 10.
        // Both try at most once every 2 seconds.
        if(attackType == AttackType.ranged)
        {
            attackDistance = 16f;
            attackFrequency = 2f;
        }
        else if (attackType == AttackType.melee)
        {
            attackDistance = dashRange;
            attackFrequency = 2f;
        }

        dashAttackState = DashState.NotInDash;
        health.maxHealth = setMaxHealthTo;
        health.health = health.maxHealth;
        moveSpeed = patrolMoveSpeed;
        curr_waypoint = 0;
        onFireTime = 0f;
        // A starting value of 5 is already above dashFrequency (3), so a melee guard can dash on
        // its first attack.
        timeSinceLastDash = 5f;
        alive = true;
        inTornado = false;
        moveDirection = Vector3.zero;
        onFire = false;
        flag = GameObject.Find("Flag");
        targetIsPlayer = false;
        targetPos = transform.position;
        // Hands aStar the start position together with this object, once, before any direction has
        // arrived through setMoveDirection.
        aStar.moveDirection(transform.position, gameObject);
        scanLocked = false;

        if (startInScan)
        {
            scanCoroutine = StartCoroutine(scan(false));
        }
    }

    /// <summary>
    /// Starts a scan centred on LastHeardPos while the state stays patrol, so the coroutine walks
    /// growing circles at patrol speed.
    /// </summary>
    public void PutInScanPatrol()
    {
        state = States.patrol;
        scanCoroutine = StartCoroutine(scan(false));
    }

    /// <summary>
    /// Any state other than patrol counts as combat, scan included.
    /// </summary>
    public bool InCombat
    {
        get
        {
            return !state.Equals(States.patrol);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // During the tutorial the state is still decided, but the rest of Update is skipped when
        // there is no flag, when the flag is raised (the guard idles with no marker), or when the
        // guard is chasing or attacking. In the remaining cases stateDecision runs a second time
        // further down.
        if ((showAttackForTutorial != null && showAttackForTutorial.enabled) || DisplayText.InTutorial)
        {
            state = stateDecision();
            if (flag == null)
            {
                return;
            }
            if (flag.GetComponent<Flag>().IsRaised)
            {
                stealthText.text = string.Empty;
                animator.SetBool("Idle", true);
                return;
            }

            if (state.Equals(States.attack) || state.Equals(States.runToPlayer))
            {
                return;
            }
        }

        animator.SetBool("Knockback", rb.velocity.magnitude > 0.01f);

        if(alive) {
            // Snaps the sprite to the clamped terrain collider, 0.7 units higher in y; the terrain
            // collider is what moves, both here and in the dash.
            var pos = clampLoc(terrainCollider.position);
            transform.position = new Vector3(pos.x, pos.y + 0.7f, 0f);
            timeSinceLastAttack += Time.deltaTime;
            timeSinceLastDash += Time.deltaTime;
    
            // Drag goes back to the default only once the body has fully stopped, so a lower
            // knockback drag lasts for the whole slide.
            if (rb.velocity.magnitude.Equals(0f))
            {
                rb.drag = defaultDrag;
            }
    
            if (colorResetTimer > 0)
            {
                colorResetTimer -= Time.deltaTime;
            }
            else
            {
                GetComponentInChildren<SpriteRenderer>().color = Color.white;
            }
    
    
            // Keeps the boss in throwBarrels even if a coroutine or alert wrote another state.
            if (barrelThrower)
            {
                state = States.throwBarrels;
            }
    
            if (state != States.throwBarrels) {
                // Child index 4 is the health bar; it shows only while health is below its
                // maximum.
                GameObject healthBar = transform.GetChild(4).gameObject;
                if (health.health.Equals(health.maxHealth)) {
                    healthBar.GetComponent<Canvas>().enabled = false;
                }
                else {
                    healthBar.GetComponent<Canvas>().enabled = true;
                }
            }
    
    
            if (GetComponent<Health>().health <= 0)
            {
                goDieAlready();
            }
    
            state = stateDecision();
            if (state == States.patrol)
            {
                stealthText.color = new Color(1, 1, 1, 1);
                stealthText.text = string.Empty;
                targetIsPlayer = false;
                if (use_waypoints && !startInScan)
                {
                    animator.SetBool("Idle", false);
                    // Waypoints advance when within 1 unit and wrap around: with three waypoints
                    // the order is 0, 1, 2, 0.
                    if (Vector2.Distance(transform.position, waypoints[curr_waypoint].position) < 1f)
                    {
                        if (curr_waypoint < waypoints.Length - 1)
                        {
                            curr_waypoint += 1;
                        }
                        else
                        {
                            curr_waypoint = 0;
                        }
                    }
                    targetPos = waypoints[curr_waypoint].position;
                    move();
                }
            }
            if (state == States.runToFlag)
            {
                stealthText.text = "!";
                stealthText.color = new Color(1, 1, 1, 1);
                alertLastSeenPos();
                Vector3 flagPos = flag.transform.position;
                targetIsPlayer = false;
                targetPos = flagPos;
                move();
            }
            if (state == States.runToPlayer)
            {
                // The marker shows "?" once sight of the player is lost and "!" while the player
                // is seen.
                if (detection.lostPlayerSight())
                {
                    stealthText.text = "?";
                }
                else
                {
                    stealthText.text = "!";
                }
    
                alertLastSeenPos();
                stealthText.color = new Color(1, 1, 1, 1);
    
                targetIsPlayer = false;
    
                int counter = 0;
                Vector3 lastKnownPos = detection.LastSeenPlayerPos;
                targetPos = lastKnownPos;
                // Tries up to 100 random points on a circle of radius 2 around the last known
                // position, keeping the first one that is legal in the grid for this id.
                while (!aStar.legalPositionInGrid(targetPos, id) && counter < 100)
                {
                    counter += 1;
                    if (counter > 100)
                    {
                        Debug.LogError("Doesn't work!");
                    }
                    targetPos = lastKnownPos + (Vector3)(UnityEngine.Random.insideUnitCircle.normalized * minRadius);
                    targetPos = clampLoc(targetPos);
                }
    
                move();
    
                detection.DisplayLastSeenPosition();
            }
            if (state == States.attack)
            {
                stealthText.text = "!";
                targetIsPlayer = false;
                // With attackFrequency 2, attack() runs on the first frame the timer passes 2
                // seconds while the guard is in attack.
                if (timeSinceLastAttack > attackFrequency)
                {
                    timeSinceLastAttack = 0f;
                    attack(player);
                }
            }
    
            if (state == States.throwBarrels)
            {
                setSprite(barrelTarget.position);
                BossStates boss_state = barrelTarget.GetComponent<BossStates>();
                // Barrels are thrown only when BossStates reports its wait is over and the boss is
                // not healing; throwBarrels() then applies its own 6-second spacing.
                if (boss_state.doneWaiting() && barrelTarget.GetComponent<BossStates>().bossState != BossStates.States.healing) {
                    throwBarrels();
                }
            }
        }
    }

    /// <summary>
    /// Turns the guard into a corpse in place: the object stays 3 seconds so the death sound can
    /// play, but it becomes invisible, stops colliding and is frozen by a drag of 10000.
    /// </summary>
    void goDieAlready() {
        deathSound.Play();
        // Frees the flag run so another guard can claim it in stateDecision.
        if (flagRunner == gameObject)
        {
            flagRunner = null;
        }

        StopAllCoroutines();

        Destroy(transform.Find("Stealth Text").gameObject);
        rb.drag = 10000f;

        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRend in sprites) {
            spriteRend.enabled = false;
        }

        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in colliders)
        {
            col.enabled = false;
        }

        Destroy(transform.GetChild(4).gameObject);
        transform.GetComponent<EnemyHealthBar>().enabled = false;

        // Melee guards drop a sword within 2 units. Ranged guards spawn a health pickup when
        // Random.Range returns more than 0.33, about two times in three.
        if (attackType.Equals(AttackType.melee))
        {
            Vector3 sword_pos = gameObject.transform.position + (Vector3)(UnityEngine.Random.insideUnitCircle * 2);
            sword_pos = clampLoc(sword_pos);
            Instantiate(swordPrefab, sword_pos, Quaternion.identity);
            GetComponentInChildren<TrailRenderer>().gameObject.SetActive(false);
        }
        else
        {
            if (UnityEngine.Random.Range(0f, 1f) > .33f)
            {
                int counter = 0;
                Vector3 lastKnownPos = terrainCollider.position;
                Vector3 pickupPos = lastKnownPos;
                while (!aStar.legalPositionInGrid(pickupPos, id) && counter < 100)
                {
                    counter += 1;
                    if (counter > 100)
                    {
                        Debug.LogError("Doesn't work!");
                    }
                    pickupPos = lastKnownPos + (Vector3)(UnityEngine.Random.insideUnitCircle.normalized * minRadius);
                    pickupPos = clampLoc(pickupPos);
                }

                Vector3 spawn_pos = pickupPos;
                spawn_pos = clampLoc(spawn_pos);
                hpr.spawnHealthPickup(spawn_pos);
            }

        }
        alive = false;
        Destroy(gameObject, 3f);
    }

    /// <summary>
    /// Editor gizmos only: the current target point plus the last heard and last seen positions.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(targetPos, .5f);
        if (detection != null)
        {
            Gizmos.DrawSphere(detection.LastHeardPos, .7f);
            Gizmos.DrawSphere(detection.LastSeenPlayerPos, .5f);
        }
    }

    /// <summary>
    /// Called by whatever spawns the guard. Argh sounds play only if Start has already run, because
    /// arghSounds is assigned there; with isAttacking the method also relies on the detection and
    /// player fields that Start assigns.
    /// </summary>
    public void initialize(int myID, bool isAttacking = false, bool shouldUseWaypoints = false, Transform[] _waypoints = null) {
        if (arghSounds != null)
        {
            arghSounds.Play();
        }
        id = myID;
        waypoints = _waypoints;
        use_waypoints = shouldUseWaypoints;
        if (isAttacking)
        {
            moveSpeed = defaultMoveSpeed;
            detection.LastSeenPlayerPos = player.position;
            state = States.runToPlayer;
        }
        else
        {
            state = States.patrol;
        }
    }

    /// <summary>
    /// This is the only writer of moveDirection besides Start's zero, so every step move() takes
    /// comes from directions passed in here. Each call also clamps targetPos and hands it to aStar
    /// with the terrain collider object.
    /// </summary>
    public void setMoveDirection(Vector3 dir)
    {
        moveDirection = dir.normalized;
        GameObject terrainCollider_go = terrainCollider.gameObject;
        targetPos = clampLoc(targetPos);
        aStar.moveDirection(targetPos, terrainCollider_go);
    }

    /// <summary>
    /// Pushes the guard along the hit direction turned 45 degrees counter-clockwise: dir plus its
    /// perpendicular, normalized. Speed grows slightly faster than linearly with hit speed; a hit
    /// speed of 10 gives 10^1.05, about 11.2.
    /// </summary>
    public void triggerKnockback(Vector3 bmgVelocity, float drag = defaultDrag)
    {


        if (hurtSounds != null)
        {
            hurtSounds.Play();
        }

        float velocity = bmgVelocity.magnitude;
        Vector3 dir = bmgVelocity.normalized;
        Vector3 dir_perp = new Vector3(-dir.y, dir.x, 0) / Mathf.Pow(Mathf.Pow(dir.x, 2f) + Mathf.Pow(dir.y, 2f), .5f);
        Vector3 dir_final = (dir + dir_perp).normalized;
        float power = Mathf.Pow(velocity, 1.05f);

        Vector3 knockback = dir_final * power;

        // Uses the lower of the current drag and the requested one, so two quick hits never raise
        // the drag; Update restores defaultDrag once the body stops.
        rb.drag = Mathf.Min(rb.drag, drag);
        rb.velocity += (Vector2)knockback;


        Debug.DrawLine(transform.position, transform.position + knockback, Color.cyan, 5f);
    }

    /// <summary>
    /// Any damage pulls a calm guard (patrol or scan) into a fresh scan around LastHeardPos; guards
    /// already chasing, attacking or running to the flag keep their state.
    /// </summary>
    public void takeDamage(float damage)
    {
        if (barrelThrower) return;
        GetComponent<Health>().health -= damage;
        if (!state.Equals(States.attack) && !state.Equals(States.runToPlayer)
            && !state.Equals(States.runToFlag))
        {
            if (scanCoroutine != null)
            {
                StopCoroutine(scanCoroutine);
            }

            scanCoroutine = StartCoroutine(scan(false));
            state = States.scan;
        }

        GetComponentInChildren<SpriteRenderer>().color = Color.red;
        colorResetTimer = .2f;
    }

    /// <summary>
    /// onFire stops a second fire from stacking while one is burning.
    /// </summary>
    public void setFire()
    {
        if (alive && !onFire)
        {
            StartCoroutine(doFireDamage());
        }
    }

    public void tornadoPickUp()
    {
        inTornado = true;
    }

    public void tornadoDrop()
    {
        inTornado = false;

    }

    /// <summary>
    /// Burns for two ticks of 2 damage each, 1 second apart: the counter goes 0, 2, 4, so 4 damage
    /// in total over 2 seconds. The second SpriteRenderer in the hierarchy is the fire sprite.
    /// </summary>
    private IEnumerator doFireDamage()
    {
        onFire = true;

        SpriteRenderer fire = GetComponentsInChildren<SpriteRenderer>()[1];
        fire.enabled = true;

        int damage = 0;
        while (damage < 4)
        {
            yield return new WaitForSeconds(1f);
            takeDamage(2f);
            damage += 2;
        }

        fire.enabled = false;
        onFire = false;
    }

    /// <summary>
    /// Returns the next state from the current one, and also has side effects: it starts and stops
    /// the scan coroutine, changes moveSpeed, and claims or releases flagRunner and raises the
    /// flag. The boss always stays in throwBarrels.
    /// </summary>
    private States stateDecision()
    {
        if (state == States.throwBarrels)
        {
            return state;
        }
        float distance = Vector2.Distance(transform.position, player.position);
        bool canSeeThisPosition = detection.canSeeThisPosition(player.position);
        // acknowledgeSound is called right after hearSomething is read, so the read always comes
        // first.
        bool heardSomething = detection.hearSomething();
        detection.acknowledgeSound();
        // Arrival counts within 2 units of the last seen position and within 3 units of the last
        // heard one.
        bool atLastSeenLocation = Vector3.Distance(detection.LastSeenPlayerPos, transform.position) < 2f;

        bool atLastHeardLocation = Vector3.Distance(detection.LastHeardPos, transform.position) < 3f;

        bool hasFlag = flag == null ? false : true;
        if (state.Equals(States.patrol))
        {
            if (canSeeThisPosition)
            {
                if (scanCoroutine != null)
                {
                    StopCoroutine(scanCoroutine);
                }

                moveSpeed = defaultMoveSpeed;
                // A guard that spots the player runs to the flag only if there is a flag, no other
                // guard is running for it, and it is neither raised nor taken; otherwise it chases
                // the player.
                if (hasFlag && flagRunner == null && !flag.GetComponent<Flag>().IsRaised && !flag.GetComponent<Flag>().FlagTaken)
                {
                    flagRunner = gameObject;
                    return States.runToFlag;
                }
                else
                {
                    return States.runToPlayer;

                }
            }
            else if (heardSomething)
            {
                if (scanCoroutine != null)
                {
                    StopCoroutine(scanCoroutine);
                }
                moveSpeed = defaultMoveSpeed;
                scanCoroutine = StartCoroutine(scan(false));
                return States.scan;
            }
            else
            {
                return States.patrol;
            }
        }
        else if (state.Equals(States.scan))
        {
            if (canSeeThisPosition)
            {
                if (scanCoroutine != null)
                {
                    StopCoroutine(scanCoroutine);
                }
                moveSpeed = defaultMoveSpeed;
                if (hasFlag && flagRunner == null && !flag.GetComponent<Flag>().IsRaised && !flag.GetComponent<Flag>().FlagTaken)
                {
                    flagRunner = gameObject;
                    return States.runToFlag;
                }
                else
                {
                    return States.runToPlayer;

                }
            }
            else if (heardSomething)
            {
                // Hearing a sound during a scan restarts the scan around the new sound and keeps
                // the state as scan.
                if (scanCoroutine != null)
                {
                    StopCoroutine(scanCoroutine);
                }
                moveSpeed = defaultMoveSpeed;
                scanCoroutine = StartCoroutine(scan(false));
            }

            return States.scan;
        }
        else if (state.Equals(States.runToFlag))
        {
            // The flag runner chases the player once the flag is taken. Within 2 units it raises
            // the flag, frees flagRunner and also switches to the chase.
            if (flag.GetComponent<Flag>().FlagTaken)
            {
                return States.runToPlayer;
            }
            else if (Vector3.Distance(transform.position, flag.transform.position) < 2f)
            {
                flagRunner = null;
                flag.GetComponent<Flag>().raiseFlag();
                return States.runToPlayer;
            }

            return States.runToFlag;
        }
        else if (state.Equals(States.runToPlayer))
        {
            // Attack needs both range (16 ranged, 10 melee) and sight. Otherwise the guard may
            // claim the flag run, or, once at the last seen spot without sight, scan: around the
            // sound if one was heard (argument false), or else around the last seen position
            // (true).
            if (distance <= attackDistance && canSeeThisPosition)
            {
                return States.attack;
            }
            else if (hasFlag && flagRunner == null && !flag.GetComponent<Flag>().IsRaised && !flag.GetComponent<Flag>().FlagTaken)
            {
                flagRunner = gameObject;
                return States.runToFlag;
            }
            else if (atLastSeenLocation && !canSeeThisPosition)
            {
                if (heardSomething)
                {
                    if (scanCoroutine != null)
                    {
                        StopCoroutine(scanCoroutine);
                    }
                    scanCoroutine = StartCoroutine(scan(false));
                    return States.scan;
                }
                else
                {
                    if (scanCoroutine != null) {
                        StopCoroutine(scanCoroutine);
                    }
                    scanCoroutine = StartCoroutine(scan(true));
                    Debug.Log("Scan");
                    return States.scan;
                }
            }
            else
            {
                return States.runToPlayer;
            }
        }
        else if (state.Equals(States.attack))
        {
            if (attackType.Equals(AttackType.melee))
            {
                // A melee guard stays in attack for as long as its dash runs, even after losing
                // sight or range.
                if (dashAttackState.Equals(DashState.InDash))
                {
                    return States.attack;
                }
                else if (canSeeThisPosition && distance <= attackDistance)
                {
                    return States.attack;
                }
                else
                {
                    return States.runToPlayer;
                }
            }
            else if (canSeeThisPosition && distance <= attackDistance)
            {
                return States.attack;
            }
            else
            {
                return States.runToPlayer;
            }
        }
        else
        {
            return state;
        }
    }

    /// <summary>
    /// Sends the guard on repeated legs to points on a growing circle, centred on LastSeenPlayerPos
    /// when playerPos is true and on LastHeardPos when it is false. It first waits until the state
    /// is scan or patrol and the tutorial is over, then pauses 1 second.
    /// </summary>
    IEnumerator scan(bool playerPos = true)
    {
        while (!state.Equals(States.scan) && !state.Equals(States.patrol)) // wait until scan state activates
        {
            yield return null;
        }

        while (DisplayText.InTutorial)
        {
            yield return null;
        }

        Debug.Log(gameObject.name + " Scan started");
        if (stealthText != null)
        {
            if (state.Equals(States.scan))
            {
                stealthText.text = "?";
            }
            else if (state.Equals(States.patrol))
            {
                stealthText.text = string.Empty;
            }
        }

        yield return new WaitForSeconds(1f);
        // The radius goes 5, 7.5, 11.25, 16.875, then 25.3; from that fifth leg on it is above
        // lookDistance (20), so the centre moves to the world origin.
        float minRadius = 5f;
        while (state.Equals(States.scan) || state.Equals(States.patrol))
        {
            if (state == States.scan)
            {
                moveSpeed = scanMoveSpeed;
            }
            else
            {
                moveSpeed = patrolMoveSpeed;
            }
            animator.SetBool("Idle", false);

            // Point picking is serialized across all guards through the static lock; the lock is
            // released before the walk begins, so only the choice of point is exclusive.
            while (scanLocked) {
                yield return null;
            }
            scanLocked = true;
            int counter = 0;
            Vector3 center = playerPos ? detection.LastSeenPlayerPos : detection.LastHeardPos;
            if (minRadius > lookDistance) {
                center = Vector3.zero;
            }
            Vector3 randomPos = center + (Vector3)(UnityEngine.Random.insideUnitCircle.normalized * minRadius);
            randomPos = clampLoc(randomPos);
            while (!aStar.legalPositionInGrid(randomPos, id) && counter < 100)
            {
                counter += 1;
                if (counter > 100)
                {
                    Debug.LogError("Doesn't work!");
                }
                randomPos = center + (Vector3)(UnityEngine.Random.insideUnitCircle.normalized * minRadius);
                randomPos = clampLoc(randomPos);
            }
            targetPos = randomPos;
            scanLocked = false;

            float scanStartTime = Time.time;
            // A scan leg ends when the guard is within 3 units of the point or after 10 seconds, so
            // an unreachable point cannot hold the guard forever.
            while (Vector3.Distance(targetPos, transform.position) > 3f && Time.time - scanStartTime < 10f)
            {
                move();
                if (state.Equals(States.scan))
                {
                    // While scanning, each step alerts nearby guards, which can draw them into
                    // scans of their own.
                    alertScan();
                }
                yield return null;
            }
            minRadius *= 1.5f;
            animator.SetBool("Idle", true);
        }
        // Reached once the state leaves scan and patrol; it resets the target and speed, sets the
        // state to patrol and removes the last-seen graphic.
        targetPos = transform.position;
        moveSpeed = defaultMoveSpeed;
        state = States.patrol;
        detection.DestroyLastSeenGraphic();
    }

    /// <summary>
    /// Throws at most one barrel per 6 seconds, toward a random point 4 units from barrelTarget;
    /// for example, an angle of 0 aims 4 units to its right. The barrel flies at 5 units per second
    /// with drag 0.3 and is registered with BossStates.
    /// </summary>
    void throwBarrels()
    {
        if (timeSinceLastAttack > barrelThrowFrequency)
        {

            timeSinceLastAttack = 0;
            Quaternion myRot = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            curBarrel = Instantiate(barrelPrefab, transform.position, myRot);
            float angle = UnityEngine.Random.Range(0f, 1f) * Mathf.PI * 2.0f;
            barrelLoc = barrelTarget.position + new Vector3(Mathf.Cos(angle) * barrelDistance, Mathf.Sin(angle) * barrelDistance, 0f);
            barrelLoc = clampLoc(barrelLoc);
            Debug.DrawLine(transform.position, barrelLoc, Color.cyan, 10);

            Vector3 moveDir = barrelLoc - transform.position;
            moveDir.Normalize();
            curBarrel.GetComponent<Rigidbody2D>().velocity = moveDir * barrelVelocityMultiplier;
            curBarrel.GetComponent<Rigidbody2D>().drag = 0.3f;
            bossStates.addBarrelToPickup(curBarrel);
        }
    }

    /// <summary>
    /// Clamps each axis on its own and puts an out-of-range value 1 unit inside the edge: with
    /// screenMaxX 50, an x of 52 becomes 49, while an x of 49.5 stays as it is.
    /// </summary>
    Vector3 clampLoc(Vector3 loc) {
        if (loc.x > screenMaxX) {
            loc.x = screenMaxX - 1f;

        }

        if (loc.x < screenMinX) {
            loc.x = screenMinX + 1f;
        }

        if (loc.y > screenMaxY) {
            loc.y = screenMaxY - 1f;
        }

        if (loc.y < screenMinY) {
            loc.y = screenMinY + 1f;
        }

        return loc;
    }

    /// <summary>
    /// Blocked when any collider tagged Inner Wall or Outer Wall lies on the ray. The ray starts 1
    /// unit out from this guard and runs the full distance, so it also reaches up to 1 unit past
    /// the target.
    /// </summary>
    bool inLineOfSight(Transform target = null)
    {
        if (target == null)
        {
            target = player;
        }

        Vector2 direction = (target.position - transform.position).normalized;
        float distance = Vector2.Distance(transform.position, target.position);
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position + (Vector3)direction, direction, distance);

        foreach (RaycastHit2D hit in hits)
        {
            GameObject gameObj = hit.collider.transform.gameObject;
            if (gameObj.tag == "Inner Wall" || gameObj.tag == "Outer Wall")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Plays two passes of expanding arcs from sender toward receiver, one arc every 0.07 seconds.
    /// Radii go from 1 in steps of 0.5 while below distance / 1.7: a distance of 6.8 gives a limit
    /// of 4, so six arcs (1 to 3.5) per pass. Positions are read again at the start of each pass.
    /// </summary>
    IEnumerator drawWaves(Transform sender, Transform reciever)
    {
        int times = 0;
        while (times < 2)
        {
            Vector3 senderPos = sender.position;
            Vector3 recieverPos = reciever.position;

            float distance = Vector3.Distance(senderPos, recieverPos);
            Vector3 direction = recieverPos - senderPos;

            for (float i = 1f; i < distance / 1.7f; i += .5f)
            {
                drawSingleWave(senderPos, i, direction.normalized);
                yield return new WaitForSeconds(.07f);
            }

            times += 1;
        }
    }

    /// <summary>
    /// Builds a 35-degree arc from 36 points, one per degree from -18 to 17 either side of
    /// direction d, at the given radius; each arc object is destroyed after 0.5 seconds.
    /// </summary>
    private void drawSingleWave(Vector3 center, float distance, Vector3 d)
    {
        LineRenderer lr = Instantiate(waveLinePrefab).GetComponent<LineRenderer>();

        Vector3[] circlePoints = new Vector3[36];
        for (int i = -18; i < 18; i++)
        {
            Vector3 circleDirection = Quaternion.AngleAxis(i, Vector3.forward) * d;
            circlePoints[i + 18] = center + circleDirection * distance;
        }

        lr.positionCount = 36;
        lr.SetPositions(circlePoints);
        Destroy(lr.gameObject, .5f);
    }

    /// <summary>
    /// Shares LastSeenPlayerPos with every other Enemy-tagged guard within 10 units that this guard
    /// can see past walls. It runs every frame this guard chases or runs to the flag.
    /// </summary>
    private void alertLastSeenPos()
    {
        float radius = dashRange;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            if (enemy != gameObject
                && Vector3.Distance(transform.position, enemy.transform.position) < radius
                && inLineOfSight(enemy.transform))
            {
                Enemy enemyComponent = enemy.GetComponent<Enemy>();
                if (enemyComponent != null)
                {
                    enemyComponent.receiveAlertLastSeenPos(detection.LastSeenPlayerPos, transform);
                }
            }
        }
    }

    /// <summary>
    /// Same reach test as alertLastSeenPos but with a radius of 15; receivers start their own scan.
    /// </summary>
    private void alertScan()
    {
        float radius = 15;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            if (enemy != gameObject
                && Vector3.Distance(transform.position, enemy.transform.position) < radius
                && inLineOfSight(enemy.transform))
            {
                Enemy enemyComponent = enemy.GetComponent<Enemy>();
                if (enemyComponent != null)
                {
                    enemyComponent.receiveAlertScan(detection.LastSeenPlayerPos, transform);
                }
            }
        }
    }

    /// <summary>
    /// Adopts the reported position only if it lies closer to the player's current position than
    /// its own: if its own is 8 away and the report is 3, it takes the report. It switches to
    /// runToPlayer only when it is not attacking or running to the flag, and plays sound and waves
    /// only when newly joining the chase.
    /// </summary>
    public void receiveAlertLastSeenPos(Vector3 lastSeenPos, Transform sender)
    {
        if (barrelThrower) return;
        if (detection == null || player == null || !alive) return;

        float oldDistanceToPlayer = Vector3.Distance(detection.LastSeenPlayerPos, player.position);
        float newDistanceToPlayer = Vector3.Distance(lastSeenPos, player.position);

        if (newDistanceToPlayer < oldDistanceToPlayer)
        {
            if (!state.Equals(States.attack)
                && !state.Equals(States.runToFlag))
            {
                if (scanCoroutine != null)
                {
                    StopCoroutine(scanCoroutine);
                }

                if (!state.Equals(States.runToPlayer))
                {
                    if (arghSounds != null)
                    {
                        arghSounds.Play();
                    }
                    StartCoroutine(drawWaves(sender, transform));
                }

                moveSpeed = defaultMoveSpeed;
                stealthText.text = "!";
                state = States.runToPlayer;
            }

            detection.LastSeenPlayerPos = lastSeenPos;
            detection.SourceOfLastSeen = StealthDetection.Source.Others;
        }
    }

    /// <summary>
    /// Only a guard in patrol (or any state other than attack, chase, scan and flag run) reacts, by
    /// scanning around its own LastSeenPlayerPos.
    /// </summary>
    public void receiveAlertScan(Vector3 lastSeenPos, Transform sender)
    {
        if (barrelThrower || !alive) return;
        if (!state.Equals(States.attack)
            && !state.Equals(States.runToPlayer)
            && !state.Equals(States.scan)
            && !state.Equals(States.runToFlag))
        {
            state = States.scan;
            if (arghSounds != null)
            {
                arghSounds.Play();
            }
            StartCoroutine(drawWaves(sender, transform));

            if (scanCoroutine != null)
            {
                StopCoroutine(scanCoroutine);
            }

            scanCoroutine = StartCoroutine(scan(true));
        }
    }

    /// <summary>
    /// Steps toward a point 2 units ahead along the pathing direction at moveSpeed. With no
    /// direction it idles and nudges toward a nearby legal grid point; during a dash, a zero
    /// direction instead ends the dash, and the dash loop reads that. Knockdown animations tagged
    /// fallback or getup freeze movement.
    /// </summary>
    void move()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (info.IsTag("fallback") || info.IsTag("getup"))
        {
            return;
        }

        if (moveDirection != Vector3.zero)
        {
            animator.SetBool("Idle", false);
            Vector3 newTarget = transform.position + 2 * moveDirection;
            setSprite(newTarget);

            transform.position = Vector2.MoveTowards(transform.position, newTarget, moveSpeed * Time.deltaTime);
        }
        else if (!dashAttackState.Equals(DashState.InDash))
        {
            animator.SetFloat("Vertical", 0);
            animator.SetFloat("Horizontal", 0);
            animator.SetBool("Idle", true);
            int counter = 0;
            Vector3 lastKnownPos = terrainCollider.position;
            Vector3 nudgePos = lastKnownPos;
            while (!aStar.legalPositionInGrid(nudgePos, id) && counter < 100)
            {
                counter += 1;
                if (counter > 100)
                {
                    Debug.LogError("Doesn't work!");
                }
                // The nudge radius is one frame of movement: at 3.5 units per second and 60 frames
                // per second it is about 0.06 units.
                nudgePos = lastKnownPos + (Vector3)(UnityEngine.Random.insideUnitCircle.normalized * moveSpeed * Time.deltaTime);
                nudgePos = clampLoc(nudgePos);
            }
            transform.position = Vector3.MoveTowards(transform.position, nudgePos, moveSpeed * Time.deltaTime);
        }
        else
        {
            dashAttackState = DashState.NotInDash;
        }

    }

    /// <summary>
    /// Sets the animator facing from the direction to _targetPos. The larger axis wins, and dashes
    /// always face sideways; for example, (3, -1) gives Horizontal 1 and Vertical 0. A zero
    /// component leaves that axis as it was.
    /// </summary>
    void setSprite(Vector3 _targetPos)
    {
        Vector2 dir = _targetPos - transform.position;

        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y) || dashAttackState.Equals(DashState.InDash))
        {
            animator.SetFloat("Vertical", 0);
            if (dir.x > 0)
            {
                animator.SetFloat("Horizontal", 1);
            }

            if (dir.x < 0)
            {
                animator.SetFloat("Horizontal", -1);
            }
        }
        else
        {
            animator.SetFloat("Horizontal", 0);
            if (dir.y > 0)
            {
                animator.SetFloat("Vertical", 1);
            }

            if (dir.y < 0)
            {
                animator.SetFloat("Vertical", -1);
            }
        }

    }

    /// <summary>
    /// Runs the attack at once, with none of attack()'s tornado, knockback or timer checks; a melee
    /// tutorial attack cancels any tutorial dash still running.
    /// </summary>
    public void TutorialAttack(Transform target, float DestroyTime)
    {
        setSprite(target.position);
        if (attackType == AttackType.ranged)
        {
            animator.SetBool("Attacking", true);
            if (isBombEnemy) {
                StartCoroutine(startBombExplosion(target));
            }
            else {
                StartCoroutine(bottleThrow(target));
            }
        } else if (attackType == AttackType.melee)
        {
            if (tutorialDash != null)
            {
                StopCoroutine(tutorialDash);
            }
            tutorialDash = StartCoroutine(dash(target));
        }
    }

    /// <summary>
    /// Attacks are skipped while the guard is carried by a tornado or while the Knockback animator
    /// flag is set.
    /// </summary>
    void attack(Transform target)
    {
        if (!inTornado && !animator.GetBool("Knockback"))
        {
            if (attackType == AttackType.ranged)
            {
                setSprite(target.position);
                rangedAttack(target,isBombEnemy);
            }
            else if (attackType == AttackType.melee)
            {
                meleeAttack(target);
            }
        }
    }

    void rangedAttack(Transform target, bool isBomb = false)
    {
        animator.SetBool("Attacking", true);
        if (isBomb) {
            StartCoroutine(startBombExplosion(target));
        }
        else {
            StartCoroutine(bottleThrow(target));
        }
    }

    /// <summary>
    /// The target's position is read after the 0.2-second wind-up, and the bottle spawns 0.3 units
    /// from the guard toward it.
    /// </summary>
    IEnumerator bottleThrow(Transform target) {
        yield return new WaitForSeconds(0.2f);
        Quaternion myRot = Quaternion.Euler(new Vector3(0f, 0f, 0f));

        Vector3 shootDirection = (target.position - transform.position).normalized;
        GameObject bottleInstance = Instantiate(projectilePrefab, bottleSpawnPoint(shootDirection), myRot);
        bottleInstance.gameObject.GetComponent<Bottle>().setTarget(target.position);
    }

    /// <summary>
    /// After a 0.4-second wind-up the bomb leaves at 30 units per second; its collider is added to
    /// the pathing obstacles, and pickUp is called after the end of a frame.
    /// </summary>
    IEnumerator startBombExplosion(Transform target) {
        yield return new WaitForSeconds(0.4f);
        Quaternion myRot = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        Vector3 shootDirection = (target.position - transform.position).normalized;

        GameObject bomb = Instantiate(projectilePrefab, bottleSpawnPoint(shootDirection), myRot);
        Vector3 vel = shootDirection*30;
        bomb.GetComponent<Rigidbody2D>().velocity = vel;
        aStar.Obstacles.Add(bomb.GetComponent<Collider2D>());
        yield return new WaitForEndOfFrame();
        bomb.GetComponent<Bomb>().pickUp(1f, false);

    }

    public DashState DashAttackState {
        get { return dashAttackState; }
    }

    /// <summary>
    /// Sets InDash and resets the dash timer at once, then winds up 0.3 seconds at dash speed 28,
    /// aiming 5 units past the player along the line from the guard.
    /// </summary>
    IEnumerator dash(Transform tutorialTarget = null) {
        dashAttackState = DashState.InDash;
        timeSinceLastDash = 0;
        doneDashingSignal = false;
        stealthText.color = new Color(1, 0, 0, 1);
        yield return new WaitForSeconds(0.3f);
        moveSpeed = defaultMoveSpeed * dashMoveSpeedMultiplier;
        Vector3 dir = (player.transform.position - transform.position).normalized;
        Vector3 posBehindPlayer = player.transform.position + dir * 5;
        targetPos = posBehindPlayer;
        float dashStart = Time.time;

        // A tutorial dash moves straight at the given target at half dash speed (14) until within
        // 1.5 units, ignoring the path direction; a knockdown animation stops it early.
        if (tutorialTarget != null)
        {
            targetPos = tutorialTarget.position;
            dir = (targetPos - transform.position).normalized;
            animator.SetBool("Attacking", true);
            yield return new WaitForSeconds(0.1f);
            while (Vector3.Distance(transform.position, targetPos) > dashStopDistance)
            {
                AnimatorStateInfo info_thing = animator.GetCurrentAnimatorStateInfo(0);
                if (info_thing.IsTag("fallback") || info_thing.IsTag("getup"))
                {
                    Debug.Log("exiting dash");
                    break;
                }

                setSprite(targetPos + dir * 2);
                transform.position = Vector2.MoveTowards(transform.position, targetPos, moveSpeed * 0.5f * Time.deltaTime);
                yield return null;
            }

            Debug.Log(Time.time - dashStart);
            stealthText.color = new Color(1, 1, 1, 1);
            dashAttackState = DashState.NotInDash;
            moveSpeed = defaultMoveSpeed;
            animator.SetBool("Idle", true);
            animator.SetFloat("Speed", 1f);
            setSprite(targetPos + dir * 2);
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // The coroutine stays alive until the attack-tagged animation ends, after the dash
            // state has already been cleared.
            while (info.IsTag("attack"))
            {
                yield return null;
                info = animator.GetCurrentAnimatorStateInfo(0);
            }
        }
        else
        {
            // The normal dash waits a further 0.3 + 0.1 seconds (0.7 seconds of wind-up in all),
            // then follows the path via move(). It stops within 1.5 units of the target, on a
            // player hit, when move() clears the dash, or on a knockdown.
            animator.SetBool("Idle", true);
            yield return new WaitForSeconds(0.3f);
            animator.SetBool("Attacking", true);
            yield return new WaitForSeconds(0.1f);
            animator.SetBool("Idle", false);

            dashStart = Time.time;
            while (Vector3.Distance(transform.position, targetPos) > dashStopDistance && dashAttackState.Equals(DashState.InDash))
            {
                if (doneDashingSignal)
                {
                    break;
                }

                AnimatorStateInfo info_thing = animator.GetCurrentAnimatorStateInfo(0);
                if (info_thing.IsTag("fallback") || info_thing.IsTag("getup"))
                {
                    Debug.Log("exiting dash");
                    break;
                }

                move();
                // Faces a point far out along the dash direction, so a step to the side does not
                // flip the sprite.
                setSprite(targetPos + dir*10000);
                yield return null;
            }

            Debug.Log(Time.time - dashStart);
            stealthText.color = new Color(1, 1, 1, 1);
            dashAttackState = DashState.NotInDash;
            moveSpeed = defaultMoveSpeed;
            animator.SetFloat("Speed", 1f);
            animator.SetBool("Idle", true);
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            while (info.IsTag("attack"))
            {
                yield return null;
                info = animator.GetCurrentAnimatorStateInfo(0);
            }
        }
    }

    /// <summary>
    /// Knockback applied to the player on a dash hit: the guard's facing direction times 8 squared,
    /// that is 64.
    /// </summary>
    public Vector3 meleeAttackKnockbackVelocity()
    {
        Vector3 faceDirection = detection.spriteLookDirection();
        float power = dashMoveSpeedMultiplier;
        return faceDirection * Mathf.Pow(power, 2);
    }

    void meleeAttack(Transform target)
    {
        float distance = Vector3.Distance(transform.position, player.position);


        // A new dash needs 3 seconds since the last dash started and no dash running.
        if (timeSinceLastDash >= dashFrequency && dashAttackState.Equals(DashState.NotInDash))
        {
            StartCoroutine(dash());
        }
    }

    Vector2 bottleSpawnPoint(Vector3 shootDirection)
    {
        return transform.position + shootDirection * .3f;
    }

    /// <summary>
    /// Contact with anything under the player root counts only during a dash: it deals 2 damage
    /// with knockback and raises doneDashingSignal so the dash loop stops on its next frame.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.root.gameObject.tag.Equals("Player") && dashAttackState.Equals(DashState.InDash))
        {
            player.GetComponent<PlayerState>().TriggerKnockbackAndTakeDamage(2, meleeAttackKnockbackVelocity());
            doneDashingSignal = true;
        }
    }
}
