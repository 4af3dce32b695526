/*
 * Checks the parrot's tutorial boxes, the checklist steps, the tutorial guard's attack demo, the
 * moving wall and the instruction prompt against the running game. Each test starts with
 * Scene.Room, which resets the game's statics, and only then builds its tutorial objects through
 * Scene's builders. The tests drive input with Host's key and axis calls and advance time through
 * RunUntil or Scene.Run, so the player's animator follows every frame. Dismiss closes an open box
 * the way a player would: it waits for the box's prompt, then presses Space.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;
using State = TutorialRoutines.State;
using Object = UnityEngine.Object;

public class TutorialTests
{
    /// <summary>
    /// Steps one frame at a time and tests the condition before each frame and once after the loop,
    /// so it returns true at once if the condition already holds.
    /// </summary>
    static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Scene.Run(Host.FrameTime);
        return condition();
    }

    /// <summary>
    /// The DisplayText sits on the box's Zone child, so its parent is the box; the canvas's child 0
    /// is the prompt text.
    /// </summary>
    static TextMeshProUGUI Prompt(DisplayText text, string canvas) =>
        text.transform.parent.Find(canvas).GetChild(0).GetComponent<TextMeshProUGUI>();

    /// <summary>Presses Dash once the open box shows its prompt; true once the box has closed.</summary>
    static bool Dismiss(DisplayText text)
    {
        // If the prompt never shows, Space is never pressed and the box is left open.
        if (!RunUntil(() => Prompt(text, "TutorialInfo/Prompt Canvas").enabled, 3)) return false;
        Host.Press(KeyCode.Space);
        return RunUntil(() => !text.Playing, 3);
    }

    [Fact]
    public void TheParrotPlaysTheRoomEnterTextsOneAfterAnotherThenTheChecklistSteps()
    {
        // The guard is removed so nothing but the tutorial runs.
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        var first = Scene.TutorialText(-6, -2, false);
        var second = Scene.TutorialText(-4, 2, false);
        var walk = Scene.ChecklistStep(State.WASD, -8, -2);
        var parrot = Scene.ParrotGuide(room, -10, 0, new[] { first, second }, new[] { walk });
        var cameras = Camera.main.GetComponent<CameraManager>();

        Assert.True(RunUntil(() => first.Playing, 1));
        Host.Hold(KeyCode.D);
        Scene.Run(1.5f);
        // The parrot waits at the first text's waypoint: (-6, -2) plus its (1, 1.5) offset gives
        // (-5, -0.5).
        Assert.Equal(new Vector3(-5, -0.5f, 0), parrot.transform.position);
        Assert.Equal(6, Camera.main.orthographicSize);
        // While the first text plays, the held D does not move the player.
        Assert.Equal(-8, room.Player.transform.position.x);
        Assert.False(second.Playing);
        Host.Release(KeyCode.D);

        Assert.True(Dismiss(first));
        // The second room-enter text starts within 0.1 s of the first closing; the checklist step
        // has not started yet.
        Assert.True(RunUntil(() => second.Playing, 0.1f));
        Assert.False(walk.Playing);
        Assert.True(Dismiss(second));
        Assert.False(DisplayText.InTutorial);
        // The checklist step starts only after the camera is back at its start position.
        Assert.True(RunUntil(() => cameras.atStartPos, 1));
        Assert.True(RunUntil(() => walk.Playing, 0.1f));
        // Without its action the step keeps playing; walking right ends it.
        Scene.Run(1.5f);
        Assert.True(walk.Playing);
        Host.Hold(KeyCode.D);
        Assert.True(RunUntil(() => !walk.Playing, 1.5f));
    }

    [Fact]
    public void ADisplayTextOpensOnDashNearItAndClosesOnDashOnceItsPromptShows()
    {
        var room = Scene.Room();
        var text = Scene.TutorialText(-3, -4, true);
        var parrot = Scene.ParrotGuide(room, -10, 0, new DisplayText[0], new ChecklistText[0]);
        var cameras = Camera.main.GetComponent<CameraManager>();
        // Away from the text, Space opens nothing and its world prompt stays hidden.
        Scene.Run(1);
        Host.Press(KeyCode.Space);
        Scene.Run(0.5f);
        Assert.False(text.Playing);
        Assert.False(Prompt(text, "World Prompt Canvas").enabled);

        Host.Hold(KeyCode.D);
        Assert.True(RunUntil(() => Prompt(text, "World Prompt Canvas").enabled, 2));
        Host.Release(KeyCode.D);
        Scene.Run(0.5f);
        // The camera position is recorded before the box opens, to check that it returns there
        // afterwards.
        var start = Camera.main.transform.position;
        Host.Press(KeyCode.Space);
        Scene.Run(0.1f);
        Assert.True(text.Playing && DisplayText.InTutorial);
        Assert.False(Prompt(text, "World Prompt Canvas").enabled);
        // A Space pressed before the box's prompt shows leaves the box open.
        Host.Press(KeyCode.Space);
        Scene.Run(1);
        Assert.True(text.Playing);
        Assert.True(RunUntil(() => parrot.ParrotSounds.GetComponent<AudioSource>().isPlaying, 2));
        Assert.True(Dismiss(text));
        Assert.True(cameras.atStartPos);
        Assert.Equal(start, Camera.main.transform.position);
        Assert.False(DisplayText.InTutorial);
    }

    [Theory]
    [InlineData(State.WASD)]
    [InlineData(State.Aim)]
    [InlineData(State.Charge)]
    [InlineData(State.Shoot)]
    [InlineData(State.WaitForReturn)]
    [InlineData(State.ShootAgain)]
    [InlineData(State.Dash)]
    [InlineData(State.Fire)]
    public void EachChecklistStepWaitsForItsActionThenStops(State type)
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        // The Fire step gets a fire pickup placed, and WaitForReturn gets a boomerang in flight
        // before its step starts.
        var step = Scene.ChecklistStep(type, -8, -4);
        Scene.ParrotGuide(room, -10, 0, new DisplayText[0], new[] { step });
        if (type == State.Fire) Scene.FirePickup(-4, -4);
        if (type == State.WaitForReturn) Scene.Throw(new Vector3(0, -4, 0));
        Scene.Run(1);
        if (type == State.Dash) Host.Press(KeyCode.Space);
        if (type == State.Fire) Scene.Throw(new Vector3(0, 4, 0));
        // For WaitForReturn the condition holds at once, so it waits only 0.5 s; every other type
        // waits for the boomerang to be idle first.
        RunUntil(() => type == State.WaitForReturn || room.Player.GetComponent<BoomerangManager>().Idle(), 3);
        Scene.Run(type == State.WaitForReturn ? 0.5f : 1);
        Assert.True(step.Playing);

        // WaitForReturn has no case: its action is the return of the boomerang thrown during
        // set-up.
        switch (type)
        {
            case State.WASD: Host.Hold(KeyCode.S); break;
            case State.Aim: Host.Hold(KeyCode.Mouse1); break;
            case State.Charge: case State.ShootAgain: Host.Hold(KeyCode.Mouse1); Host.Hold(KeyCode.Mouse0); break;
            case State.Shoot: case State.Fire: Scene.Throw(new Vector3(0, -4, 0)); break;
            // The player is moved to (7, -4) before the right dash.
            case State.Dash: room.Player.transform.position = new Vector3(7, -4, 0); Host.Hold(KeyCode.D); Host.Press(KeyCode.Space); break;
        }
        Assert.True(RunUntil(() => !step.Playing, 3.5f));
    }

    [Fact]
    public void TheSlowDownStepHalvesTimeAndHoldsTheBoomerangUntilTheCallBackStepSeesItCalledBack()
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        var slowDown = Scene.ChecklistStep(State.WaitForSlowdown, -8, -4);
        var callBack = Scene.ChecklistStep(State.Callback, -8, -4);
        Scene.ParrotGuide(room, -10, 0, new DisplayText[0], new[] { slowDown, callBack });
        var boomerang = Scene.Throw(new Vector3(0, -4, 0), 1);
        // The slow-down step halves the time scale within 0.5 s of the throw.
        Assert.True(RunUntil(() => Time.timeScale == 0.5f, 0.5f));
        Assert.True(RunUntil(() => callBack.Playing, 2.5f));
        // While the call-back step plays, time stays halved and the boomerang keeps going until E
        // is pressed.
        Scene.Run(1);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(boomerang.Going());
        Host.Press(KeyCode.E);
        Scene.Run(Host.FrameTime);
        // One frame after E, time is back to normal speed.
        Assert.Equal(1, Time.timeScale);
        Assert.True(RunUntil(() => !callBack.Playing, 1));
    }

    [Fact]
    public void TheTutorialGuardShowsItsAttackUntilTheTextHasPlayedThenWandersInScanPatrol()
    {
        var room = Scene.Room();
        // A tall inner wall at x = -4 lies between the guard and the tutorial text.
        Scene.InnerWall(room, -4, 0, 1, 15);
        var text = Scene.TutorialText(-6, -4, false);
        var demo = Scene.AttackDemo(room.Guard, 2, -3, text);
        Scene.ParrotGuide(room, -10, 0, new[] { text }, new ChecklistText[0]);
        var guard = room.Guard.transform;
        // The guard moves below x = 4 toward its target at (2, -3), then back past 4.5, while the
        // text plays.
        Assert.True(RunUntil(() => guard.position.x < 4, 1));
        Assert.True(RunUntil(() => guard.position.x > 4.5f, 2.5f));
        Assert.True(text.Playing);
        Assert.True(demo.enabled);
        Assert.True(Dismiss(text));
        // One frame after the text closes, the attack demo is disabled.
        Scene.Run(Host.FrameTime);
        Assert.False(demo.enabled);
        var stop = guard.position;
        Scene.Run(2);
        // Afterwards the guard keeps moving without entering combat.
        Assert.False(room.Guard.GetComponent<Enemy>().InCombat);
        Assert.NotEqual(stop, guard.position);
    }

    [Fact]
    public void ABottleGuardsDemoThrowsAtItsTargetWhereItWasPlaced()
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        var guard = Scene.Guard(room, 8, 0, 2, Enemy.AttackType.ranged);
        Scene.AttackDemo(guard.gameObject, 4, 5, Scene.TutorialText(-6, -4, false));
        Scene.Run(3.5f);   // two throws, two seconds apart
        var puddles = Object.FindObjectsOfType<Puddle>();
        // Each throw leaves one puddle within 0.5 of the target at (4, 5).
        Assert.Equal(2, puddles.Length);
        Assert.All(puddles, p => Assert.True(Vector2.Distance(p.transform.position, new Vector2(4, 5)) < 0.5f));
    }

    [Fact]
    public void AFinishedStepFadesItsWallAwayAndTheFloorBehindIn()
    {
        var room = Scene.Room();
        var wall = Scene.MovingWall(-5, -4);
        var step = Scene.ChecklistStep(State.General, -8, -4, wall: wall);
        Scene.ParrotGuide(room, -10, 0, new DisplayText[0], new[] { step });
        // The General step starts within a second and ends on its own within four.
        Assert.True(RunUntil(() => step.Playing, 1));
        Assert.True(RunUntil(() => !step.Playing, 4));
        Host.Hold(KeyCode.D);
        Scene.Run(1.25f);
        // After 1.25 s both tilemaps are half faded, and the wall's collider still holds the
        // player left of -5.5.
        Assert.Equal(0.5f, wall.mw2.color.a, 0.02f);
        Assert.Equal(0.5f, wall.fAfter.color.a, 0.02f);
        Assert.True(room.Player.transform.position.x < -5.5f);
        Scene.Run(2);
        // The wall's GameObject is destroyed, which Unity's bool conversion reads as false; the
        // floor that stood before it has faded fully out and the player has passed x = -4.
        Assert.False(wall);
        Assert.Equal(0, wall.fBefore.color.a);
        Assert.True(room.Player.transform.position.x > -4);
    }

    [Fact]
    public void TheInstructionPromptTakesTheSpritesOfTheDeviceUsedLastAndFadesItsTextInOnce()
    {
        var room = Scene.Room();
        var prompts = room.Player.GetComponent<GeneralButtonPrompts>();
        var text = UIManager.InstructionCanvas.GetComponentInChildren<TextMeshProUGUI>();
        Scene.Run(0.1f);
        // Keyboard sprites come first; half a stick tilt switches the prompt to the controller
        // sprites.
        Assert.Equal(prompts.keyboardSprites, text.spriteAsset);
        Host.SetAxis("Left Stick X", 0.5f);
        Scene.Run(0.1f);
        Assert.Equal(prompts.controllerSprites, text.spriteAsset);
        Host.SetAxis("Left Stick X", 0);
        // A sword is placed one unit right of the player, so it is within reach.
        Object.Instantiate(room.Sword, room.Player.transform.position + Vector3.right, Quaternion.identity);
        Scene.Run(0.5f);
        // Half a second after the sword appears, the text is still fading in.
        Assert.True(text.alpha < 1);
        Scene.Run(1.5f);
        Assert.Equal("<sprite=5> Hold to Charge", text.text);
        Assert.True(text.alpha >= 1);
        Scene.Run(0.1f);                         // still in reach: no second fade
        Assert.True(text.alpha >= 1);
    }
}
