/*
 * On Start it instantiates a sound-player prefab, then plays every room-enter tutorial in list
 * order, then every checklist tutorial, each time waiting for the text to begin and then to
 * finish. DisplayText.InTutorial stays true during the room-enter tutorials, which
 * PlayerController reads to freeze the player. Separately, each frame the bird flies toward the
 * transform handed to setTarget and idles once it arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Parrot : MonoBehaviour
{

    // tutorials at the start (when you enter first room)
    public List<ChecklistText> checklistTutorials;
    public List<DisplayText> roomEnterTutorials;

    public GameObject ParrotRandomizer;
    private PlayRandomSound parrotSounds;

    /// <summary>
    /// Null until Start has instantiated the randomizer prefab.
    /// </summary>
    public PlayRandomSound ParrotSounds { get => parrotSounds; }

    private Animator animator;

    private Transform player;

    private SpriteRenderer sprite;

    private bool flyingToTutorialPos = false;

    private Transform target;

    private bool starting;

    // Start is called before the first frame update
    void Start()
    {
        parrotSounds = Instantiate<GameObject>(ParrotRandomizer).GetComponent<PlayRandomSound>();
        animator = GetComponent<Animator>();
        player = PlayerController.Player.transform;
        sprite = GetComponent<SpriteRenderer>();
        starting = true;
        StartCoroutine(startingTutorials());
    }

    // Update is called once per frame
    void Update()
    {
        // Within 0.01 units of the target the parrot counts as arrived and switches to idle; with
        // no target it always idles.
        if (target != null && Vector3.Distance(transform.position, target.position) > 0.01f) {
            animator.SetBool("Flying", true);
            // Flipped only while the target lies to the right, so the unflipped sprite is the
            // left-facing one.
            if (target.position.x > transform.position.x)
            {
                if (!sprite.flipX) {
                    sprite.flipX = true;
                }
            }
            else
            {
                sprite.flipX = false;
            }
            // Moves 15 units per second; MoveTowards stops exactly on the target, so the distance
            // check ends the flight.
            transform.position = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * 15f);
        } else {
            animator.SetBool("Flying", false);
            sprite.flipX = false;
        }
    }

    IEnumerator startingTutorials() {
        yield return null;
        DisplayText.InTutorial = true; 

        if (roomEnterTutorials.Count > 0) {
            yield return new WaitForSeconds(0.5f);
        }

        foreach (DisplayText text in roomEnterTutorials) {
            text.playTutorial(true);
            // Waiting first for Playing to turn true and then false keeps a tutorial that starts a
            // frame late from being skipped.
            while (!text.Playing) {
                yield return null;
            }

            while (text.Playing) {
                yield return null;
            }
        }

        starting = false;

        DisplayText.InTutorial = false;

        if (roomEnterTutorials.Count > 0) {
            Camera.main.GetComponent<CameraManager>().returnToStart();
        }

        StartCoroutine(runChecklist());
    }

    IEnumerator runChecklist() {
        yield return null;

        foreach (ChecklistText text in checklistTutorials) {
             if (text == null) {
                 continue;
             }
            text.playTutorial(true);

            while (!text.Playing) {
                yield return null;
            }

            while (text.Playing) {
                yield return null;
            }
        }
    }

    public void setTarget(Transform target) {
        flyingToTutorialPos = true; 
        this.target = target;
    }

    public void returnToNormalBehavior() {
        flyingToTutorialPos = false;
    }

}
