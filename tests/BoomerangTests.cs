/*
 * Steps through aiming, charging, throwing, returning and calling back the boomerang through held
 * keys and a mouse kept over a target. It checks the BoomerangManager's states, the slowed time
 * scale and the charge bar along the way. The last two tests read back the aim line's points and
 * compare them with hand-worked reflections and split angles. The player starts at (-8, -4), which
 * the aim-line numbers follow from.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Aim, charge, throw, return and call back the boomerang; the aim line (job 3).</summary>
public class BoomerangTests
{
    static BoomerangState[] Boomerangs() => Object.FindObjectsOfType<BoomerangState>();

    /// <summary>Runs frames with the mouse kept over the target, until the condition holds.</summary>
    static bool AimUntil(Vector3 target, System.Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Example.AimAt(target);
            Scene.Run(Host.FrameTime);
        }
        return condition();
    }

    /// <summary>
    /// Returns every point of the named LineRenderer under the player, in order; an empty array
    /// means the line has no points.
    /// </summary>
    static Vector3[] Line(RoomObjects room, string name)
    {
        var line = room.Player.transform.Find(name).GetComponent<LineRenderer>();
        return Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
    }

    /// <summary>
    /// Points within 0.02 units count as equal, which absorbs rounding in the traced line ends.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.02f, $"{expected} != {actual}");

    [Fact]
    public void AimChargeInSlowTimeThrowAndTheBoomerangComesBackToHand()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        var line = room.Player.transform.Find("Line Renderer 1").GetComponent<LineRenderer>();
        var chargeBar = room.UI.transform.Find("Charge Bar Canvas");
        var target = new Vector3(-2, 4, 0);
        Host.Hold(KeyCode.Mouse1);
        AimUntil(target, () => false, 0.1f);
        // Right mouse alone aims without charging, and the aim line shows.
        Assert.True(manager.aimingOrCharging() && !manager.Charging());
        Assert.True(line.enabled);

        Host.Hold(KeyCode.Mouse0);
        AimUntil(target, () => false, 1.1f);
        Assert.True(manager.Charging());
        // Charging slows time to 0.3, which is why a charge is measured in real seconds.
        Assert.Equal(0.3f, Time.timeScale);
        // After 1.1 held seconds out of a full 2.2, the charge is about half.
        Assert.InRange(manager.SmoothedChargePercent, 0.48f, 0.52f);          // of 2.2 real seconds
        Assert.Equal(1f, chargeBar.GetComponent<CanvasGroup>().alpha);
        Assert.InRange(chargeBar.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.y, 95f, 105f);

        Host.Release(KeyCode.Mouse0);
        Host.Release(KeyCode.Mouse1);
        Assert.True(AimUntil(target, () => Boomerangs().Length == 1, 0.5f));
        var boomerang = Boomerangs()[0];
        var velocity = boomerang.GetComponent<Rigidbody2D>().velocity;
        Assert.InRange(velocity.magnitude, 103f, 108f);                        // 60 + 0.5 of 90
        Assert.True(Vector3.Angle(velocity, target - room.Player.transform.position) < 1f);
        Assert.True(manager.InAir());
        Scene.Run(0.1f);
        // Within 0.1 s of the throw, time is back to normal and the aim line is hidden.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(line.enabled);

        Assert.True(Host.RunUntil(() => boomerang.returningToPlayer(), 3f));
        Assert.False(manager.Idle());
        Assert.True(Host.RunUntil(() => !boomerang, 5f));
        // One frame at 60 per second after the boomerang is gone lets the manager return to idle.
        Scene.Run(1f / 60);
        Assert.True(manager.Idle());
        Host.Hold(KeyCode.S);                                                  // the throw state has ended
        Scene.Run(0.1f);
        Assert.True(room.Player.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("walk"));
    }

    [Fact]
    public void ATapThrowsAtSixtyAndAFullChargeThrowsByItselfAtOneFifty()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        var target = new Vector3(-8, 6, 0);
        // A zero charge is a tap: it leaves at about 60 with drag near 3.75.
        var tap = Scene.Throw(target, 0f).GetComponent<Rigidbody2D>();
        Assert.InRange(tap.velocity.magnitude, 60f, 63f);
        Assert.InRange(tap.drag, 3.7f, 3.8f);
        Assert.True(Host.RunUntil(() => manager.Idle(), 8f));

        Host.Hold(KeyCode.Mouse1);
        Host.Hold(KeyCode.Mouse0);
        // Both buttons stay held, so the boomerang must leave by itself once the charge is full.
        Assert.True(AimUntil(target, () => Boomerangs().Length == 1, 3f));
        var full = Boomerangs()[0].GetComponent<Rigidbody2D>();
        // Full charge gives speed 150 and drag 0.8.
        Assert.InRange(full.velocity.magnitude, 149.9f, 150.1f);
        Assert.InRange(full.drag, 0.799f, 0.801f);
        Scene.Run(0.2f);
        Host.Release(KeyCode.Mouse0);
        Scene.Run(0.2f);
        // Releasing the left button after that throw launches no second boomerang, and time is no
        // longer slowed.
        Assert.Single(Boomerangs());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void CallingBackTurnsTheBoomerangHomeAtOnce()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        var boomerang = Scene.Throw(new Vector3(-8, 6, 0), 1f);
        Scene.Run(0.1f);
        Assert.True(boomerang.Going());
        // E is the call-back key: within one frame the boomerang turns home and is flagged as
        // called back.
        Host.Press(KeyCode.E);
        Scene.Run(1f / 60);
        Assert.True(boomerang.returningToPlayer() && boomerang.CalledBackBoomerang);
        Assert.True(manager.InAir());
        Assert.True(Host.RunUntil(() => !boomerang, 2f));
        Scene.Run(1f / 60);
        Assert.True(manager.Idle());
    }

    [Fact]
    public void AimHeldInTheFrameAfterABoomerangIsGoneAsksForNoCallBack()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        var boomerang = Scene.Throw(new Vector3(-8, 6, 0), 1f);
        Scene.Run(0.1f);
        Host.Hold(KeyCode.Mouse1);
        Object.Destroy(boomerang.gameObject);
        // Unity removes a destroyed object only at the end of the frame, so the manager still
        // counts a boomerang in the air. Holding aim in this frame must not be read as a call
        // back.
        Host.Step();                                                           // gone at the frame's end, still listed
        Assert.True(manager.InAir());
        Assert.False(manager.PressedCallback());
    }

    [Fact]
    public void AfterASplitTheHandStaysEmptyUntilBothBoomerangsAreBack()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        // The sword lies on the straight path from the player to (-8, 6), so the throw splits.
        Object.Instantiate(room.Sword, new Vector3(-8, -1.5f, 0), Quaternion.identity);
        Scene.Throw(new Vector3(-8, 6, 0), 0.5f);
        Assert.True(Host.RunUntil(() => Boomerangs().Length > 1, 1f));
        Assert.True(Host.RunUntil(() => Boomerangs().Length == 1, 6f));
        // Checks every frame, up to 600, that the hand stays empty while either half is still out.
        for (int frame = 0; frame < 600 && Boomerangs().Length > 0; frame++)
        {
            Assert.True(manager.InAir());
            Host.Step();
        }
        Assert.Empty(Boomerangs());
        // One frame after the last boomerang is gone, the manager is idle.
        Host.Step();
        Assert.True(manager.Idle());
    }

    [Fact]
    public void TheAimLineBouncesOffTwoWallsPassesFireAndEndsThreeUnitsOnAfterTheSecond()
    {
        var room = Scene.Room();
        // From (-8, -4) along (-0.6, -0.8): y reaches -7.5 after 4.375 units at x = -10.625. The
        // path then reflects to (-0.6, 0.8) and reaches x = -12 after about 2.29 units at y ≈
        // -5.667. It reflects again to (0.6, 0.8) and runs 3 more units to (-10.2, -3.267).
        var direction = new Vector3(-0.6f, -0.8f, 0);
        // The fire sits on the first segment, 2.6 units along it; the line must pass through it
        // without a break.
        Object.Instantiate(room.Fire, new Vector3(-9.56f, -6.08f, 0), Quaternion.identity);
        Scene.Run(0.7f);                                                       // the camera settles on the player
        Host.Hold(KeyCode.Mouse1);
        AimUntil(room.Player.transform.position + direction * 5, () => false, 0.1f);
        var line = Line(room, "Line Renderer 1");
        Assert.Equal(4, line.Length);
        AssertNear(new Vector3(-8.06f, -4.08f, 0), line[0]);                  // 0.1 out from the player
        AssertNear(new Vector3(-10.625f, -7.5f, 0), line[1]);                  // the bottom wall
        AssertNear(new Vector3(-12f, -5.667f, 0), line[2]);                    // the left wall
        AssertNear(new Vector3(-10.2f, -3.267f, 0), line[3]);                  // 3 units on
        // With no splitter in the path, the split line stays empty.
        Assert.Empty(Line(room, "Line Renderer 2"));
    }

    [Fact]
    public void ASwordInTheAimLineEndsItAndTheSecondLineShowsBothSplitPaths()
    {
        var room = Scene.Room();
        Object.Instantiate(room.Sword, new Vector3(-8, -1, 0), Quaternion.identity);
        Scene.Run(0.7f);
        Host.Hold(KeyCode.Mouse1);
        AimUntil(new Vector3(-8, 4, 0), () => false, 0.1f);
        var line = Line(room, "Line Renderer 1");
        Assert.Equal(2, line.Length);
        // Aiming straight up from (-8, -4), the line stops where it meets the sword.
        AssertNear(new Vector3(-8, -1.6f, 0), line[1]);                        // the sword's lower edge
        var split = Line(room, "Line Renderer 2");
        Assert.Equal(3, split.Length);
        // 3 units at 30 degrees left of straight up from (-8, -1.6) gives x = -8 - 1.5 = -9.5 and
        // y = -1.6 + 2.598 ≈ 1. The right-hand end mirrors it at x = -6.5.
        AssertNear(new Vector3(-9.5f, 1f, 0), split[0]);                       // 3 units at 30 degrees left
        AssertNear(line[1], split[1]);
        AssertNear(new Vector3(-6.5f, 1f, 0), split[2]);
        Assert.True(room.Player.transform.Find("Line Renderer 2").GetComponent<LineRenderer>().enabled);
    }
}
