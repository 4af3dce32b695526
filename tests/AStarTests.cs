using UnityEngine;
using Xunit;

/// <summary>The guards' paths (AStar on the player object), as a chasing guard takes them.</summary>
public class AStarTests
{
    [Fact]
    public void AChasingGuardWalksAroundAWallToThePlayerAndIsNeverInsideIt()
    {
        var room = Scene.Room();
        var wall = Scene.InnerWall(room, 3, -3.25f, 1, 8.5f).GetComponent<Collider2D>();   // x 2.5..3.5, y -7.5..1
        Scene.Run(0.1f);
        room.Player.transform.position = new Vector3(-1, -4, 0);
        room.Guard.GetComponent<Enemy>().initialize(2, true);   // as the flag starts its henchmen: chasing
        var feet = room.Guard.transform.Find("Terrain Collider").GetComponent<Collider2D>();
        float deepest = 0, nearest = float.MaxValue;
        for (int frame = 0; frame < 240; frame++)
        {
            Scene.Run(Host.FrameTime);
            Bounds a = feet.bounds, b = wall.bounds;
            deepest = Mathf.Max(deepest, Mathf.Min(Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x),
                Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y)));
            nearest = Mathf.Min(nearest, Vector3.Distance(room.Guard.transform.position, room.Player.transform.position));
        }
        Assert.True(nearest < 2, $"the guard came no nearer than {nearest}");
        Assert.True(deepest < 0.1f, $"the guard's feet went {deepest} into the wall");
    }

    [Fact]
    public void APlaceIsLegalInsideTheCornersOffTheObstaclesAndOffOtherGuards()
    {
        var room = Scene.Room();
        var aStar = room.Player.GetComponent<AStar>();
        Scene.Run(0.1f);
        Assert.True(aStar.legalPositionInGrid(new Vector3(0, 4.5f, 0)));
        Assert.False(aStar.legalPositionInGrid(new Vector3(0, 2, 0)));      // in the pillar
        Assert.False(aStar.legalPositionInGrid(new Vector3(0.9f, 1.1f, 0)));  // in its corner
        Assert.False(aStar.legalPositionInGrid(new Vector3(13, 0, 0)));     // outside the corners
        var feet = room.Guard.transform.Find("Terrain Collider").position;
        Assert.True(aStar.legalPositionInGrid(feet, 1));                    // the guard's own place
        Assert.False(aStar.legalPositionInGrid(feet, 2));                   // taken, for another guard

        Object.Destroy(room.InnerWalls[0]);
        Scene.Run(0.1f);
        Assert.True(aStar.legalPositionInGrid(new Vector3(0, 2, 0)));       // a destroyed obstacle frees it
    }
}
