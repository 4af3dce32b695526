/*
 * Builds a room with a flag through Scene.Flag and checks how the flag is raised, how its timer
 * calls henchmen in waves, and how it comes down, either lowered or taken by the player. The state
 * read is Enemy.flagRunner plus the flag's IsRaised and FlagTaken.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The alarm flag: raised by the first guard that sees the player, it calls henchmen in waves.</summary>
public class FlagTests
{
    [Fact]
    public void TheFirstGuardThatSeesThePlayerRunsToTheFlagAndRaisesIt()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, 9, 0, 1, new Vector2(10, -6));
        var guard = room.Guard.GetComponent<Enemy>();
        Scene.Run(1.5f);
        room.Player.transform.position = new Vector3(2, 4, 0);   // ahead of the guard walking up x = 6.2
        Assert.True(StealthTests.Until(() => flag.IsRaised, 3));
        Assert.True(Vector3.Distance(room.Guard.transform.position, flag.transform.position) < 2);
        // The static flagRunner is cleared once the flag is up.
        Assert.Null(Enemy.flagRunner);
        Scene.Run(0.1f);
        Assert.True(guard.InCombat);
        Assert.Equal("!", StealthTests.Sign(room.Guard));
    }

    [Fact]
    public void ARaisedFlagCallsAWaveOfHenchmenEveryTenSecondsUntilMaxWaves()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, 9, 0, 1, new Vector2(10, -6), new Vector2(10, 6));
        Scene.Run(0.1f);
        flag.raiseFlag();
        // At 9.8 s only the room's guard exists; by 10.1 s the wave has arrived, so it is called
        // at about ten seconds.
        Scene.Run(9.8f);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Scene.Run(0.3f);
        var henchmen = Object.FindObjectsOfType<Enemy>().Where(e => e.gameObject != room.Guard).ToArray();
        Assert.Equal(2, henchmen.Length);
        Assert.All(henchmen, h => Assert.True(h.InCombat));
        // The two henchmen get ids 2 and 3 in either order, which is why the ids are sorted before
        // comparing.
        Assert.Equal(new[] { 2, 3 }, henchmen.Select(h => h.id).OrderBy(i => i));
        Assert.True(flag.FlagTaken);   // maxWaves reached: the flag comes down for good
    }

    [Fact]
    public void AFlagLoweredWhileStillGoingUpComesBackDown()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, 9, 0, 1, new Vector2(10, -6));
        Scene.Run(0.1f);
        var idle = flag.transform.Find("Idle Flag");
        // The idle flag's position before raising is the lowered spot it must return to, within
        // 0.1.
        var lowered = idle.position;
        flag.raiseFlag();
        Scene.Run(0.2f);
        flag.lowerFlag();
        Scene.Run(1);
        Assert.True(Vector3.Distance(lowered, idle.position) <= 0.1f, idle.position.ToString());
        Assert.True(idle.gameObject.activeSelf);
    }

    [Fact]
    public void ThePlayerWhoTouchesTheFlagTakesItAndNoWaveComes()
    {
        var room = Scene.Room();
        var flag = Scene.Flag(room, -6, -4, 1, new Vector2(10, -6));
        Scene.Run(0.1f);
        flag.raiseFlag();
        Host.Hold(KeyCode.D);   // from the spawn point (-8, -4) into the flag
        Assert.True(StealthTests.Until(() => flag.FlagTaken, 1));
        Host.Release(KeyCode.D);
        // Ten seconds is past the time the wave came in the wave test, yet no henchman appears.
        Scene.Run(10);
        Assert.False(flag.IsRaised);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(0, flag.transform.childCount - 1);   // the flag's sprites are gone; the timer stays
    }
}
