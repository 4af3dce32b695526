/*
 * Runs tutorial checklist steps that each wait for a particular player action before telling their
 * ChecklistText to stop. startWaiting looks up the step's coroutine in keyboardTutorials, runs it
 * to completion through waiter, then calls stopTutorial. Most steps poll BoomerangManager or
 * PlayerController once per frame. WaitForSlowdown and Callback work as a pair: the first halves
 * game speed and starts tutorial effects, the second ends them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialRoutines : MonoBehaviour
{
    private ControlsManager controls;
    private BoomerangManager boomerangManager;
    private PlayerController playerController;
    public enum State
    {
        General,
        WASD,
        Aim,
        Charge,
        Shoot,
        WaitForReturn,
        ShootAgain,
        WaitForSlowdown,
        Callback,
        Dash,
        Fire
    }
    /// <summary>
    /// Holds one enumerator per step, created once in Start. An enumerator can only be run through
    /// once, which is why generalWait puts a fresh copy of itself back after finishing.
    /// </summary>
    private Dictionary<State, IEnumerator> keyboardTutorials;
    
    void Start()
    {
        // PlayerController.Player must already be set when this Start runs.
        boomerangManager = PlayerController.Player.GetComponent<BoomerangManager>();
        playerController = PlayerController.Player.GetComponent<PlayerController>();
        controls = playerController.controls;
        this.keyboardTutorials = new Dictionary<State, IEnumerator> {
            {State.General, generalWait()},
            {State.WASD, wasdWait()},
            {State.Aim, aimWait()},
            {State.Charge, chargeWait()},
            {State.Shoot, shootWait()},
            {State.WaitForReturn, waitForReturn()},
            {State.ShootAgain, ReachMaxCharge()},
            {State.WaitForSlowdown, waitForSlowdown()},
            {State.Callback, callbackWait()},
            {State.Dash, dashWait()},
            {State.Fire, fireWait()}
        };
    }

    public void startWaiting(ChecklistText text, State state)
    {
        StartCoroutine(waiter(text, state));
    }

    private IEnumerator waiter(ChecklistText text, State state)
    {
        // Yielding the nested coroutine pauses waiter until the step's condition is met.
        yield return StartCoroutine(keyboardTutorials[state]);
        text.stopTutorial();
        yield break;
    }

    private IEnumerator generalWait()
    {
        yield return new WaitForSeconds(2);
        keyboardTutorials[State.General] = generalWait();
    }

     private IEnumerator wasdWait()
    {
        float hFloat = controls.GetAxis(ControlsManager.ButtonType.Horizontal);
        float vFloat = controls.GetAxis(ControlsManager.ButtonType.Vertical);
        // Each axis is rounded to -1, 0 or 1 and shifted to 0, 1 or 2, so 1 means no input on that
        // axis; a horizontal value of 0.7 gives 2 and ends the wait.
        int h = Mathf.RoundToInt(hFloat)+1;
        int v = Mathf.RoundToInt(vFloat)+1;

        while (h.Equals(1) && v.Equals(1))
        {
            hFloat = controls.GetAxis(ControlsManager.ButtonType.Horizontal);
            vFloat = controls.GetAxis(ControlsManager.ButtonType.Vertical);
            h = Mathf.RoundToInt(hFloat)+1;
            v = Mathf.RoundToInt(vFloat)+1;
            yield return null;
        }
        yield break;
    }

    private IEnumerator aimWait()
    {
        while (boomerangManager.aimingOrCharging()==false)
        {
            yield return null;
        }
        yield break;
    }

    private IEnumerator chargeWait()
    {
        while (boomerangManager.Charging()==false)
        {
            yield return null;
        }
        yield break;
    }

    private IEnumerator shootWait()
    {
        while (boomerangManager.InAir()==false)
        {
            yield return null;
        }
        yield break;
    }

    private IEnumerator ReachMaxCharge()
    {
        while (boomerangManager.ReachedMaximumCharge()==false)
        {
            yield return null;
        }
        yield break;
    }

    private IEnumerator waitForReturn()
    {
        while (boomerangManager.InAir()==true)
        {
            yield return null;
        }
        yield break;
    }

    private IEnumerator dashWait()
    {
        // Both a dash and an x position of at least 7.5 are needed, so dashing before reaching
        // that point doesn't count.
        while (playerController.InDash==false || PlayerController.Player.transform.position.x < 7.5)
        {
            yield return null;
        }

        yield break;
    }


    private IEnumerator waitForSlowdown()
    {
        // Half speed stays in force until callbackWait sets the time scale back to 1.
        Time.timeScale = 0.5F;
        PostProcessingChanges ppc = FindObjectOfType(typeof(PostProcessingChanges)) as PostProcessingChanges;
        BoomerangState bms = FindObjectOfType(typeof(BoomerangState)) as BoomerangState;
        ppc.StartTutorial();
        // One frame passes between starting the post-processing tutorial and starting the
        // boomerang state's tutorial.
        yield return null;
        bms.StartTutorial();

        // A realtime wait, so the one second isn't stretched by the halved time scale.
        yield return new WaitForSecondsRealtime(1f);

        yield break;
    }

    private IEnumerator callbackWait()
    {
        while (boomerangManager.PressedCallback()==false)
        {
            yield return null;
        }
        // Once callback is pressed, the slowdown effects are found again and stopped, and normal
        // speed returns.
        PostProcessingChanges ppc = FindObjectOfType(typeof(PostProcessingChanges)) as PostProcessingChanges;
        BoomerangState bms = FindObjectOfType(typeof(BoomerangState)) as BoomerangState;
        ppc.StopTutorial();
        if(bms != null)
            bms.StopTutorial();
        Time.timeScale = 1;
        yield break;
    }

    private IEnumerator fireWait()
    {
        while(boomerangManager.anyOnFire() == false)
        {
            yield return null;
        }
        yield break;
    }

}
