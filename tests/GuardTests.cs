/*
 * Builds rooms with Scene.Room and extra guards from Scene.Guard, moves the player into view, and
 * waits with StealthTests.Until for the guards to react. The tests cover patrol, alerting others,
 * a dash, a bottle, a bomb, death drops and the health pickup. Player health is the static
 * PlayerState.health; the cannon tests' unhurt case reads it as 10, so each check here is a known
 * loss from 10.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The guards: patrol, alert, the three attacks, death.</summary>
public class GuardTests
{
    [Fact]
    public void AMeleeGuardThatSeesThePlayerDashesWithItsTrailAndHitsOnce()
    {
        var room = Scene.Room();
        var guard = room.Guard.GetComponent<Enemy>();
        var trail = room.Guard.GetComponentInChildren<TrailRenderer>();
        Scene.Run(1.5f);
        room.Player.transform.position = new Vector3(6.2f, 0, 0);   // ahead of the guard walking up x = 6.2
        Assert.True(StealthTests.Until(() => guard.DashAttackState == Enemy.DashState.InDash, 3));
        Assert.True(trail.enabled);
        Assert.True(StealthTests.Until(() => guard.DashAttackState == Enemy.DashState.NotInDash, 2));
        Scene.Run(Host.FrameTime);
        Assert.False(trail.enabled);
        // One dash hit takes the player from 10 to 8.
        Assert.Equal(8, PlayerState.health);
    }

    [Fact]
    public void AGuardPatrolsBetweenItsWaypoints()
    {
        var room = Scene.Room();
        float lowest = 0, highest = 0, widest = 0;
        // lowest and highest start at 0, so only travel well below and above y = 0 can bring them
        // into the checked ranges.
        for (int frame = 0; frame < 420; frame++)
        {
            Scene.Run(Host.FrameTime);
            var at = room.Guard.transform.position;
            lowest = Mathf.Min(lowest, at.y);
            highest = Mathf.Max(highest, at.y);
            // x is measured from 6, the line both waypoints lie on.
            widest = Mathf.Max(widest, Mathf.Abs(at.x - 6));
        }
        Assert.InRange(lowest, -5, -4);    // turned within a unit of waypoint 1, (6, -5)
        Assert.InRange(highest, 3, 4);     // and of waypoint 2, (6, 4)
        Assert.True(widest < 0.5f);
    }

    [Fact]
    public void AGuardThatSeesThePlayerAlertsTheGuardsWithinTenUnits()
    {
        var room = Scene.Room();
        var near = Scene.Guard(room, 9, -5, 2);
        var far = Scene.Guard(room, -10, -6, 3);
        Scene.Run(1.5f);
        // Only the room's guard sees the player. The near guard joins through the alert, while the
        // far one at (-10, -6) does not.
        room.Player.transform.position = new Vector3(2, 4, 0);   // seen by the room's guard alone
        Assert.True(StealthTests.Until(() => room.Guard.GetComponent<Enemy>().InCombat, 1));
        Scene.Run(0.1f);
        Assert.True(near.InCombat);
        Assert.Equal("!", StealthTests.Sign(near.gameObject));
        Assert.False(far.InCombat);
    }

    [Fact]
    public void ARangedGuardThrowsABottleThatHurtsAndLeavesAPuddleThatABurningBoomerangSetsAlight()
    {
        var room = Scene.Room();
        Scene.Guard(room, -6, 4, 2, Enemy.AttackType.ranged);
        Scene.Run(0.1f);
        room.Player.transform.position = new Vector3(-6, -3, 0);
        // The bottle costs the player 1 health.
        Assert.True(StealthTests.Until(() => PlayerState.health == 9, 4));
        var puddle = Object.FindObjectsOfType<Puddle>().Single();
        Assert.True(Vector3.Distance(puddle.transform.position, new Vector3(-6, -3, 0)) < 1);   // where the bottle met the player
        Scene.Run(0.5f);   // knocked back against the bottom wall, where it stops
        Assert.InRange(room.Player.transform.position.y, -7f, -6.5f);

        var halfway = (puddle.transform.position + room.Player.transform.position) / 2;
        Scene.FirePickup(halfway.x, halfway.y);
        Scene.Throw(puddle.transform.position);   // through the fire pick-up
        Assert.True(StealthTests.Until(() => puddle.transform.childCount == 1, 1));   // on fire
        Scene.Run(0.1f);
        // The burning puddle is a blocked cell in the player's AStar grid.
        Assert.False(room.Player.GetComponent<AStar>().legalPositionInGrid(puddle.transform.position));
        Scene.Run(3);
        // Unity's bool test on a destroyed object is false, so this checks the puddle is gone
        // within three seconds.
        Assert.False(puddle);
    }

    [Fact]
    public void ABombGuardThrowsABombThatLiesInTheGuardsWayAndBlowsUp()
    {
        var room = Scene.Room();
        Scene.Guard(room, -6, 4, 2, Enemy.AttackType.ranged, bomb: true);
        Scene.Run(0.1f);
        room.Player.transform.position = new Vector3(-6, -3, 0);
        Assert.True(StealthTests.Until(() => Object.FindObjectsOfType<Bomb>().Length == 1, 3));
        Scene.Run(0.5f);
        var bomb = Object.FindObjectsOfType<Bomb>().Single();
        Assert.False(room.Player.GetComponent<AStar>().legalPositionInGrid(bomb.transform.position));
        // The bomb's blast takes the player from 10 to 5.
        Assert.True(StealthTests.Until(() => PlayerState.health == 5, 1));
    }

    [Theory]
    [InlineData(Enemy.AttackType.melee, "Splitter")]        // its sword
    [InlineData(Enemy.AttackType.ranged, "HealthPickup")]
    public void ADeadGuardDropsItsSwordOrAHealthPickup(Enemy.AttackType attackType, string dropTag)
    {
        var room = Scene.Room();
        var guard = room.Guard.GetComponent<Enemy>();
        guard.attackType = attackType;
        Scene.Run(0.1f);
        guard.takeDamage(5);
        Scene.Run(0.1f);
        Assert.True(room.Guard.transform.GetChild(4).GetComponent<Canvas>().enabled);   // the health bar, once hurt
        // Losing 5 of 15 leaves the bar 10/15 full, checked to three places.
        Assert.Equal(10 / 15f, room.Guard.GetComponent<EnemyHealthBar>().healthBarFill.fillAmount, 3);
        Random.InitState(2);   // a ranged guard drops a pickup two times in three: this time it does
        guard.takeDamage(10);
        Scene.Run(0.1f);
        Assert.False(guard.Alive);
        // Single requires exactly one object with the drop's tag, and it must lie within 2.5 of
        // the dead guard.
        var drop = GameObject.FindGameObjectsWithTag(dropTag).Single();
        Assert.True(Vector3.Distance(drop.transform.position, room.Guard.transform.position) < 2.5f);
        Scene.Run(3);
        Assert.False(room.Guard);
    }

    [Fact]
    public void TheHealthPickupHealsThePlayerWhoWalksOntoIt()
    {
        var room = Scene.Room();
        var guard = room.Guard.GetComponent<Enemy>();
        guard.attackType = Enemy.AttackType.ranged;
        Scene.Run(0.1f);
        room.Player.GetComponent<PlayerState>().TriggerKnockbackAndTakeDamage(4, Vector3.right);
        Random.InitState(2);   // as above: a pickup drops
        guard.takeDamage(15);
        Scene.Run(0.5f);
        var pickup = GameObject.FindGameObjectWithTag("HealthPickup");
        room.Player.transform.position = pickup.transform.position;
        Scene.Run(0.1f);
        // The player first loses 4 of its 10, so reading 8 shows the pickup heals 2 and is used
        // up.
        Assert.Equal(8, PlayerState.health);
        Assert.False(pickup);
    }
}
