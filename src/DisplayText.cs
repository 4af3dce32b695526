/*
 * Shows a parrot tutorial box that the player opens by pressing Dash within 2 units of this
 * object, when interactable is set; playTutorial can also open it from elsewhere. Opening sends
 * the parrot to the waypoint and zooms the camera on zoomObject. Once the parrot arrives, the
 * panel and text fade in on scaled time, and a second later a blinking prompt appears. Pressing
 * Dash again then fades the box out and releases the parrot. Unless the box was opened as an
 * intro, the camera also pans back and the box waits until it arrives. A world prompt shows while
 * the player is near and the box is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DisplayText : MonoBehaviour
{
    /// <summary>
    /// Shared by every DisplayText. It is true from the start of fadeIn until fadeOut completes.
    /// </summary>
    public static bool InTutorial;
    public bool interactable;


    // Dependent Objects
    private GameObject Text;
    private Animator animator;
    private TextMeshProUGUI actualText;
    private Image panel;

    //local vars
    private bool playerInside;
    private bool showingBox;
    private bool spottedPlayerInStay;
    private CameraManager cam;
    public Transform zoomObject;
    private ControlsManager controls;
    TextMeshProUGUI prompt;
    TextMeshProUGUI worldPrompt;
    private Parrot parrot;
    private Transform waypoint;

    private bool showPrompt;
    private bool inStart;

    public bool Playing {
        get { return showingBox; }
    }
    private void Start()
    {
        InTutorial = false;
        Text = transform.parent.Find("TutorialInfo").gameObject;
        if(Text == null)
        {
            Debug.Log("You need a text object");
        }
        // Without an assigned target, the camera zooms on this object.
        if(zoomObject == null)
        {
            zoomObject = transform;
        }
        parrot = GameObject.FindGameObjectWithTag("Parrot").GetComponent<Parrot>();
        animator = parrot.gameObject.GetComponent<Animator>();
        panel = Text.transform.Find("Panel").GetComponent<Image>();
        actualText = Text.transform.Find("Panel").GetComponentInChildren<TextMeshProUGUI>();
        actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, 0);
        panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, 0);
        playerInside = false;
        showingBox = false;
        cam = Camera.main.gameObject.GetComponent<CameraManager>();
        controls = PlayerController.Player.GetComponent<PlayerController>().controls;
        prompt = Text.transform.Find("Prompt Canvas").GetChild(0).GetComponent<TextMeshProUGUI>();
        worldPrompt = transform.parent.Find("World Prompt Canvas").GetChild(0).GetComponent<TextMeshProUGUI>();
        InTutorial = false;

        waypoint = transform.parent.Find("waypoint");

        showPrompt = false;
        inStart = false;
    }

    private void Update()
    {
        playerInside = CheckPlayerInside();
        // Both prompts are recomputed from state every frame, so no other code needs to hide them.
        worldPrompt.enabled = interactable && playerInside && !showingBox;
        prompt.enabled = showPrompt;
        // The two branches need opposite values of showingBox, so one Dash press either opens a
        // closed box or closes an open one, never both in the same frame.
        if (interactable && playerInside && !showingBox)
        {
            if (controls.GetButtonDown(ControlsManager.ButtonType.Dash))
            {
                playTutorial();
            }
        }
        else if (showingBox && showPrompt)
        {
            // showPrompt turns true only a second after the fade in ends, so the box can't be
            // dismissed while it is still appearing.
            if (controls.GetButtonDown(ControlsManager.ButtonType.Dash))
            {
                StopTalking();
                StartCoroutine(fadeOut());
            }
        }
    }

    public void playTutorial(bool intro = false)
    {
        // Stored so that fadeOut skips returning the camera for an intro box.
        inStart = intro;
        StartCoroutine(fadeIn());
    }

    private bool CheckPlayerInside()
    {
        // The player counts as inside if any collider tagged Player overlaps a circle of radius 2
        // around this object.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 2f);
        foreach (Collider2D col in cols)
        {
            if (col.gameObject.tag == "Player")
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator fadeIn()
    {
        InTutorial = true;
        showingBox = true;
        parrot.setTarget(waypoint);
        cam.zoomOnTarget(zoomObject.position);
        while (Vector3.Distance(parrot.transform.position, waypoint.position) > .1f) {
            yield return null;
        }
        StartTalking();
        float cap = actualText.color.a;
        while (actualText.color.a < .99f)
        {
            // The fade uses scaled time, so it pauses when the time scale is zero. At 2 per
            // second, a full fade takes half a second.
            cap = Mathf.MoveTowards(cap, 1f, Time.deltaTime * 2f);
            actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, cap);
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, cap);
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        // The prompt starts transparent so the blink fades it in from zero.
        prompt.color = new Color(prompt.color.r, prompt.color.g, prompt.color.b, 0f);
        showPrompt = true;
        StartCoroutine(PromptCanvasBlink());
        parrot.ParrotSounds.Play();
    }

    IEnumerator fadeOut()
    {
        showPrompt = false;
        StopCoroutine(PromptCanvasBlink());
        float cap = actualText.color.a;
        while (actualText.color.a > .01f)
        {
            cap = Mathf.MoveTowards(cap, 0f, Time.deltaTime * 2f);
            actualText.color = new Color(actualText.color.r, actualText.color.g, actualText.color.b, cap);
            panel.color = new Color(panel.color.r, panel.color.g, panel.color.b, cap);
            yield return null;
        }
        parrot.returnToNormalBehavior();
        // For an intro box, the camera is left where it is.
        if (!inStart) {
            cam.returnToStart();
            while (!cam.atStartPos) {
                yield return null;
            }
        }

        // The flags are cleared only after the camera is back, so Update can't reopen the box
        // during the pan.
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

    /// <summary>
    /// Moves the prompt's alpha back and forth between 0 and 1 at 1.5 per second, about two thirds
    /// of a second each way. The loop ends on the first frame that sees showPrompt false.
    /// </summary>
    IEnumerator PromptCanvasBlink()
    {
        bool fadingOut = false;
        while (showPrompt)
        {
            float cap = prompt.color.a;
            if (fadingOut)
            {
                if (cap > 0f)
                {
                    cap = Mathf.MoveTowards(cap, 0f, Time.deltaTime * 1.5f);
                }
                else
                {
                    // The direction flips only on a frame that finds the alpha already at a bound,
                    // so the alpha rests at 0 or 1 for one frame.
                    fadingOut = !fadingOut;
                }
            }
            else
            {
                if (cap < 1f)
                {
                    cap = Mathf.MoveTowards(cap, 1f, Time.deltaTime * 1.5f);
                }
                else
                {
                    fadingOut = !fadingOut;
                }
            }
            prompt.color = new Color(prompt.color.r, prompt.color.g, prompt.color.b, cap);
            yield return null;
        }
    }
}
