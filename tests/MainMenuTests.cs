/*
 * Checks the menus and music that run around play: the main menu's fade-in and music, the level
 * music's calm/combat crossfade, and the credits scroll. Two tests set Time.timeScale to 0 and
 * silence or pause audio first, and expect the scene to undo that and keep running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Advances one frame at a time through Scene.Run, checking the condition before each frame,
    /// and stops after the given seconds; it returns the condition's last value.
    /// </summary>
    static bool RunUntil(System.Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += Host.FrameTime) Scene.Run(Host.FrameTime);
        return condition();
    }

    /// <summary>Issue 2: the menu's fade image reaches alpha 0 after about 2 s, on scaled time set back to 1.</summary>
    [Fact]
    public void TheMenuFadeReachesAlphaZeroAfterAboutTwoSeconds()
    {
        var menu = Scene.MainMenu();
        Time.timeScale = 0;
        AudioListener.pause = true;
        Host.Run(1.9f);
        // A linear fade from 1 over 2 s gives 1 - 1.9/2 = 0.05 at 1.9 s, even though timeScale was
        // set to 0.
        Assert.Equal(0.05f, menu.Fade.color.a, 0.01f);
        Assert.True(menu.Fade.gameObject.activeSelf && ButtonSceneChange.fading);
        Host.Run(0.1f);
        Assert.True(menu.Fade.color.a < 0.01f);
        Assert.False(menu.Fade.gameObject.activeSelf || ButtonSceneChange.fading || AudioListener.pause);
    }

    [Fact]
    public void TheMenuFadesInWithItsMusicThenItsButtonStartsTheGame()
    {
        var menu = Scene.MainMenu();
        Host.Run(2);
        Assert.Equal(0.1f, menu.TitleMusic.volume, 0.005f);
        menu.PlayButton.ChangeScene();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == Room.SceneName, 2.1f));
        Assert.False(menu.PlayButton);
    }

    [Fact]
    public void TheLevelMusicCrossfadesToCombatWhileAGuardChasesAndBackOnceNoneDoes()
    {
        var room = Scene.Room();
        var sources = Scene.LevelMusic().GetComponents<AudioSource>();
        // The level music's first AudioSource is taken as the calm track and the second as combat.
        AudioSource calm = sources[0], combat = sources[1];
        var guard = room.Guard.GetComponent<Enemy>();
        Host.Hold(KeyCode.D);
        Assert.True(RunUntil(() => guard.InCombat, 4));
        Host.Release(KeyCode.D);
        // Right after combat starts the calm track is still audible; combat starts within 0.5 s,
        // calm stops, and combat settles at 0.08.
        Assert.True(calm.isPlaying && calm.volume > 0.05f);
        Assert.True(RunUntil(() => combat.isPlaying, 0.5f));
        Assert.False(calm.isPlaying);
        Scene.Run(0.5f);
        Assert.Equal(0.08f, combat.volume, 0.01f);

        Object.Destroy(room.Guard);
        Assert.True(RunUntil(() => calm.isPlaying, 2));
        Assert.False(combat.isPlaying);
    }

    [Fact]
    public void TheCreditsScrollUpInStagesThenLoadTheMainMenu()
    {
        var credits = Scene.Credits();
        Time.timeScale = 0;
        AudioListener.volume = 0;
        Host.Run(1);
        Assert.True(credits.music.isPlaying);
        // The credits set AudioListener.volume back to 1.
        Assert.Equal(1, AudioListener.volume);
        Assert.InRange(credits.transform.localPosition.y, -135, -100);
        Host.Run(5);
        Assert.InRange(credits.transform.localPosition.y, -100, 0);
        // The scroll passes 860 while still in CreditsScene; only afterwards, within 16 s, does
        // MainMenu load.
        Assert.True(Host.RunUntil(() => credits.transform.localPosition.y > 860, 60));
        Assert.Equal("CreditsScene", SceneManager.GetActiveScene().name);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 16));
    }
}
