/*
 * Checks that the main menu's play button works only after the fade-in, and loads the room only
 * once its fade-out ends. Also checks that a barrel thrown by the boss keeps a constant speed
 * until it hits the player, then slows to under 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The main menu's scene button with its fade, and the barrels the boss throws.</summary>
public class MenuButtonAndBarrelTests
{
    static string ActiveScene => SceneManager.GetActiveScene().name;

    [Fact]
    public void AClickWhileTheMenuFadesInLoadsNothing()
    {
        var menu = Scene.MainMenu();
        // A click at 0.5 s falls during the fade-in; five seconds later the menu is still active
        // and its fade image is hidden.
        Host.Run(0.5f);
        menu.PlayButton.ChangeScene();
        Host.Run(5f);
        Assert.Equal("MainMenu", ActiveScene);
        Assert.False(menu.Fade.gameObject.activeSelf);   // faded in, not out
    }

    [Fact]
    public void AClickAfterTheFadeInLoadsTheSceneOnceTheFadeOutEnds()
    {
        var menu = Scene.MainMenu();
        Host.Run(2.5f);
        menu.PlayButton.ChangeScene();
        // A click at 2.5 s starts the fade-out. After 1.5 s the image is more than half opaque and
        // the room has not loaded; it loads within another second at nearly full opacity.
        Host.Run(1.5f);
        Assert.True(menu.Fade.gameObject.activeSelf);
        Assert.True(menu.Fade.color.a > 0.5f);
        Assert.Equal("MainMenu", ActiveScene);
        Assert.True(Host.RunUntil(() => ActiveScene == Room.SceneName, 1f));
        Assert.True(menu.Fade.color.a > 0.98f);
    }

    [Fact]
    public void ABarrelThrownByTheBossKeepsMovingUntilItIsHit()
    {
        var level = Scene.BossLevel();
        Scene.SkipBossIntro(level.Boss);
        Assert.True(Scene.RunBossLevel(level.Boss, () => Object.FindObjectsOfType<BarrelMovement>().Any(), 2f));
        var barrel = Object.FindObjectsOfType<BarrelMovement>().Single();
        var body = barrel.GetComponent<Rigidbody2D>();
        var speeds = Enumerable.Range(0, 12).Select(_ => { Scene.Run(Host.FrameTime); return body.velocity.magnitude; }).ToList();
        // Twelve frames all at 16 to two decimals show no drag while the barrel flies.
        Assert.All(speeds, s => Assert.Equal(16f, s, 2));    // no drag while it flies
        Assert.False(barrel.hit);

        Assert.True(Host.RunUntil(() => barrel.hit, 1f));  // it meets the player
        Scene.Run(2f);
        Assert.True(body.velocity.magnitude < 1f);
    }
}
