/*
 * A flag that, once raised, runs a repeating countdown that spawns a wave of enemies at its spawn
 * points until a wave limit, then lowers and destroys its sprites. The player touching it takes it
 * at once. raiseFlag starts the rise animation and a ring effect; Update then starts the spawn
 * timer while the flag is up and not taken. takeFlag lowers the flag and removes both sprites.
 * takingFlag halts an unfinished raise, and flagTaken keeps Update from starting another timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.TextCore.LowLevel;

public class Flag : MonoBehaviour
{
    private bool isRaised;
    private bool timing;
    private GameObject idleSprite;
    private GameObject wavingSprite;
    /// <summary>
    /// Enemy count at start, used to seed currID, so with 4 enemies in the scene the first spawned
    /// henchman gets ID 5.
    /// </summary>
    private int maxEnemies;
    private Image timeImage;
    private bool flagTaken;

    /// <summary>
    /// Both positions come from the two sprites' start positions; only the idle sprite moves
    /// between them.
    /// </summary>
    private Vector3 loweredPos;
    private Vector3 raisedPos;
    public List<GameObject> enemyPrefabs;
    public List<Transform> spawnPoints;
    private bool takingFlag = false;
    private int waveCount = 0;
    public int maxWaves;
    private float timeBeforeSpawn = 10f;
    public GameObject waveLinePrefab;
    private int currID = 0;
    /// <summary>
    /// Kept so lowering can stop a raise that has not finished.
    /// </summary>
    private Coroutine raising;

    // Start is called before the first frame update

    public bool IsRaised
    {
        get
        {
            return isRaised;
        }
    }

    public bool FlagTaken
    {
        get
        {
            return flagTaken;
        }
    }

    void Start()
    {
        isRaised = false;
        timing = false;
        flagTaken = false;

        idleSprite = transform.GetChild(0).gameObject;
        wavingSprite = transform.GetChild(1).gameObject;
        // FindObjectsOfType counts only the active Enemy objects present at this moment.
        maxEnemies = FindObjectsOfType<Enemy>().Length;
        timeImage = transform.Find("Timer Canvas").GetChild(0).GetComponent<Image>();
        currID = maxEnemies;
        loweredPos = idleSprite.transform.position;
        raisedPos = wavingSprite.transform.position;
        takingFlag = false;
        waveCount = 0;



    }

    // Update is called once per frame
    void Update()
    {
        // timing stays true while a timer coroutine runs, so only one runs at a time; it goes
        // false when the flag lowers, letting a later raise start a new timer.
        if (!flagTaken && isRaised && !timing)
        {
            StartCoroutine(spawnTimer());
        }
    }

    public void raiseFlag()
    {
        if (!isRaised)
        {
            raising = StartCoroutine(raiseFlagOverTime());
            // isRaised flips at once, not when the rise ends, so the timer and rings start while
            // the flag is still moving.
            isRaised = true;
            StartCoroutine(drawWaves());
        }
    }

    public void lowerFlag()
    {
        if (isRaised)
        {
            StartCoroutine(lowerFlagOverTime());
            isRaised = false;
        }
    }


    private IEnumerator raiseFlagOverTime()
    {
        if (takingFlag)
        {
            yield break;
        }
        float dist = float.MaxValue;
        // The idleSprite check ends the loop if takeFlag has destroyed the sprite; the takingFlag
        // checks abandon the raise so it never swaps sprites after the flag is taken.
        while (dist > .1f && idleSprite)
        {
            if (takingFlag)
            {
                yield break;
            }
            // The sprite moves 2 units per second and the loop stops within 0.1 of the target.
            idleSprite.transform.position = Vector3.MoveTowards(idleSprite.transform.position, raisedPos, Time.deltaTime * 2f);
            dist = Vector3.Distance(idleSprite.transform.position, raisedPos);
            yield return null;
        }
        if (takingFlag)
        {
            yield break;
        }
        if (idleSprite)
        {
            idleSprite.SetActive(false);
        }
        if (wavingSprite)
        {
            wavingSprite.SetActive(true);
        }
    }//raiseFlagOverTime

    private IEnumerator lowerFlagOverTime()
    {
        // A raise still running would move the sprite back up against this one.
        if (raising != null)
        {
            StopCoroutine(raising);
        }
        // The idle sprite is the one that moves, so it is shown and the waving one hidden before
        // it slides down.
        idleSprite.SetActive(true);
        wavingSprite.SetActive(false);
        float dist = float.MaxValue;
        while (dist > .1f)
        {
            idleSprite.transform.position = Vector3.MoveTowards(idleSprite.transform.position, loweredPos, Time.deltaTime * 2f);
            dist = Vector3.Distance(idleSprite.transform.position, loweredPos);
            yield return null;
        }
        // takeFlag reaches this without lowerFlag, so clearing isRaised here is what ends the
        // timer and ring loops on that path.
        timeImage.enabled = false;
        isRaised = false;
    }//lowerFlagOverTime

    private IEnumerator takeFlag()
    {
        flagTaken = true;
        takingFlag = true;
        // Waits for the lowering to finish, since it moves idleSprite every frame, before
        // destroying the sprites.
        yield return StartCoroutine(lowerFlagOverTime());
        Destroy(idleSprite);
        Destroy(wavingSprite);
    }

    private IEnumerator spawnTimer()
    {
        timing = true;
        timeImage.enabled = true;
        // A fresh enumerator stops no running blink; the old blink ends on its own when timing
        // goes false.
        StopCoroutine(TimerBlink());
        StartCoroutine(TimerBlink());
        // The timer counts down from 10 for each wave; with 7.5 seconds left the fill is 0.75.
        float timer = timeBeforeSpawn;
        while (isRaised)
        {
            timer -= Time.deltaTime;
            timeImage.fillAmount = timer / timeBeforeSpawn;
            if (timer < 0)
            {
                spawnWave();
                // The wave is already spawned; the count and the next countdown wait while a
                // tutorial is showing.
                while (DisplayText.InTutorial)
                {
                    yield return new WaitForSeconds(.1f);
                }
                // With maxWaves 3, the third wave makes waveCount 3 and takes the flag; timing is
                // left true here, and flagTaken stops Update anyway.
                if (++waveCount >= maxWaves)
                {
                    StartCoroutine(takeFlag());
                    yield break;
                }
                timer = timeBeforeSpawn;
            }
            yield return null;
        }
        // Reached only once the flag is lowered; clearing timing also ends the blink loop.
        timing = false;
    }//spawnTimer

    IEnumerator TimerBlink()
    {
        // Alpha moves 3 per second between 0 and 1, so each half of a blink takes about a third of
        // a second; the direction flips on the frame after alpha reaches an end.
        bool fadingOut = true;
        while (timing)
        {
            float alpha = timeImage.color.a;
            if (fadingOut)
            {
                if (alpha > 0)
                {
                    alpha = Mathf.MoveTowards(alpha, 0f, Time.deltaTime * 3f);
                }
                else
                {
                    fadingOut = !fadingOut;
                }
            }
            else
            {
                if (alpha < 1)
                {
                    alpha = Mathf.MoveTowards(alpha, 1f, Time.deltaTime * 3f);
                }
                else
                {
                    fadingOut = !fadingOut;
                }
            }
            timeImage.color = new Color(timeImage.color.r, timeImage.color.g, timeImage.color.b, alpha);
            yield return null;
        }//while timing
    }//timerblink
    private IEnumerator drawWaves()
    {
        while (IsRaised)
        {
            // Each cycle draws rings at radii 1.2, 1.7, 2.2 and 2.7, since the loop stops below 5
            // / 1.7 ≈ 2.94. They come 0.07 seconds apart, followed by a 0.5 second pause.
            float distance = 5f;
            Vector3 direction = Vector3.up;
            for (float i = 1.2f; i < distance / 1.7f; i += 0.5f)
            {
                drawSingleWave(i, direction.normalized);
                yield return new WaitForSeconds(0.07f);
            }
            yield return new WaitForSeconds(.5f);
        }
    }
    private void drawSingleWave(float distance, Vector3 d)
    {
        GameObject line = Instantiate(waveLinePrefab);
        LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
        lineRenderer.transform.parent = transform;
        lineRenderer.transform.localPosition = new Vector3(0, 0, 0);
        lineRenderer.transform.position = transform.position;
        Vector3[] positions = new Vector3[360];
        for (int i = 0; i < 360; i++)
        {
            // One point per degree: the direction is rotated about Z, then tilted 57 degrees about
            // X so the circle reads as an ellipse, scaled by the radius and set 1.4 units below
            // the flag.
            Vector3 direction = (Quaternion.Euler(-57, 0, 0) * (Quaternion.AngleAxis(i, Vector3.forward) * d).normalized).normalized;
            positions[i] = lineRenderer.transform.position - 1.4f * Vector3.up + direction * distance;
        }
        lineRenderer.positionCount = 360;
        lineRenderer.SetPositions(positions);
        // Each ring lasts half a second, about as long as one cycle's pause.
        Destroy(lineRenderer.gameObject, 0.5f);
    }

    private void spawnWave()
    {
        foreach (Transform spawnPoint in spawnPoints)
        {
            // Integer Random.Range excludes the upper bound, so every prefab index can be picked,
            // one prefab per spawn point.
            GameObject henchman = enemyPrefabs[Random.Range(0, enemyPrefabs.Count)];
            henchman = Instantiate(henchman, spawnPoint.position, Quaternion.identity);
            StartCoroutine(initializeHenchmen(henchman));
        }

    }//spawnWave

    private IEnumerator initializeHenchmen(GameObject henchman)
    {
        // Waits one frame so the new enemy's own Start has run before it is initialized.
        yield return null;
        Enemy henchmanScript = henchman.GetComponent<Enemy>();
        // Pre-increment gives each henchman the next free ID after the ones already handed out.
        henchmanScript.initialize(++currID, true, false, null);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            // flagTaken is set by takeFlag on either path, so contact after a take does nothing.
            if (flagTaken)
            {
                return;
            }
            StartCoroutine(takeFlag());
        }//if player
    }//ontriggerenter
}
