/*
 * Drives the player's Health through the Scene and Host harness: each test builds a room, advances
 * frames with Scene.Run or Host.RunUntil, and then checks health along with the sprite, audio, UI
 * and camera it affects. Several checks read static fields such as PlayerState.health,
 * PauseMenuScript.GamePaused and Time.timeScale next to the component, so the component and those
 * statics are checked together.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's health (job 9).</summary>
public class HealthTests
{
    /// <summary>
    /// Looks the component up on every call instead of caching it, so each assertion reads the
    /// player's Health as it is at that moment.
    /// </summary>
    static Health PlayerHealth(RoomObjects room) => room.Player.GetComponent<Health>();

    /// <summary>A guard's bottle, thrown at the player from 3 units to its right.</summary>
    static void ThrowBottle(RoomObjects room)
    {
        var bottle = Object.Instantiate(room.Bottle, room.Player.transform.position + Vector3.right * 3, Quaternion.identity);
        bottle.GetComponent<Bottle>().setTarget(room.Player.transform.position);
    }

    [Fact]
    public void ABottleHitHurtsKnocksBackAndLeavesTwoSecondsOfInvincibility()
    {
        var room = Scene.Room();
        Scene.Run(0.1f);
        var sprite = room.Player.transform.Find("sprite").GetComponent<SpriteRenderer>();
        ThrowBottle(room);
        // The player starts at 10, so a hit should take one point; RunUntil returns false if no
        // hit lands within one second.
        Assert.True(Host.RunUntil(() => PlayerHealth(room).health < 10f, 1f));
        Assert.Equal(9f, PlayerHealth(room).health);
        Assert.Equal(9f, PlayerState.health);
        Assert.True(room.Player.GetComponent<Rigidbody2D>().velocity.x < -1f);   // away from the bottle
        Assert.True(Camera.main.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration.settings.intensity > 0f);

        // The second bottle is thrown about 0.6 s after the first hit. If it flies as fast as the
        // third, which lands within 0.5 s, it arrives inside the two-second window and is ignored,
        // so health stays 9.
        Scene.Run(0.6f);
        Assert.True(sprite.color.a < 1f);                                         // blinking
        ThrowBottle(room);
        Scene.Run(1.9f);
        Assert.Equal(9f, PlayerHealth(room).health);
        Scene.Run(1f);
        Assert.Equal(1f, sprite.color.a);
        ThrowBottle(room);
        Scene.Run(0.5f);
        Assert.Equal(8f, PlayerHealth(room).health);
    }

    /// <summary>
    /// Burning takes one point per tick but never the last one: 4 drops to 2 after two ticks, and 2
    /// stops at 1 instead of 0.
    /// </summary>
    [Theory]
    [InlineData(4f, 2f, true)]
    [InlineData(2f, 1f, true)]
    [InlineData(4f, 4f, false)]   // a fire pick-up that does not burn on contact
    public void WalkingIntoAFireThatBurnsOnContactTicksTwiceAndCannotKill(float before, float after, bool burnsOnContact)
    {
        var room = Scene.Room();
        Scene.FirePickup(-6.5f, -4).setFireOnContact = burnsOnContact;
        var fire = room.Player.transform.Find("Fire").GetComponent<SpriteRenderer>();
        PlayerHealth(room).health = before;
        Host.Hold(KeyCode.D);
        Scene.Run(0.5f);
        Host.Release(KeyCode.D);
        // The player's Fire sprite and the vignette canvas are shown only while burning, and both
        // are off again two seconds later.
        Assert.Equal(burnsOnContact, fire.enabled);
        Assert.Equal(burnsOnContact, room.UI.transform.Find("Fire Vignette").GetChild(0).GetComponent<Canvas>().enabled);
        Scene.Run(2f);
        Assert.Equal(after, PlayerHealth(room).health);
        Assert.False(fire.enabled);
        Assert.False(room.Player.GetComponent<PlayerState>().OnFire);
    }

    [Fact]
    public void LowHealthBlinksRedWithAHeartbeatUntilHealed()
    {
        var room = Scene.Room();
        Scene.Run(0.1f);
        var sprite = room.Player.transform.Find("sprite").GetComponent<SpriteRenderer>();
        // Takes the heartbeat by its position among the player's AudioSources, so reordering them
        // breaks this test.
        var heartBeat = room.Player.GetComponents<AudioSource>()[4];
        PlayerHealth(room).health = 2;
        // Samples the colour every 0.1 s for 1.2 s, long enough to catch both the red and the
        // white phase of the blink.
        var colours = Enumerable.Range(0, 12).Select(_ => { Scene.Run(0.1f); return sprite.color; }).ToList();
        Assert.True(heartBeat.isPlaying);
        Assert.Contains(Color.red, colours);
        Assert.Contains(Color.white, colours);

        // The threshold lies between 2 and 3: at 3 the blink and heartbeat stop within 0.1 s and
        // the sprite is left white.
        PlayerHealth(room).health = 3;
        Scene.Run(0.1f);
        Assert.False(heartBeat.isPlaying);
        Assert.Equal(Color.white, sprite.color);
    }

    /// <summary>
    /// Five hearts of two points each. For 5: two full hearts cover 4 points, one half heart covers
    /// 1, and two are empty, giving FFHEE. The first heart blinks only at 1 or 2, and at 0 it
    /// stops.
    /// </summary>
    [Theory]
    [InlineData(10, "FFFFF", false)]
    [InlineData(6, "FFFEE", false)]
    [InlineData(5, "FFHEE", false)]
    [InlineData(2, "FEEEE", true)]
    [InlineData(1, "HEEEE", true)]
    [InlineData(0, "EEEEE", false)]
    public void HeartsShowTwoPointsEachAndBlinkAtLowHealth(int health, string hearts, bool blinking)
    {
        var room = Scene.Room();
        var bar = room.Player.GetComponent<HealthBarScript>();
        (bar.fullHeart, bar.halfHeart, bar.emptyHeart) = (Host.Sprite("F"), Host.Sprite("H"), Host.Sprite("E"));
        PlayerHealth(room).health = health;
        Scene.Run(0.05f);
        var row = room.UI.transform.Find("Health Bar Canvas").GetChild(0);
        Assert.Equal(hearts, string.Concat(row.GetComponentsInChildren<Image>().Select(i => i.sprite.name)));
        var blink = row.GetChild(0).GetComponent<Animator>();
        Assert.Equal(blinking, blink.enabled);
        // The "Half" flag is expected only at exactly 1 point, when the blinking heart is a half
        // heart.
        Assert.Equal(health == 1, blink.GetBool("Half"));
    }

    [Fact]
    public void RegenerationHealsAPointAtOnceThenEveryThreeSeconds()
    {
        var room = Scene.Room();
        PlayerHealth(room).health = 8;
        room.Player.AddComponent<HealthRegenScript>();
        Scene.Run(0.1f);
        Assert.Equal(9f, PlayerHealth(room).health);
        Scene.Run(2.8f);
        Assert.Equal(9f, PlayerHealth(room).health);
        Scene.Run(0.2f);
        Assert.Equal(10f, PlayerHealth(room).health);
        Scene.Run(3f);
        Assert.Equal(10f, PlayerHealth(room).health);
    }

    [Fact]
    public void AtZeroHealthTheCameraZoomsInTheDeathMenuOpensOnceCompletelyDeadAndTryAgainReloads()
    {
        var room = Scene.Room();
        Scene.Run(0.1f);
        var animator = room.Player.transform.Find("sprite").GetComponent<Animator>();
        var menu = room.PauseMenu.transform;
        // TryAgain is sent before death to show it is ignored while the player lives.
        room.PauseMenu.SendMessage("TryAgain");     // not dead: nothing
        PlayerHealth(room).health = 0;
        Assert.True(Host.RunUntil(() => animator.GetBool("Death"), 2f));
        Assert.True(Camera.main.orthographicSize < 8f);
        Assert.True(Vector2.Distance(Camera.main.transform.position, room.Player.transform.position) < 3f);
        Assert.True(PauseMenuScript.GamePaused);

        Scene.Run(1f);
        Assert.False(menu.Find("Death Screen Canvas").gameObject.activeSelf);   // still dying
        // Calls StayDead's OnStateEnter directly with the sprite's current animator state. The
        // death screen must then appear between 0.9 and 1.1 s later, with time frozen and the
        // camera still zoomed.
        new StayDead().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Scene.Run(0.9f);
        Assert.False(menu.Find("Death Screen Canvas").gameObject.activeSelf);
        Scene.Run(0.2f);
        Assert.True(menu.Find("Death Screen Canvas").gameObject.activeSelf);
        Assert.InRange(Camera.main.orthographicSize, 5f, 5.2f);   // still zoomed in on the player
        Assert.True(Vector2.Distance(Camera.main.transform.position, room.Player.transform.position + new Vector3(-0.1f, -0.95f)) < 0.5f);
        Assert.Equal(0f, Time.timeScale);
        Host.Press(KeyCode.Escape);                 // no pause menu over the death screen
        Scene.Run(0.1f);
        Assert.False(menu.Find("Pause Menu Canvas").gameObject.activeSelf);

        room.PauseMenu.SendMessage("TryAgain");
        Host.Step();
        Assert.Equal(Room.SceneName, SceneManager.GetActiveScene().name);
        // Unity's overloaded bool is false for a destroyed object, so this asserts that the old
        // room's player went with the reload.
        Assert.False(room.Player);
        Assert.Equal(10f, PlayerState.health);
    }
}
