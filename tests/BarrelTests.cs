using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Explosive barrels and breakable crates.</summary>
public class BarrelTests
{
    [Fact]
    public void ABurningBoomerangSetsABarrelOffThatHurtsAndPushesThePlayerNearIt()
    {
        var room = Scene.Room();
        var barrel = Scene.Barrel(room, -4, -1);
        Scene.Run(0.1f);
        Scene.FirePickup(-4.9f, -1);
        room.Player.transform.position = new Vector3(-5.6f, -1, 0);
        Scene.Throw(barrel.transform.position);   // through the fire pick-up
        Assert.True(StealthTests.Until(() => !barrel, 1));
        Assert.Equal(10, PlayerState.health);
        Assert.True(StealthTests.Until(() => PlayerState.health == 7, 1.5f));
        Assert.True(room.Player.GetComponent<Rigidbody2D>().velocity.x < 0);   // pushed away, to the left
    }

    [Fact]
    public void AnExplosionHurtsAndPushesAGuardStraightBelowSetsOffABarrelNearAndIsHeardWithinTen()
    {
        var room = Scene.Room();
        var barrel = Scene.Barrel(room, -6, -1);
        var next = Scene.Barrel(room, -6, 0.5f);
        var below = Scene.Guard(room, -6, -2.5f, 2);
        var near = Scene.Guard(room, 2, -6, 3);   // within ten units
        var far = Scene.Guard(room, 6, -6, 4);    // not
        Object.Destroy(room.Guard);
        room.SpawnPoint.transform.position = new Vector3(-10, 6, 0);   // the player, above the guards' eyes
        Scene.Run(0.1f);
        barrel.explode();   // as a cannon ball, a bomb or another barrel's blast sets it off
        Assert.True(StealthTests.Until(() => below.GetComponent<Health>().health == 12, 1.5f));
        var push = below.GetComponent<Rigidbody2D>().velocity;
        Assert.False(float.IsNaN(push.x) || float.IsNaN(push.y));
        Assert.True(push.y < 0);
        Scene.Run(Host.FrameTime);
        Assert.False(next);
        Assert.True(near.InCombat);
        Assert.False(far.InCombat);
    }

    [Fact]
    public void CratesBreakWhenTheBoomerangTouchesThemAndDropAHealthPickup()
    {
        var room = Scene.Room();
        var crates = Scene.Crates(room, -4, -4);
        Scene.Run(0.1f);
        Scene.Throw(crates.transform.position);
        Assert.True(StealthTests.Until(() => GameObject.FindGameObjectsWithTag("HealthPickup").Length == 1, 1));
        Assert.All(crates.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.True(Vector3.Distance(GameObject.FindGameObjectWithTag("HealthPickup").transform.position, crates.transform.position) < 3.5f);
        Scene.Run(7);
        Assert.False(crates);
    }
}
