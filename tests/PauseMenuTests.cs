/*
 * Drives the pause menu by pressing Escape and sending its button names with SendMessage. Pausing
 * freezes time and audio, cancels the boomerang aim, and swallows mouse releases. Escape toggles
 * between the pause and controls canvases. Each button is ignored while the game is not paused;
 * when paused it loads its scene with health back at 10.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The pause and controls menus (job 11); the death menu is in HealthTests.</summary>
public class PauseMenuTests
{
    /// <summary>
    /// Transform.Find returns null for a missing child, so a wrong canvas name throws here instead
    /// of failing the assertion.
    /// </summary>
    static bool Shown(RoomObjects room, string canvas) => room.PauseMenu.transform.Find(canvas).gameObject.activeSelf;

    /// <summary>
    /// The short run after Escape lets the toggle take effect before the caller asserts.
    /// </summary>
    static void PressPause()
    {
        Host.Press(KeyCode.Escape);
        Scene.Run(0.05f);
    }

    [Fact]
    public void PauseStopsTimeAndAudioCancelsTheAimThenControlsMenuBackQuitAndResume()
    {
        var room = Scene.Room();
        var boomerangs = room.Player.GetComponent<BoomerangManager>();
        Scene.Run(0.1f);
        Host.Hold(KeyCode.Mouse1);
        Host.Hold(KeyCode.Mouse0);
        Scene.Run(0.3f);
        // Both mouse buttons are held before pausing, so the pause has an active charge to cancel.
        Assert.True(boomerangs.Charging());
        room.PauseMenu.SendMessage("QuitGame");     // not paused: nothing
        Assert.False(Host.QuitRequested);

        PressPause();
        Assert.True(PauseMenuScript.GamePaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.False(boomerangs.aimingOrCharging());
        Assert.True(Shown(room, "Pause Menu Canvas"));
        Host.Release(KeyCode.Mouse0);            // no throw on release while paused
        Host.Release(KeyCode.Mouse1);
        Scene.Run(0.2f);
        Assert.Empty(Object.FindObjectsOfType<BoomerangState>());

        room.PauseMenu.SendMessage("OpenControlsMenu");
        Assert.True(Shown(room, "Controls Menu Canvas"));
        Assert.False(Shown(room, "Pause Menu Canvas"));
        // Escape on the controls menu goes back to the pause menu and keeps the game paused,
        // instead of resuming.
        PressPause();
        Assert.False(Shown(room, "Controls Menu Canvas"));
        Assert.True(Shown(room, "Pause Menu Canvas"));
        Assert.True(PauseMenuScript.GamePaused);
        room.PauseMenu.SendMessage("QuitGame");
        Assert.True(Host.QuitRequested);

        PressPause();
        Assert.False(PauseMenuScript.GamePaused);
        Assert.False(Shown(room, "Pause Menu Canvas"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Scene.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<BoomerangState>());

        // An aim held before a pause and released during it must not survive the resume.
        Host.Hold(KeyCode.Mouse1);               // an aim alone, let go of during a pause
        Scene.Run(0.1f);
        PressPause();
        Host.Release(KeyCode.Mouse1);
        Scene.Run(0.1f);
        PressPause();
        Scene.Run(0.5f);
        Assert.False(boomerangs.aimingOrCharging());
    }

    /// <summary>
    /// The player gets one key before pausing. SkipLevel keeps it (1), while ReloadScene and
    /// GoToMainMenu both end with 0.
    /// </summary>
    [Theory]
    [InlineData("SkipLevel", Room.NextSceneName, 1)]   // the next build index
    [InlineData("ReloadScene", Room.SceneName, 0)]     // keys back to those held at the scene's start
    [InlineData("GoToMainMenu", "MainMenu", 0)]
    public void PauseMenuButtonsLoadTheirSceneWithFullHealth(string button, string scene, int keys)
    {
        var room = Scene.Room();
        Scene.Run(0.1f);
        room.Player.GetComponent<Health>().health = 4;
        room.Player.GetComponent<PlayerState>().addKeys(1);
        var music = Scene.LevelMusic();
        Scene.Run(0.1f);

        room.PauseMenu.SendMessage(button);      // not paused: nothing
        Host.Step();
        Assert.True(room.Player);

        PressPause();
        room.PauseMenu.SendMessage(button);
        Host.Step();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.False(room.Player);                // the room's objects are gone with its scene
        Assert.Equal(10f, PlayerState.health);
        Assert.Equal(keys, PlayerState.keyCount);
        Assert.Equal(keys, SceneController.numKeys);
        // The level music object survives into the next room and the reloaded room, but not into
        // the main menu.
        Assert.Equal(button != "GoToMainMenu", (bool)music);
        Assert.False(AudioListener.pause);
    }
}
