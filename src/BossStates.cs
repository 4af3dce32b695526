/*
 * Runs a boss fight as a per-frame state machine. Update first plays a timed intro: the boss faces
 * and walks to turnPos, turns to the player and laughs. After that it counts live henchmen, lets
 * updateState pick the state, and runs that state's action. Health checkpoints interrupt any state
 * except healing to spawn a henchman wave; the boss then heals until the wave is gone. Between
 * waves it walks to barrels and throws them, and it falls back to chasing and meleeing the player
 * when no barrel is left. Reaching zero health starts a victory coroutine that ends in the credits
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossStates : MonoBehaviour
{
    /// <summary>
    /// Lengths in seconds of the four intro phases, which run back to back; doneWaiting adds them
    /// to find the intro's end.
    /// </summary>
    const float waitTime = 4.0f;
    const float moveWaitTime = 2.3f;

    const float turnWaitTime = 0.3f;

    const float soundWaitTime = 3f;

    public GameObject HurtSoundRandomizer;

    public GameObject ArghSoundRandomizer;
    public enum States
    {
        movingToBarrel,
        throwingBarrel,
        callingHenchmen,
        waiting,
        healing,
        chase,
        melee
    }
    private float meleeRange = 4f;
    float startTime;
    /// <summary>
    /// Makes sure the laugh plays only once during the final intro phase.
    /// </summary>
    bool laughPlayed;
    AudioSource laughSound;
    private float moveSpeed = 4.5f;
    private float barrelSpeed = 16f;
    float pickupDistance = 3f;

    float damageThreshold = 35f;

    int currID;
    /// <summary>
    /// Health thresholds that trigger waves, indexed by spawnCount: the first wave comes at 85 or
    /// below, the next at 65, and so on.
    /// </summary>
    int[] checkpoints = new int[] {85, 65, 45, 25, 15} ;
    /// <summary>
    /// Heal cap for the wave just spawned; gainHealth reads index spawnCount-1, so 100 after the
    /// first wave and 30 after the fifth.
    /// </summary>
    int[] maxHeal = new int[] {100, 80, 60, 40, 30} ;
    public Rigidbody2D movingBarrel;
    public Transform player;
    public Transform safeSpot;
    private PlayRandomSound hurtSounds;
    private PlayRandomSound arghSounds;
    Animator animator;
    public GameObject henchman;
    public GameObject bombHenchman;

    private GameObject[] henchmenPrefabs;

    private Vector3[] spawnPoints;

    private ParticleSystem healParticles;
    public VictoryFadeScript victoryFadeScript;
    public Sprite rightSprite;
    public Sprite leftSprite;
    public Sprite frontSprite;
    public Sprite backSprite;
    public GameObject meleeHenchman;
    /// <summary>
    /// Barrel the boss is walking to. throwAnimation destroys it, after which Unity's null check
    /// treats the field as empty.
    /// </summary>
    Transform target;

    private Dictionary<int, GameObject[]> waves;

    List<GameObject> henchmenList;

    float timeSinceStateChange = 0f;

    /// <summary>
    /// Barrels are taken in the order they were queued; an entry may already be destroyed or
    /// exploded by the time it is dequeued.
    /// </summary>
    Queue<GameObject> barrelsToPickup;

    bool dying;
    float screenMaxY;
    float screenMinY;
    float screenMaxX;
    float screenMinX;
    
    float damageDealt = 0f;

    int numHenchmen = 0;

    int spawnCount = 0;

    float colorResetTimer = 0f;

    public bool Dying { get { return dying; }}

    void Start()
    {
        dying = false;
        GetComponent<Health>().health = 100f;
        GetComponent<Health>().maxHealth = 100f;
        hurtSounds = Instantiate(HurtSoundRandomizer).GetComponent<PlayRandomSound>();
        arghSounds = Instantiate(ArghSoundRandomizer).GetComponent<PlayRandomSound>();
        // Each edge is pulled 2 units inward from a named corner object. These bounds feed the
        // spawn corners and clampLoc.
        screenMaxY = GameObject.Find("Top Left").transform.position.y -2;
        screenMinY = GameObject.Find("Bottom Left").transform.position.y +2;
        screenMaxX = GameObject.Find("Bottom Right").transform.position.x-2;
        screenMinX = GameObject.Find("Bottom Left").transform.position.x+2;
        henchmenPrefabs = new GameObject[] {henchman, bombHenchman, meleeHenchman};
        spawnPoints = new Vector3[] {
            new Vector3(screenMinX, screenMinY, 0), 
            new Vector3(screenMaxX, screenMaxY, 0),
            new Vector3(screenMinX, screenMaxY, 0),
            new Vector3(screenMaxX, screenMinY, 0)};
        // Keys 0 to 4 match spawnCount. callHenchmen uses the last wave for any higher count. No
        // wave has more than the four spawn points.
        waves = new Dictionary<int, GameObject[]>(){
            {0, new GameObject[] {henchman, henchman}},
            {1, new GameObject[] {meleeHenchman, meleeHenchman}},
            {2, new GameObject[] {bombHenchman, bombHenchman}},
            {3, new GameObject[] {henchman, meleeHenchman, bombHenchman}},
            {4, new GameObject[] {henchman, henchman, meleeHenchman, bombHenchman}},
        };
        damageDealt = 0f;
        numHenchmen = 0;
        spawnCount = 0;
        timeSinceStateChange = 0f;
        colorResetTimer = 0f;
        bossState = States.movingToBarrel;
        henchmenList = new List<GameObject>();
        barrelsToPickup = new Queue<GameObject>();
        animator = GetComponentInChildren<Animator>();
        healParticles = GetComponentInChildren<ParticleSystem>();
        // The heal sound uses the first AudioSource, so the laugh must be the second.
        laughSound = GetComponents<AudioSource>()[1];
        GameObject[] barrelsArr = GameObject.FindGameObjectsWithTag("Barrel");

        foreach (GameObject barrel in barrelsArr) {
            addBarrelToPickup(barrel);
        }
        startTime = Time.time;
        currID = 0;
    }

    public void addBarrelToPickup(GameObject newBarrel) {
        barrelsToPickup.Enqueue(newBarrel);
    }

    public bool doneWaiting() {
        float diff = Time.time - startTime;
        // The end of the intro that Update runs (4 + 2.3 + 0.3 + 3 = 9.6 s).
        return diff > waitTime + moveWaitTime + turnWaitTime + soundWaitTime;
    }

    IEnumerator VictorySequence() {
        // Set before the first yield, so Update returns early from the next frame on and the
        // coroutine is started only once.
        dying = true;
        GetComponentInChildren<SpriteRenderer>().color = Color.white;
        BoomerangManager bmg = PlayerController.Player.GetComponent<BoomerangManager>();
        Camera cam = Camera.main;
        PauseMenuScript.WaitingToDie = true;
        PauseMenuScript.InDeathScreen = true;
        PauseMenuScript.GamePaused = true;

        // While the player is still aiming or charging, this cancels it every frame and forces
        // normal time scale until the boomerang is idle.
        while (bmg.aimingOrCharging()) {
            bmg.handleCancel();
            bmg.StopCharging();
            bmg.stopAimingBoomerang();
            Time.timeScale = 1f;
            yield return null;
        }
        Time.timeScale = 1f;
        Transform camTransform = cam.transform;

        Vector3 endPos = new Vector3(transform.position.x,  transform.position.y, camTransform.position.z);        
        Vector3 startPos = camTransform.position;
        float startSize = cam.orthographicSize;
        float endSize = 5f;

        // t grows by frame time, so the pan and zoom take about one second. The end position is
        // recomputed each frame so the camera follows the boss if it moves.
        for (float t = 0f; t < 1f; )
		{
			endPos = new Vector3(transform.position.x,  transform.position.y, camTransform.position.z);
			camTransform.position = Vector3.Lerp(startPos, endPos, t);
			cam.orthographicSize = Mathf.Lerp(startSize, endSize, t);
			t += Time.deltaTime;
			yield return null;
		}

        Enemy[] enemies = FindObjectsOfType<Enemy>();

        foreach (Enemy enemy in enemies) {
            Destroy(enemy.gameObject);
        }

        animator.SetBool("Death", true);

        var info = animator.GetCurrentAnimatorStateInfo(0);

        // Polls until the animator has entered a state tagged "Dying", so the one-second wait is
        // measured from the start of the death animation.
        while (!info.IsTag("Dying"))
        {
            info = animator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        yield return new WaitForSecondsRealtime(1f);

        yield return StartCoroutine(victoryFadeScript.VictoryFade(transform.position));
        PauseMenuScript.WaitingToDie = false;
        SceneManager.LoadScene("CreditsScene");
    }

    [HideInInspector]
    public States bossState;

    // Update is called once per frame
    void Update()
    {
        if (dying) return;

        float diff = Time.time - startTime;
        // Intro timeline after startTime: 0–4 s idle facing turnPos, 4–6.3 s walking there,
        // 6.3–6.6 s facing the player, 6.6–9.6 s laughing.
        if (diff < waitTime)
        {
            lookDirection(turnPos);
            animator.SetFloat("Horizontal", 1f);
            animator.SetBool("Idle", true);
            return;
        }
        else if (diff < waitTime + moveWaitTime) {
            moveToTarget(turnPos);
            return;
        }
        else if (diff < waitTime + moveWaitTime + turnWaitTime)
        {
            animator.SetBool("Idle", true);
            lookDirection(player.position);
            return;
        }
        else if (diff < waitTime + moveWaitTime + turnWaitTime + soundWaitTime) {
            if (!laughPlayed) {
                laughPlayed = true;
                laughSound.Play();
            }
            return;
        }
        
        // Checked only after the intro, so health lost earlier ends the fight on the first frame
        // after 9.6 s.
        if (GetComponent<Health>().health <= 0) {
            StartCoroutine(VictorySequence());
            return;
        }

        int count = 0;
        // Destroyed henchmen compare equal to null under Unity, so this counts only the ones still
        // alive. The healing state ends when the count reaches zero.
        foreach (GameObject henchman in henchmenList) {
            if (henchman != null) {
                count++;
            }
        }
        numHenchmen = count;

        // Keeps the red hit tint from takeDamage for 0.2 s, then restores white every frame after
        // that.
        if (colorResetTimer > 0f)
        {
            colorResetTimer -= Time.deltaTime;
        }
        else {
            GetComponentInChildren<SpriteRenderer>().color = Color.white;
        }
        timeSinceStateChange += Time.deltaTime;
        // The state is decided before acting, so a new state's action runs in the same frame it is
        // entered. For example, callHenchmen spawns its wave on the very frame the checkpoint is
        // crossed.
        updateState();

        if (bossState == States.movingToBarrel) {
            moveToBarrel();
        }

        if (bossState == States.throwingBarrel){
            throwAnimation();
        }
        if (bossState == States.callingHenchmen) {
            callHenchmen();
        }
        if (bossState == States.chase) {
            moveToTarget(player.position);
        }
    }

    void updateState() {
        States prevState = bossState;
        // start healing
        if (spawnCount < checkpoints.Length && GetComponent<Health>().health <= checkpoints[spawnCount] && bossState != States.healing) {
            bossState = States.callingHenchmen;
            damageDealt = 0f;
        }
        else if (bossState == States.movingToBarrel)
        {
            if (target) {
                // Stays in movingToBarrel until within 3 units of the barrel. With no target, the
                // state is left unchanged here; moveToBarrel then switches to chase.
                if (Vector2.Distance(transform.position, target.position) > pickupDistance){
                    bossState = States.movingToBarrel;
                }
                else {
                    bossState = States.throwingBarrel;
                }
            }
        }
        else if (bossState == States.callingHenchmen) {
                if (spawnCount < 6)
                {
                    bossState = States.healing;
                    animator.SetBool("Healing", true);
                } else {
                    bossState = States.movingToBarrel;
                }
        }
        else if (bossState == States.healing)
        {
            if (numHenchmen <= 0) {
                exitHealState();
                bossState = States.movingToBarrel;
            }
        }
        else if (bossState == States.throwingBarrel) {
            // throwingBarrel lasts a single frame, so throwAnimation runs once per pickup. The
            // waiting state then holds the boss for 2 s.
            bossState = States.waiting;
        }
        else if (bossState == States.waiting)
        {
            if (timeSinceStateChange > 2f) {
                bossState = States.movingToBarrel;            
            }
        }
        else if (bossState == States.chase)
        {
            // test for trigger
            if (Vector2.Distance(new Vector3(transform.position.x, transform.position.y-1, 0), player.position) < meleeRange-1)
            {
                animator.SetBool("Melee", true);
                bossState = States.melee;
            }
        }
        else if (bossState == States.melee) {
            // Stays in melee until exitMeleeState clears the animator's Melee flag.
            if (!animator.GetBool("Melee"))
            {
                bossState = States.movingToBarrel;  
            }
        }

        // The timer is reset only on a real change. Update then adds frame time before the next
        // updateState, which is what the 2 s wait counts.
        if (prevState != bossState)
        {
            timeSinceStateChange = 0f;
        }
    }

    public void gainHealth() {
        // Needs spawnCount of at least 1, because it indexes spawnCount-1. The 2-point gain below
        // still applies on the call that leaves healing. It is capped so health never passes
        // maxHealth.
        if (GetComponent<Health>().health >= maxHeal[spawnCount-1]) {
            exitHealState();
            bossState = States.movingToBarrel;
        }
        GetComponent<Health>().health += Mathf.Min(2f, GetComponent<Health>().maxHealth - GetComponent<Health>().health);
        healParticles.Play();
    }

    public void playHealSound() {
        GetComponent<AudioSource>().Play();
    }

    void exitHealState() {
        animator.SetBool("Healing", false);
    }

    public void dealMeleeDamage() {
        // Example: a player 4 units away is pushed with force 100/√4 = 50, and one 1 unit away
        // with force 100. The push direction and its size use the boss's centre, not the offset
        // point.
        if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y-1, 0), player.position) < meleeRange)
        {
            Vector3 forceDirection = (player.transform.position - transform.position).normalized;
            forceDirection *= Mathf.Pow(Vector3.Distance(player.transform.position, transform.position), -0.5f) * 100;
            PlayerState state = player.GetComponent<PlayerState>();
            state.TriggerKnockbackAndTakeDamage(3, forceDirection);
        }
    }

    public void exitMeleeState() {
        animator.SetBool("Melee", false);
    }

    void findNextBarrel() {
        // The local target shadows the field. Destroyed entries are skipped, and exploded ones are
        // skipped only after the first dequeue. If the queue runs out, the field keeps its old
        // value.
        if (barrelsToPickup.Count == 0) {
            return;
        }
        var target = barrelsToPickup.Dequeue();
        while (target == null && barrelsToPickup.Count > 0) {
            target = barrelsToPickup.Dequeue();
            if (target != null) {
                BossBarrel bb = target.GetComponent<BossBarrel>();
                if (bb != null && bb.hasExploded) {
                    target = null;
                }
            }
        }
        if (target) {
            this.target = target.transform;
        }
    }

    void moveToBarrel() {
        if (!target) {
            findNextBarrel();
        }
        // Catches an exploded barrel, including a first dequeued entry that findNextBarrel did not
        // check, and tries the next one.
        if (target && target.GetComponent<BossBarrel>() && target.GetComponent<BossBarrel>().hasExploded) {
            target = null;
            findNextBarrel();
        }
        if (target)
        {
            moveToTarget(target.position);
        }
        // ramshackle chasing player while barrel does not exist
        else
        {
            // This overrides the state chosen by updateState for this frame. Chase then begins
            // moving on the next frame.
            bossState = States.chase;            
        }
    }

    void throwAnimation()
    {        
        lookDirection(player.position);
        animator.SetBool("Idle", false);
        animator.SetBool("Throwing", true);
        if (target) {
            // Removes the picked-up barrel at once; throwBarrel spawns a separate moving barrel.
            Destroy(target.gameObject);
        }
    }

    void throwBarrel() {
        animator.SetBool("Throwing", false);
        Quaternion spawnRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        Vector3 dir = (player.position - transform.position).normalized;
        // The barrel starts one unit toward the player, clamped inside the screen bounds, and
        // moves at 16 units per second toward where the player was at release.
        Rigidbody2D clone = Instantiate(movingBarrel, clampLoc(transform.position + dir), spawnRotation);
        clone.velocity = barrelSpeed * dir;
    }

    Vector3 turnPos = new Vector3(0,5.58f,0);
    /// <summary>
    /// Clamps each axis on its own. Example: with screenMaxX = 8, the point (9, 0) becomes (8, 0).
    /// </summary>
    Vector3 clampLoc(Vector3 loc) {
        if (loc.x > screenMaxX) {
            loc.x = screenMaxX;
        }
        if (loc.x < screenMinX) {
            loc.x = screenMinX;
        }
        if (loc.y > screenMaxY) {
            loc.y = screenMaxY;
        }
        if (loc.y < screenMinY) {
            loc.y = screenMinY;
        }
        return loc;
    }
    void callHenchmen(){
        // The list is replaced, so numHenchmen counts only this wave. Henchmen from earlier waves
        // still alive no longer keep the boss healing.
        henchmenList.Clear();
        Quaternion spawnRotation = Quaternion.Euler(new Vector3(0,0,0));
        // The local array shadows the field. Prefab i spawns at corner i.
        GameObject[] henchmenPrefabs = waves[Mathf.Min(spawnCount, waves.Count-1)];
        for (int i = 0; i < henchmenPrefabs.Length; i++) {
            henchmenList.Add(Instantiate(henchmenPrefabs[i], spawnPoints[i], spawnRotation));
        }
        spawnCount += 1;
        if (arghSounds != null)
        {
            arghSounds.Play();
        }
        StartCoroutine(initializeHenchmen());
    }

    IEnumerator initializeHenchmen()
    {
        if (dying)
        {
            yield break;
        }
        // Waits one frame after Instantiate before initializing. Each henchman gets the next
        // currID in turn.
        yield return null;

        foreach (GameObject henchmen in henchmenList)
        {
            henchmen.GetComponent<Enemy>().initialize(++currID, true, false, null);
        }
    }

    void moveToTarget(Vector3 loc) {
        animator.SetBool("Idle", false);
        lookDirection(loc);
        Debug.DrawLine(transform.position, loc, Color.red);
        // Moves at most 4.5 units per second and never overshoots the target point.
        transform.position = Vector2.MoveTowards(transform.position, loc, Time.deltaTime * moveSpeed);
    }

    void lookDirection(Vector3 loc) {
        Vector2 diff = (loc - transform.position);
        // The larger axis wins, and ties go to vertical. An axis with zero difference leaves its
        // earlier animator value in place.
        if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y)) {
            animator.SetFloat("Vertical", 0f);
            if (diff.x > 0) {
                animator.SetFloat("Horizontal", 1f);
            }
            if (diff.x < 0) {
                animator.SetFloat("Horizontal", -1f);
            }
        }
        else {
            animator.SetFloat("Horizontal", 0f);
            if (diff.y > 0) {
                animator.SetFloat("Vertical", 1f);
            }
            if (diff.y < 0) {
                animator.SetFloat("Vertical", -1f);
            }
        }

    }

    public void takeDamage(float damage) {
        // Health drops in every state, but damage during healing is not added to damageDealt.
        if (bossState != States.healing)
        {
            damageDealt += damage;
        }
        if (hurtSounds != null)
        {
            hurtSounds.Play();
        }
        GetComponent<Health>().health -= damage;

        if (Dying) {
            return;
        }

        GetComponentInChildren<SpriteRenderer>().color = Color.red;
        colorResetTimer = 0.2f;
        // Taking a hit knocks the boss out of chase, back to looking for a barrel.
        if (bossState == States.chase) {
            bossState = States.movingToBarrel;
        }
    }

    public void setFire() {
        if (bossState != States.healing)
        {
            StartCoroutine(doFireDamage());
        }
    }

    IEnumerator doFireDamage() {
        // Uses the second SpriteRenderer among the children as the fire overlay.
        SpriteRenderer fire = GetComponentsInChildren<SpriteRenderer>()[1];
        fire.enabled = true;
        int damage = 0;
        // Two ticks one second apart, each dealing 2 damage (4 in total). The overlay is then
        // hidden.
        while (damage < 4) {
            yield return new WaitForSeconds(1f);
            takeDamage(2f);
            damage += 2;
        }
        fire.enabled = false;
    }
}
