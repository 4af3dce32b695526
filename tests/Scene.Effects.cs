// What the boomerang's effects meet besides the example's room: fire pickups, fire crates with their fire manager,
// and wind; and the player's throw.
using System.Linq;
using UnityEngine;
using Kit = Room;

public static partial class Scene
{
    /// <summary>Through ControlsManager: holds Mouse1 over target, charges with Mouse0 for that many real seconds
    /// and lets go, running frames until the boomerang is out; returns it.</summary>
    public static BoomerangState Throw(Vector3 target, float chargeSeconds = 0.2f)
    {
        Host.Hold(KeyCode.Mouse1);
        for (int frame = 0; frame < 120 && Object.FindObjectsOfType<BoomerangState>().Length == 0; frame++)
        {
            Example.AimAt(target);
            if (frame == 6) Host.Hold(KeyCode.Mouse0);
            if (frame == 6 + Mathf.RoundToInt(chargeSeconds / Host.FrameTime)) { Host.Release(KeyCode.Mouse0); Host.Release(KeyCode.Mouse1); }
            Run(Host.FrameTime);
        }
        return Object.FindObjectsOfType<BoomerangState>().FirstOrDefault();
    }

    /// <summary>A fire pickup: a boomerang passing through catches fire.</summary>
    public static FirePowerUp FirePickup(Vector3 at) => FirePickup(at.x, at.y);

    public static FirePowerUp FirePickup(float x, float y)
    {
        FirePowerUp pickup = null;
        Host.Load(() =>
        {
            var go = Kit.Place("Fire Pickup", x, y, typeof(SpriteRenderer));
            go.tag = "Fire";
            Kit.Box(go, 1, 1, true);
            pickup = go.AddComponent<FirePowerUp>();
        });
        return pickup;
    }

    /// <summary>A gust: a boomerang passing through turns into a tornado.</summary>
    public static GameObject Wind(float x, float y)
    {
        GameObject wind = null;
        Host.Load(() =>
        {
            wind = Kit.Place("Wind", x, y, typeof(SpriteRenderer));
            wind.tag = "Wind";
            Kit.Box(wind, 1, 2, true);
        });
        return wind;
    }

    /// <summary>Solid crates, each with a child trigger by which a burning boomerang lights it, counted down by
    /// a fire manager that spawns reward once all are lit; with walkLit, a FireWalkScript also lights each crate
    /// when the player walks onto its row.</summary>
    public static FireManager FireCrates(RoomObjects room, GameObject reward, bool walkLit, params Vector2[] places)
    {
        FireManager manager = null;
        Host.Load(() =>
        {
            manager = Kit.Place("Fire Manager", 0, 0).AddComponent<FireManager>();
            manager.fireCount = places.Length;
            manager.spawnObject = reward;
            var crates = places.Select(p =>
            {
                var go = Kit.Place("Fire Crate", p.x, p.y, typeof(SpriteRenderer));
                Kit.Box(go, 1, 1, false);
                Kit.Sound(go, "crate fire", 1f);
                var crate = go.AddComponent<FireCrate>();
                crate.useFireManager = true;
                crate.firePrefab = room.Fire;
                crate.fireManager = manager.gameObject;
                var trigger = Kit.Child(go, "Fire Trigger");
                Kit.Box(trigger, 1.4f, 1.4f, true);
                trigger.AddComponent<BoomerangFireCrate>();
                return crate;
            }).ToList();
            if (walkLit) Kit.Place("Fire Walk", 0, 0).AddComponent<FireWalkScript>().fires = crates;
        });
        return manager;
    }
}
