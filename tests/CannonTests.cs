using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Cannons: a cannon level's cannon spots, turns and fires at the player; a tutorial one fires on its own.</summary>
public class CannonTests
{
    /// <summary>Runs frames with the cannon's animator running its events; returns the balls it fired.</summary>
    static HashSet<CannonBall> Run(Cannon cannon, float seconds)
    {
        var balls = new HashSet<CannonBall>();
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            Scene.Run(Host.FrameTime);
            Scene.CannonFrame(cannon);
            balls.UnionWith(Object.FindObjectsOfType<CannonBall>());
        }
        return balls;
    }

    [Fact]
    public void ACannonLevelsCannonSpotsThePlayerRaisesTheFlagTurnsAndFiresBallsThatHurt()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, -10, 5, 1);
        var cannon = Scene.Cannon(room, 4, 6, true);   // it faces the room's centre
        Object.Destroy(room.Guard);
        Scene.Run(0.1f);
        room.Player.transform.position = new Vector3(2, -2, 0);
        var balls = Run(cannon, 1.5f);
        Assert.True(flag.IsRaised);
        Assert.NotEmpty(balls);
        Assert.Equal(5, PlayerState.health);
        var toPlayer = room.Player.transform.position - cannon.transform.position;    // where the ball knocked it
        float facing = 450 + Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg;     // 90 + its bearing
        Assert.InRange(cannon.transform.rotation.eulerAngles.z, facing - 10, facing + 10);   // turning toward it
    }

    [Theory]
    [InlineData(-4f, -1f, false)]   // the pillar, an "Inner Wall", is between
    [InlineData(10f, 5f, true)]    // in sight, but more than 60 degrees off the way the cannon faces
    public void ACannonFiresOnlyAtAPlayerInSightAndInFront(float x, float y, bool spots)
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, -10, 5, 1);
        var cannon = Scene.Cannon(room, 4, 6, true);
        Object.Destroy(room.Guard);
        Scene.Run(0.1f);
        room.Player.transform.position = new Vector3(x, y, 0);
        var balls = Run(cannon, 3);
        Assert.Equal(spots, flag.IsRaised);
        Assert.Empty(balls);
        Assert.Equal(10, PlayerState.health);
    }

    [Fact]
    public void ATutorialCannonFiresOnItsOwnEverySecondUntilStopped()
    {
        var room = Scene.Room();
        var cannon = Scene.Cannon(room, -10, -6.5f, false, Cannon.Directions.right);
        Scene.Run(0.1f);
        cannon.constantFire();
        var balls = Run(cannon, 2.5f);
        Assert.Equal(2, balls.Count);
        Assert.Contains(balls, b => b && b.GetComponent<Rigidbody2D>().velocity.Equals(new Vector2(20, 0)));   // straight right
        cannon.stopConstantFire();
        Assert.Empty(Run(cannon, 2).Except(balls));
    }
}
