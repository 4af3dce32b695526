/*
 * Shows one on-screen control hint for the current tutorial step, using keyboard or controller
 * text and sprite sheet by the device used most recently. setText swaps the hint with a fade out
 * and back in. Update keeps the text's sprite asset matched to the device every frame. The wording
 * is picked when setText is called, so switching device during a hint changes the icon sheet but
 * not the words.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

public class GeneralButtonPrompts : MonoBehaviour
{
    public TMP_SpriteAsset controllerSprites;
    public TMP_SpriteAsset keyboardSprites;
    private TextMeshProUGUI instructionText;
    private State textState;
    public enum State
    {
        WASD, Aim, Shoot, PickUpSword, DropSword, None
    }
    private ControlsManager controls;
    /// <summary>
    /// Sprite tags index into whichever sprite asset is set on the text, so the same index can show
    /// a different icon in the keyboard and controller sheets.
    /// </summary>
    private Hashtable keyboardTutorials = new Hashtable {
        { State.WASD, "<sprite=0><sprite=1><sprite=2><sprite=3> Walk" },
        { State.Aim, "<sprite=6> Hold to Aim" },
        { State.Shoot, "<sprite=5> Hold to Charge" },
        { State.PickUpSword, "<sprite=5> Hold to Charge" },
        { State.DropSword, "<sprite=5> Hold to Charge" },
        { State.None, string.Empty }
    };
    private Hashtable controllerTutorials = new Hashtable {
        { State.WASD, "<sprite=0> Walk" },
        { State.Aim, "<sprite=3> Hold to Aim" },
        { State.Shoot, "<sprite=2> Hold to Charge" },
        { State.PickUpSword, "<sprite=5> Hold to Charge" },
        { State.DropSword, "<sprite=5> Hold to Charge" },
        {State.None, string.Empty}
    };
    // Start is called before the first frame update

    void Start()
    {
        instructionText = UIManager.InstructionCanvas.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        controls = GetComponent<PlayerController>().controls;
        // Starting at None, which maps to an empty hint, means a first setText(None) does nothing.
        instructionText.enabled = false;
        textState = State.None;
    }

    // Update is called once per frame
    void Update()
    {
        SetSpriteAssetByInputDevice();
    }

    public void setText(State nextTextState)
    {
        // Repeating the current state returns early, so calling this every frame with the same
        // step does not restart the fade.
        if (nextTextState.Equals(textState))
        {
            return;
        }
        textState = nextTextState;
        instructionText.enabled = true;
        string text = TextByStateAndInputDevice(nextTextState);
        // A new prompt takes over from a fade in progress: two fades side by side, one fading out and
        // the other in, would hold the alpha where it is for good.
        StopAllCoroutines();
        StartCoroutine(fadeInAndOut(text, nextTextState));
    }

    /// <summary>
    /// Alpha steps 0.02 per frame, so a full fade out or in takes about 50 frames and depends on
    /// frame rate; the text is swapped only while invisible.
    /// </summary>
    IEnumerator fadeInAndOut(string text, State nextTextState)
    {
        while (instructionText.alpha > 0)
        {
            instructionText.alpha -= .02f;
            yield return null;
        }
        instructionText.text = text;
        while (instructionText.alpha < 1)
        {
            instructionText.alpha += .02f;
            yield return null;
        }
    }

    private string TextByStateAndInputDevice(State nextTextState)
    {
        // Any device other than the controller falls through to the keyboard table.
        if (controls.RecentDevice.Equals(ControlsManager.InputDevice.controller))
        {
            return controllerTutorials[nextTextState].ToString();
        }
        else //inputdevice == keyboard
        {
            return keyboardTutorials[nextTextState].ToString();
        }
    }

    private void SetSpriteAssetByInputDevice()
    {
        if (controls.RecentDevice.Equals(ControlsManager.InputDevice.controller))
        {
            instructionText.spriteAsset = controllerSprites;
        }
        else //inputdevice == keyboard
        {
            instructionText.spriteAsset = keyboardSprites;
        }
    }

}
