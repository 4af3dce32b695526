using TMPro;
using UnityEngine;
using Xunit;

/// <summary>What the room's patrolling guard hears and sees, through Enemy.Update.</summary>
public class StealthTests
{
    /// <summary>Starts the room and runs until the guard has turned at waypoint 1 and walks up x = 6.2,
    /// facing up, at about (6.2, -3.3).</summary>
    static RoomObjects GuardWalkingUp()
    {
        var room = Scene.Room();
        Scene.Run(1.5f);
        return room;
    }

    /// <summary>Runs frames (the player's animator following) until the condition holds; false if it never did.</summary>
    public static bool Until(System.Func<bool> condition, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds && !condition(); t += Host.FrameTime) Scene.Run(Host.FrameTime);
        return condition();
    }

    public static string Sign(GameObject guard) => guard.transform.Find("Stealth Text").GetComponentInChildren<TextMeshProUGUI>().text;

    [Fact]
    public void APatrollingGuardThatHearsThePlayerWalkBehindItStartsToScan()
    {
        var room = GuardWalkingUp();
        var guard = room.Guard.GetComponent<Enemy>();
        room.Player.transform.position = new Vector3(4.5f, -5.5f, 0);
        Scene.Run(0.2f);
        Assert.False(guard.InCombat);   // standing still, the player makes no noise
        Host.Hold(KeyCode.A);
        Assert.True(Until(() => guard.InCombat, 0.5f));
        Assert.NotEqual("!", Sign(room.Guard));   // scanning, not chasing
        Assert.Null(Enemy.flagRunner);
    }

    [Theory]
    [InlineData(2f, 4f, true)]       // ahead, within the cone, nothing between
    [InlineData(-2f, 4f, false)]     // as far ahead, but the pillar (an "Inner Wall") is between
    [InlineData(6f, -6.5f, false)]   // close, behind its back
    public void AGuardChasesThePlayerItFacesWithNoWallBetween(float x, float y, bool chases)
    {
        var room = GuardWalkingUp();
        var guard = room.Guard.GetComponent<Enemy>();
        room.Player.transform.position = new Vector3(x, y, 0);
        bool spotted = Until(() => guard.InCombat, 3f);
        Assert.Equal(chases, spotted);
        if (chases) Assert.Equal("!", Sign(room.Guard));
    }

    [Fact]
    public void AGuardThatSeesThePlayerRunsForTheFlagWhereThereIsOne()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, 9, 5, 1);
        Scene.Run(1.5f);
        var guard = room.Guard.GetComponent<Enemy>();
        room.Player.transform.position = new Vector3(2, 4, 0);
        Assert.True(Until(() => guard.InCombat, 1f));
        Assert.Same(room.Guard, Enemy.flagRunner);
        float before = Vector3.Distance(room.Guard.transform.position, flag.transform.position);
        Scene.Run(0.5f);
        Assert.True(Vector3.Distance(room.Guard.transform.position, flag.transform.position) < before - 1);
    }
}
