/*
 * Feeds keys, axes and buttons through Host and reads back what PlayerController, its
 * ControlsManager and BoomerangManager made of them. The tests cover walking, one dash per press,
 * which device was used last, aim direction and trigger throws. AimLineDirection turns the
 * player's aim line into a unit vector from its first point to its second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Input through ControlsManager as PlayerController reads it: keys, mouse and a controller.</summary>
public class ControlsTests
{
    static Vector3 AimLineDirection(RoomObjects room)
    {
        var line = room.Player.transform.Find("Line Renderer 1").GetComponent<LineRenderer>();
        return (line.GetPosition(1) - line.GetPosition(0)).normalized;
    }

    [Fact]
    public void KeysWalkAndDashOnceAndTheStickHandsTheAimToTheController()
    {
        var room = Scene.Room();
        var player = room.Player.transform;
        var controller = room.Player.GetComponent<PlayerController>();
        var start = player.position;
        Host.Hold(KeyCode.D);
        Scene.Run(0.5f);
        // Half a second of walking covers 2.2 to 2.3 units, about 4.4 to 4.6 units a second.
        Assert.InRange(player.position.x - start.x, 2.2f, 2.3f);
        Assert.Equal(start.y, player.position.y);

        Host.Release(KeyCode.D);
        Host.Hold(KeyCode.Space);
        Scene.Run(1f / 60);
        Assert.True(controller.InDash);
        // Stamina is read in ninths. Right after the dash it holds 6, and half a second later 6.4
        // to 6.6, so it refills by about half a ninth in that time.
        Assert.InRange(controller.StaminaBarPercentage() * 9f, 5.999f, 6.001f);
        Scene.Run(0.5f);                                                       // Space still held: no second dash
        Assert.False(controller.InDash);
        Assert.InRange(controller.StaminaBarPercentage() * 9f, 6.4f, 6.6f);
        Assert.InRange(player.position.x - start.x, 5.8f, 6.3f);               // 3.6 more, the way it last went
        Host.Release(KeyCode.Space);

        Assert.Equal(ControlsManager.InputDevice.keyboard, controller.controls.RecentDevice);
        // (-0.6, 0.8) is already a unit vector, since 0.36 + 0.64 = 1, so the aim line should
        // point exactly along it.
        Host.SetAxis("Right Stick X", -0.6f);
        Host.SetAxis("Right Stick Y", 0.8f);
        Host.SetAxis("Left Trigger", 1f);
        Scene.Run(1.5f);
        Assert.Equal(ControlsManager.InputDevice.controller, controller.controls.RecentDevice);
        Assert.True(room.Player.GetComponent<BoomerangManager>().aimingOrCharging());
        Assert.True(Vector3.Distance(new Vector3(-0.6f, 0.8f, 0), AimLineDirection(room)) < 0.01f);
    }

    [Fact]
    public void TheDeviceSwitchesOnlyWhenTheOtherIsUsedAlone()
    {
        var room = Scene.Room();
        var controls = room.Player.GetComponent<PlayerController>().controls;
        // A stick at 0.15 does not count as use. After that, the device changes only when one is
        // used while the other is idle. Stick alone gives controller, keys alone keyboard, a
        // button controller, a mouse move keyboard; using both keeps whichever came last.
        Host.SetAxis("Left Stick X", 0.15f);                                   // inside the dead zone
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.keyboard, controls.RecentDevice);
        Host.SetAxis("Left Stick X", 0.5f);
        Host.Hold(KeyCode.W);                                                  // both at once: it stays
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.keyboard, controls.RecentDevice);
        Host.Release(KeyCode.W);
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.controller, controls.RecentDevice);
        Host.Hold(KeyCode.W);
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.controller, controls.RecentDevice);
        Host.SetAxis("Left Stick X", 0f);
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.keyboard, controls.RecentDevice);
        Host.Release(KeyCode.W);
        Host.Press(KeyCode.JoystickButton1);
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.controller, controls.RecentDevice);
        Example.AimAt(Vector3.zero);                                           // the mouse moves
        Scene.Run(0.1f);
        Assert.Equal(ControlsManager.InputDevice.keyboard, controls.RecentDevice);
    }

    [Fact]
    public void ATriggerThrowBeforeTheStickHasMovedStillLeavesAtLaunchSpeed()
    {
        var room = Scene.Room();
        // The trigger is pressed and released with no stick input at all, so the stick gives no
        // aim direction, yet the boomerang must still leave at 60 to 70.
        Host.SetAxis("Right Trigger", 1f);
        Scene.Run(0.1f);
        Host.SetAxis("Right Trigger", 0f);
        Scene.Run(1f / 60);
        var velocity = Object.FindObjectsOfType<BoomerangState>().Single().GetComponent<Rigidbody2D>().velocity;
        Assert.InRange(velocity.magnitude, 60f, 70f);
    }

    [Fact]
    public void TheTriggersChargeAndThrowAlongTheStickAndBCallsBack()
    {
        var room = Scene.Room();
        var manager = room.Player.GetComponent<BoomerangManager>();
        Host.SetAxis("Right Stick X", 1f);
        Host.SetAxis("Left Trigger", 1f);
        Scene.Run(1f);
        Host.SetAxis("Right Trigger", 1f);
        Scene.Run(0.5f);
        Assert.True(manager.Charging());
        Assert.Equal(0.3f, Time.timeScale);

        Host.SetAxis("Right Trigger", 0f);
        Scene.Run(1f / 60);                                                    // thrown at once, no throw animation
        var boomerang = Object.FindObjectsOfType<BoomerangState>().Single();
        var velocity = boomerang.GetComponent<Rigidbody2D>().velocity;
        // A charged throw with the stick right gives more than 70 along x, above the 60 to 70 of
        // the quick throw, with almost no y.
        Assert.True(velocity.x > 70f && Mathf.Abs(velocity.y) < 0.5f);
        Scene.Run(0.1f);
        Host.Press(KeyCode.JoystickButton1);
        Scene.Run(1f / 60);
        Assert.True(boomerang.CalledBackBoomerang);
    }
}
