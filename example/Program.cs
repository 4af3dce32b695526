// The host's part: load the room and run ten seconds of frames with scripted input, printing once a second.
using System;
using System.Linq;
using TMPro;
using UnityEngine;

UnityEngine.Random.InitState(1);   // the same run each time
var room = Room.Load();
var player = room.Player;
var controller = player.GetComponent<PlayerController>();
var boomerangs = player.GetComponent<BoomerangManager>();
var guard = room.Guard.GetComponent<Enemy>();

Example.Play(room, new PlayerAnimator(player.GetComponentInChildren<Animator>()), Print);

bool inHand = Example.BoomerangInHand(room);
bool guardHurtOrChasing = Example.GuardHurtOrChasing(room);
Console.WriteLine($"boomerang back in hand: {inHand}; guard hurt or chasing: {guardHurtOrChasing}");
return inHand && guardHurtOrChasing ? 0 : 1;

void Print(int second)
{
    // The checks run in order, so "aiming" is shown only when the manager is neither idle nor
    // charging; otherwise every BoomerangState found is listed, and the text is empty if there are
    // none.
    string boomerang = boomerangs.Idle() ? "in hand"
        : boomerangs.Charging() ? $"charging {boomerangs.SmoothedChargePercent:P0}"
        : boomerangs.aimingOrCharging() ? "aiming"
        : string.Join(", ", UnityEngine.Object.FindObjectsOfType<BoomerangState>().Select(b => $"{b.State} at {Place(b.transform)}"));
    string guardText = "gone";
    // A destroyed Unity object tests false here, so a guard removed from the scene prints "gone"
    // instead of throwing.
    if (room.Guard)
    {
        // Without a "Stealth Text" child the quotes stay empty.
        var sign = room.Guard.transform.Find("Stealth Text");
        guardText = $"{Place(room.Guard.transform)} {(!guard.Alive ? "dead" : guard.InCombat ? "in combat" : "patrolling")}"
            + $" \"{(sign ? sign.GetChild(0).GetComponent<TextMeshProUGUI>().text : "")}\""
            + $" health {room.Guard.GetComponent<Health>().health:0.0}";
    }
    // The second is padded to two characters so the ten lines line up.
    Console.WriteLine($"{second,2}s  player {Place(player.transform)} health {PlayerState.health}"
        + $" stamina {controller.StaminaBarPercentage():P0} keys {PlayerState.keyCount} | boomerang {boomerang} | guard {guardText}");
}

static string Place(Transform t) => $"({t.position.x:0.0}, {t.position.y:0.0})";

/// <summary>The scripted input of the example's ten seconds.</summary>
public static class Example
{
    public static void Play(RoomObjects room, PlayerAnimator playerAnimator, Action<int> eachSecond)
    {
        // Every 60th frame reports one second, so the 600 frames give seconds 1 to 10.
        for (int frame = 1; frame <= 600; frame++)
        {
            if (frame == 1) Host.Hold(KeyCode.D);                                        // walk right, over the key
            if (frame == 90) { Host.Release(KeyCode.D); Host.Hold(KeyCode.Mouse1); }     // aim
            // The mouse follows the guard on every frame from 90 to 135 inclusive because the
            // guard keeps moving while the player aims.
            if (frame >= 90 && frame <= 135) AimAt(room.Guard.transform.position);     // the mouse on the guard
            if (frame == 110) Host.Hold(KeyCode.Mouse0);                                 // charge (time slows)
            if (frame == 135) { Host.Release(KeyCode.Mouse0); Host.Release(KeyCode.Mouse1); } // throw
            if (frame == 180) { Host.Hold(KeyCode.W); Host.Press(KeyCode.Space); }       // dash up
            if (frame == 240) Host.Release(KeyCode.W);
            Host.Step();
            // This runs after Host.Step, so the animator reads the parameters that this frame's
            // scripts set.
            playerAnimator.Update();
            if (frame % 60 == 0) eachSecond(frame / 60);
        }
    }

    /// <summary>
    /// Both must hold: the manager is idle and no boomerang object is left in the scene.
    /// </summary>
    public static bool BoomerangInHand(RoomObjects room) =>
        room.Player.GetComponent<BoomerangManager>().Idle() && UnityEngine.Object.FindObjectsOfType<BoomerangState>().Length == 0;

    public static bool GuardHurtOrChasing(RoomObjects room)
    {
        var health = room.Guard.GetComponent<Health>();
        return health.health < health.maxHealth || room.Guard.GetComponent<Enemy>().InCombat;
    }

    /// <summary>Moves the mouse to the screen point over a place in the world.</summary>
    public static void AimAt(Vector3 world)
    {
        var camera = Camera.main;
        float half = Screen.height / 2f;
        // The world offset is scaled from units to pixels, with orthographicSize as half the view
        // height; with a 600-pixel screen, a guard 5 units right of the camera gives 5 / 10 * 300
        // = 150 pixels right of centre.
        var offset = (world - camera.transform.position) / camera.orthographicSize * half;
        // The world z offset is dropped, and the mouse z is set to 0.
        Host.SetMouse(new Vector3(Screen.width / 2f + offset.x, half + offset.y, 0));
    }
}
