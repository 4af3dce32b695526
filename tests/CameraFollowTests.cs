/*
 * Covers the camera's follow and zoom, the sorting of overlapping characters by their feet, the
 * flame light's flicker, and picking up and dropping a sword. Each test builds its own scene and
 * steps it with Scene.Run or Host.Step. The local RunUntil steps one frame at a time until its
 * condition holds or the time is spent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraFollowTests
{
    static bool RunUntil(System.Func<bool> condition, float seconds)
    {
        // The condition is checked before each frame and once more after the loop, so it still
        // counts if it first holds after the last frame.
        for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Scene.Run(Host.FrameTime);
        return condition();
    }

    [Fact]
    public void TheCameraFollowsItsTargetsAndZoomsOutAsTheySpread()
    {
        var room = Scene.Room();
        var camera = Camera.main;
        Scene.Run(1.5f);
        Assert.True(Vector3.Distance(new Vector3(-8, -4, -10), camera.transform.position) < 0.01f);
        // In both checks the z position is minus the orthographic size: -10 with size 10, and -14
        // with size 14 once the door is a target.
        Assert.Equal(10, camera.orthographicSize, 2);

        camera.GetComponent<OldCameraController>().Targets.Add(room.Door);
        Scene.Run(1.5f);
        Assert.True(Vector3.Distance(new Vector3(-4, 2, -14), camera.transform.position) < 0.01f);
        Assert.Equal(14, camera.orthographicSize, 2);
    }

    [Fact]
    public void ACharacterIsDrawnBehindAnotherWhoseFeetAreLowerWhileTheyOverlap()
    {
        var room = Scene.Room();
        Scene.CharacterColliders(room.Player, room.Guard);
        var player = room.Player.GetComponentInChildren<SpriteRenderer>();
        var guard = room.Guard.GetComponentInChildren<SpriteRenderer>();
        // Console.Error is swapped for a StringWriter so anything written to it during the overlap
        // reaches the final check. The finally block restores the real stream even when an assert
        // fails.
        var errors = new System.IO.StringWriter();
        var console = System.Console.Error;
        System.Console.SetError(errors);
        try
        {
            Scene.Run(0.1f);
            // With the player's feet 0.8 above the guard's, the player is drawn behind it (order 0
            // against 1). Moved 0.8 below, the player's order becomes 1.
            room.Player.transform.position = room.Guard.transform.position + new Vector3(0, 0.8f, 0);
            Scene.Run(0.1f);
            Assert.Equal(0, player.sortingOrder);
            Assert.Equal(1, guard.sortingOrder);
            room.Player.transform.position = room.Guard.transform.position + new Vector3(0, -0.8f, 0);
            Scene.Run(0.1f);
            Assert.Equal(1, player.sortingOrder);
        }
        finally { System.Console.SetError(console); }
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void AFlameFlickersItsIntensityAndRangeTogetherAroundTheirStartOnItsOwnTrack()
    {
        Host.Reset();
        // A fixed seed makes the flicker the same on every run.
        Random.InitState(1);
        var flames = new[] { Scene.Flame(0, 0), Scene.Flame(4, 0) }.Select(f => f.GetComponent<Light>()).ToArray();
        var seen = new System.Collections.Generic.HashSet<float>();
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Step();
            Assert.InRange(flames[0].intensity, 1.05f, 1.35f);
            // Range is tied to intensity: range - 6 equals (intensity - 1.2) / 0.15. So 1.35 gives
            // range 7 and 1.05 gives 5, checked to three places.
            Assert.Equal((flames[0].intensity - 1.2f) / 0.15f, flames[0].range - 6, 3);
            Assert.NotEqual(flames[0].intensity, flames[1].intensity);
            seen.Add(flames[0].intensity);
        }
        Assert.True(seen.Max() - seen.Min() > 0.05f);
    }

    [Fact]
    public void TheSwordButtonPicksUpTheSwordInReachWithItsIconAndPromptAndDropsItAtThePlayer()
    {
        var room = Scene.Room();
        var sword = Object.Instantiate(room.Sword, new Vector3(-3, -4, 0), Quaternion.identity);
        // This second sword at y = 3 is never in reach, so only the first one is taken.
        var other = Object.Instantiate(room.Sword, new Vector3(-3, 3, 0), Quaternion.identity);
        var icon = UIManager.SwordCanvas.GetComponentInChildren<Image>();
        var prompt = UIManager.InstructionCanvas.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        Scene.Run(0.1f);
        Host.Press(KeyCode.F);                   // none in reach: nothing
        Scene.Run(0.5f);
        Assert.True(sword.activeSelf);
        Assert.Equal(0, icon.color.a);
        Assert.False(prompt.enabled);

        Host.Hold(KeyCode.D);
        Assert.True(RunUntil(() => room.Player.transform.position.x > -4.2f, 2));
        Host.Release(KeyCode.D);
        Scene.Run(1.5f);
        Assert.True(prompt.enabled);             // the pick-up prompt
        Assert.Equal("<sprite=5> Hold to Charge", prompt.text);
        Host.Press(KeyCode.F);
        Scene.Run(0.5f);
        Assert.False(sword.activeSelf);
        Assert.True(other.activeSelf);
        Assert.Equal(1, icon.color.a);
        Assert.True(prompt.alpha < 1);           // the drop prompt fading in
        Scene.Run(1.5f);
        Assert.Equal("<sprite=5> Hold to Charge", prompt.text);

        // JoystickButton2 drops the sword, and after one frame it is back at exactly the player's
        // position.
        Host.Press(KeyCode.JoystickButton2);
        Scene.Run(Host.FrameTime);
        Assert.True(sword.activeSelf);
        Assert.Equal(room.Player.transform.position, sword.transform.position);
        Scene.Run(0.5f);
        Assert.Equal(0, icon.color.a);
        Host.Hold(KeyCode.A);                    // out of reach: no prompt
        Scene.Run(1);
        Host.Release(KeyCode.A);
        Scene.Run(1.5f);
        Assert.Equal("", prompt.text);
    }
}
