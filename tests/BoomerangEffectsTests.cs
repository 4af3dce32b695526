/*
 * Drives the boomerang through the player's controls with Scene.Throw into rooms set up with
 * guards, fire pickups, fire crates, swords, wind and a key, and checks what each encounter leaves
 * behind. Each test builds its room, throws, then steps frames with RunUntil until a condition
 * holds or a time limit runs out. It then asserts on health, burning overlays, crate counters and
 * how many boomerangs are out. The split count and key count are static fields, so tests also
 * check they return to zero or stay put once every boomerang is home.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The boomerang's effects (job 4): wall bounces heard and felt, hits, fire, crates, splits, tornadoes
/// and carried keys, each from a throw through the player's controls.</summary>
public class BoomerangEffectsTests
{
    static BoomerangState[] Boomerangs() => Object.FindObjectsOfType<BoomerangState>();

    /// <summary>
    /// Tests the condition before each frame of Host.FrameTime and once more after the last one. A
    /// condition that already holds returns true without running a frame, and one that never holds
    /// within the given seconds returns false.
    /// </summary>
    static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Scene.Run(Host.FrameTime);
        }
        return condition();
    }

    /// <summary>Throws at target and runs until every boomerang is back.</summary>
    static void ThrowAndCatch(Vector3 target)
    {
        Scene.Throw(target);
        // Four seconds is the limit for the whole flight out and back; a boomerang still out by
        // then fails the test.
        Assert.True(RunUntil(() => Boomerangs().Length == 0, 4));
    }

    [Fact]
    public void AWallBounceIsHeardByAGuardWithinItsRadiusButNotBeyondAndShakesTheCamera()
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        var near = Scene.Guard(room, -6, -6.5f, 2);   // 6 units from the bounce, the player behind its back
        var far = Scene.Guard(room, 10, -6.5f, 3);    // 22 units off, beyond the bounce's 17
        var shake = room.Camera.GetComponent<CameraShake>();
        var boomerang = Scene.Throw(new Vector3(-12, -4, 0));
        // The camera shake marks the bounce, so the boomerang's position in the frame the shake
        // starts is taken as the bounce point.
        Assert.True(RunUntil(() => shake.Shaking, 0.5f));
        var bouncedAt = boomerang.transform.position;
        Scene.Run(0.1f);
        Assert.True(Vector3.Distance(bouncedAt, near.GetComponent<StealthDetection>().LastHeardPos) < 0.5f);
        Assert.True(near.InCombat);
        // The far guard's last heard position is still its own spot, (10, -6.5), which shows it
        // heard nothing.
        Assert.Equal(new Vector3(10, -6.5f, 0), far.GetComponent<StealthDetection>().LastHeardPos);
        Assert.False(far.InCombat);
        // The shake must also end within a second rather than run on.
        Assert.True(RunUntil(() => !shake.Shaking, 1));
    }

    [Theory]
    [InlineData("guard", true)]
    [InlineData("guard", false)]
    [InlineData("boss", true)]
    [InlineData("cannon", true)]
    public void AHitHurtsAGuardTheBossOrACannonAndAThrowThroughAFirePickupSetsItAlight(string kind, bool throughFire)
    {
        Component target;
        Func<float> health;
        // Guards and the boss keep the fire overlay as their second sprite renderer.
        int fireOverlay = 1;   // among the target's sprite renderers
        if (kind == "boss")
        {
            var level = Scene.BossLevel();
            Scene.SkipBossIntro(level.Boss);
            foreach (var barrel in level.Barrels) Object.Destroy(barrel);   // a burning boomerang sets them off
            target = level.Boss;
            health = () => level.Boss.GetComponent<Health>().health;
        }
        else if (kind == "guard")
        {
            var room = Scene.Room();
            target = room.Guard.transform;
            health = () => room.Guard.GetComponent<Health>().health;
        }
        else
        {
            var room = Scene.Room();
            Object.Destroy(room.Guard);                     // out of the line of fire
            var cannon = Scene.Cannon(room, 8, -4, true);   // 16 units off: it has not spotted the player
            target = cannon;
            // The cannon's health is read off its bar, with a full bar counting as 20.
            health = () => cannon.healthBar.fillAmount * 20;
            // Scene.Cannon orders its renderers base [0], shooter [1], fire [2], so the cannon's
            // overlay is the third.
            fireOverlay = 2;
        }
        Scene.Run(0.1f);
        var player = PlayerController.Player.transform.position;
        var aim = target.transform.position;
        // The pickup sits 1.5 units from the player on the straight line to the target, so the
        // throw passes through it before it arrives.
        if (throughFire) Scene.FirePickup(player + (aim - player).normalized * 1.5f);
        var fire = target.GetComponentsInChildren<SpriteRenderer>()[fireOverlay];
        float before = health();

        // The cannon, 16 units off, gets a 0.6-second charge; the guard and boss get 0.2.
        Scene.Throw(aim, kind == "cannon" ? 0.6f : 0.2f);
        Assert.True(RunUntil(() => health() < before, 1));
        Assert.InRange(before - health(), 1.5f, 3f);   // 0.3 √speed, at least 1.5
        Assert.Equal(throughFire, fire.enabled);
        float hit = health();
        // 2.1 seconds covers the two burn ticks the expected value counts. Without fire, health
        // must stay at the post-hit value to two decimals.
        Scene.Run(2.1f);
        Assert.Equal(throughFire ? hit - 4 : hit, health(), 2);   // a burn takes 2 a second, twice
    }

    [Fact]
    public void AGuardWalkingIntoAFireThatBurnsOnContactCatchesFire()
    {
        var room = Scene.Room();
        Scene.FirePickup(6, -4.5f).setFireOnContact = true;   // on the guard's way to its first waypoint
        var fire = room.Guard.GetComponentsInChildren<SpriteRenderer>()[1];
        // The guard walks its patrol on its own; no throw is involved.
        Assert.True(RunUntil(() => fire.enabled, 2));
    }

    [Fact]
    public void BurningBoomerangsLightEachCrateOnceAndTheLastOneLitBringsTheReward()
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);   // it would come for the noise
        // Two crates, so the manager's fireCount starts at 2 and the room's banana is the reward.
        var manager = Scene.FireCrates(room, room.Banana, false, new Vector2(-4, -4), new Vector2(-8, 0));
        var crates = Object.FindObjectsOfType<FireCrate>();
        var right = crates.Single(c => c.transform.position.x == -4);
        var up = crates.Single(c => c.transform.position.x == -8);

        ThrowAndCatch(up.transform.position);           // not burning: the crate stays dark
        Assert.False(up.onFire);
        // The pickup is placed on the player at (-8, -4), so each later throw begins inside it and
        // leaves burning.
        Scene.FirePickup(-8, -4);   // around the player: every throw now starts in the fire
        ThrowAndCatch(right.transform.position);
        Assert.True(right.onFire);
        ThrowAndCatch(right.transform.position);        // a lit crate counts once
        // 2 went to 1 on the first lighting, and the second hit on the lit crate changed nothing.
        Assert.Equal(1, manager.fireCount);
        // With one crate still dark, no reward has been spawned.
        Assert.Empty(GameObject.FindGameObjectsWithTag("HealthPickup"));
        ThrowAndCatch(up.transform.position);
        Assert.True(up.onFire);
        Assert.Equal(0, manager.fireCount);
        Scene.Run(0.5f);
        // The reward appears at the fire manager's spot, which FireCrates places at (0, 0).
        Assert.Equal(Vector3.zero, Assert.Single(GameObject.FindGameObjectsWithTag("HealthPickup")).transform.position);
    }

    [Fact]
    public void WalkingOntoAFireWalkCratesRowLightsIt()
    {
        var room = Scene.Room();
        var manager = Scene.FireCrates(room, room.Banana, true, new Vector2(-11, -2));
        var crate = Object.FindObjectsOfType<FireCrate>().Single();
        // Holding W walks the player up toward the crate's row at y = -2.
        Host.Hold(KeyCode.W);
        Assert.True(RunUntil(() => crate.onFire, 2));
        // The crate lights while the player stands on its row, within 0.1 of y = -2.
        Assert.InRange(room.Player.transform.position.y, -2.1f, -1.9f);
        Assert.Equal(0, manager.fireCount);
    }

    [Fact]
    public void ASplitterSplitsABurningBoomerangInTwoThirtyDegreesEitherSideAndBothBurn()
    {
        var room = Scene.Room();
        // A sword lying on the throw's path acts as the splitter.
        Object.Instantiate(room.Sword, new Vector3(-5, -4, 0), Quaternion.identity);   // a sword a guard dropped
        Scene.FirePickup(-6.5f, -4);
        var first = Scene.Throw(new Vector3(0, -4, 0)).GetComponent<Rigidbody2D>();
        // The velocity at release is kept for comparing both halves after the split.
        Vector3 thrown = first.velocity;
        Assert.True(RunUntil(() => Boomerangs().Length == 2, 0.5f));
        // One more frame passes and there must still be exactly two before the velocities are
        // read.
        Scene.Run(Host.FrameTime);
        Assert.Equal(2, Boomerangs().Length);
        // The thrown boomerang keeps its rigidbody; the other one is the new half.
        Vector3 second = Boomerangs().Single(b => b.GetComponent<Rigidbody2D>() != first).GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(30f, Vector3.Angle(thrown, first.velocity), 0);
        Assert.Equal(30f, Vector3.Angle(thrown, second), 0);
        Assert.Equal(60f, Vector3.Angle(first.velocity, second), 0);
        // Both halves fly at the same speed to one decimal.
        Assert.Equal(first.velocity.magnitude, second.magnitude, 1);
        Assert.All(Boomerangs(), b => Assert.True(b.GetComponent<BoomerangCollisions>().onFire));
        // The split counter is 1 while the extra boomerang is out and must go back to 0 once both
        // are home.
        Assert.Equal(1, SplitPower.numActiveSplits);
        Assert.True(RunUntil(() => Boomerangs().Length == 0, 4));
        Assert.Equal(0, SplitPower.numActiveSplits);
    }

    [Fact]
    public void NoMoreThanThreeSplitsAreOutAtOnce()
    {
        var room = Scene.Room();
        Object.Destroy(room.Guard);
        // Three columns of swords at x = -5, -2 and 1, fifteen rows each from y = -7 to 7, so the
        // throw meets far more splitters than it may use.
        for (int x = -5; x <= 1; x += 3)
            for (int y = -7; y <= 7; y++) Object.Instantiate(room.Sword, new Vector3(x, y, 0), Quaternion.identity);
        Scene.Throw(new Vector3(8, -4, 0), 0.6f);
        int most = 0;
        // The lambda updates the highest count seen at every check. It can only succeed after at
        // least one boomerang was seen and then none are left.
        Assert.True(RunUntil(() => (most = Math.Max(most, Boomerangs().Length)) > 0 && Boomerangs().Length == 0, 5));
        // Four at most: the thrown boomerang plus three splits.
        Assert.Equal(4, most);
        Assert.Equal(0, SplitPower.numActiveSplits);
    }

    [Fact]
    public void AWindTriggerMakesATornadoThatCarriesAGuardAndDropsItHurt()
    {
        var room = Scene.Room();
        Scene.Wind(-5, -4);
        var boomerang = Scene.Throw(room.Guard.transform.position);
        var tornado = boomerang.GetComponent<TornadoPower>();
        Assert.True(RunUntil(() => tornado.isActive, 0.3f));
        // The tornado has picked up the guard once the guard becomes its carried object.
        Assert.True(RunUntil(() => tornado.ChildObject == room.Guard.transform, 1));
        Scene.Run(0.1f);
        // While carried, the guard stays within half a unit of the spinner.
        Assert.True(Vector3.Distance(tornado.spinner.position, room.Guard.transform.position) < 0.5f);
        Assert.True(RunUntil(() => tornado.ChildObject == null, 2.5f));
        // Once dropped, the guard is unparented, the tornado is off and the boomerang is heading
        // home.
        Assert.Null(room.Guard.transform.parent);
        Assert.False(tornado.isActive);
        Assert.Equal(BoomerangState.AirState.Returning, boomerang.State);
        Assert.Equal(9f, room.Guard.GetComponent<Health>().health);   // 15 - 1.5 the hit - 0.5 spun - 4 the drop
    }

    [Fact]
    public void AKeyTheBoomerangPassesThroughIsCarriedBackToThePlayerOnce()
    {
        var room = Scene.Room();
        var key = room.Key.GetComponent<Key>();
        var boomerang = Scene.Throw(room.Key.transform.position);
        Assert.True(RunUntil(() => key.PickedUp, 0.5f));
        // The key's sprite is hidden while the boomerang carries it.
        Assert.False(room.Key.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0, PlayerState.keyCount);   // carried, not yet handed over
        // !boomerang uses Unity's destroyed-object check, so this waits for the boomerang to be
        // caught and destroyed.
        Assert.True(RunUntil(() => !boomerang, 4));
        Assert.Equal(1, PlayerState.keyCount);
        ThrowAndCatch(new Vector3(-4, -4, 0));    // over the spot where the key lay
        // A second throw over the same spot must not add another key.
        Assert.Equal(1, PlayerState.keyCount);
    }
}
