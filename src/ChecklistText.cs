/*
 * Runs one tutorial step, started when the player enters this trigger (if playOnEnter is set) or
 * when playTutorial is called. The parrot is sent to a waypoint beside the zone. Once it arrives,
 * the talk animation starts and the info panel, its text and the parrot portrait fade in together.
 * The step is then handed to TutorialRoutines. stopTutorial fades everything back out, returns the
 * parrot to normal behaviour and moves the linked wall if one is set. A Dash step also keeps the
 * linked cannon firing from the start of the fade in until the fade out begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ChecklistText : MonoBehaviour
{
    /// <summary>
    /// Shared by every ChecklistText. It is true from the start of fadeIn until fadeOut completes,
    /// so the trigger check blocks a second zone from starting while one is running.
    /// </summary>
    public static bool InTutorial;
    public MovingWallScript movingWallScript;
    public TutorialRoutines.State tutorialType;
    public Cannon cannon;
    public bool playOnEnter;

    // Dependent Objects
    private GameObject Text;
    private Animator animator;
    private Image parrotSprite;
    private TextMeshProUGUI actualText;
    private Image panel;


    //local vars
    private bool showingBox;
    private bool spottedPlayerInStay;
    private ControlsManager controls;
    private Parrot parrot;
    private Transform waypoint;
    private TutorialRoutines tr;

    public bool Playing {
        get { return showingBox; }
    }

    private void Start()
    {
        Text = transform.parent.Find("TutorialInfo").gameObject;
        if(Text == null)
        {
            Debug.Log("You need a text object");
        }
        parrot = GameObject.FindGameObjectWithTag("Parrot").GetComponent<Parrot>();
        parrotSprite = transform.parent.Find("Parrot Canvas").GetComponentInChildren<Image>();
        animator = parrot.gameObject.GetComponent<Animator>();
        panel = Text.transform.Find("Panel").GetComponent<Image>();
        actualText = Text.transform.Find("Panel").GetComponentInChildren<TextMeshProUGUI>();
        // All three graphics start fully transparent. fadeIn and fadeOut read the text's alpha as
        // their starting point, so the panel and portrait follow the text's value.
        actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, 0);
        panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, 0);
        parrotSprite.color = new Color(parrotSprite.color.r, parrotSprite.color.g, parrotSprite.color.b,0);
        showingBox = false;
        controls = PlayerController.Player.GetComponent<PlayerController>().controls;
        InTutorial = false;

        waypoint = transform.parent.Find("waypoint");

        tr = PlayerController.Player.GetComponent<TutorialRoutines>();
    }

    public void playTutorial(bool intro = false)
    {
        StartCoroutine(fadeIn());
    }

    public void stopTutorial()
    {
        StartCoroutine(fadeOut());
    }

    IEnumerator fadeIn()
    {
        InTutorial = true;
        showingBox = true;
        if (tutorialType == TutorialRoutines.State.Dash && cannon != null)
        {
            cannon.constantFire();
        }
        parrot.setTarget(waypoint);
        // The fade waits until the parrot is within 0.1 units of the waypoint. Parrot does the
        // moving after setTarget; this loop only polls.
        while (Vector3.Distance(parrot.transform.position, waypoint.position) > .1f)
        {
            yield return null;
        }
        StartTalking();
        float cap = actualText.color.a;
        while (actualText.color.a < .99f)
        {
            // Unscaled time keeps the fade running even when the time scale is zero. At 2 per
            // second, a full fade from 0 to 1 takes about half a second.
            cap = Mathf.MoveTowards(cap, 1f, Time.unscaledDeltaTime * 2f);
            actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, cap);
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, cap);
            parrotSprite.color = new Color(parrotSprite.color.r, parrotSprite.color.g, parrotSprite.color.b, cap);
            yield return null;
        }
        // Only after the box is fully visible are this instance and its step type passed to
        // TutorialRoutines, followed by the parrot sound.
        tr.startWaiting(this, tutorialType);
        parrot.ParrotSounds.Play();
    }
    IEnumerator fadeOut()
    {
        StopTalking();
        if (tutorialType == TutorialRoutines.State.Dash && cannon != null)
        {
            cannon.stopConstantFire();
        }
        float cap = actualText.color.a;
        while (actualText.color.a > .01f)
        {
            cap = Mathf.MoveTowards(cap, 0f, Time.unscaledDeltaTime * 2f);
            actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, cap);
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, cap);
            parrotSprite.color = new Color(parrotSprite.color.r, parrotSprite.color.g, parrotSprite.color.b, cap);
            yield return null;
        }
        // The parrot is released and the wall moved only once the box has fully faded.
        parrot.returnToNormalBehavior();
        if (movingWallScript != null)
        {
            movingWallScript.Move();
        }
        // The flags are cleared last, so Playing and InTutorial stay true through the whole fade
        // out and a new trigger can't start mid-fade.
        showingBox = false;
        InTutorial = false;

    }

    private void StartTalking()
    {
        animator.SetBool("Talk", true);
    }

    private void StopTalking()
    {
        animator.SetBool("Talk", false);
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (playOnEnter && collision.gameObject.tag == "Player" && !InTutorial)
        {
            playTutorial();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
    }
}
