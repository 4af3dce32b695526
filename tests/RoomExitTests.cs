/*
 * Checks keys, locked doors and exits. The player walks into the door; a key is taken only when
 * the door accepts it; the scene changes only once no key lies in the room and no guard lives.
 * SceneController.spawnPoint carries the door's spawn index to the next room, where the player
 * starts at that point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Rooms (job 10): keys, locked doors, spawn points and leaving a room.</summary>
public class RoomExitTests
{
    /// <summary>
    /// Walking right for 1.2 s is expected to carry the player over the room's key.
    /// </summary>
    internal static void PickUpTheKey()
    {
        Host.Hold(KeyCode.D);
        Scene.Run(1.2f);
        Host.Release(KeyCode.D);
    }

    /// <summary>Walks the player up into the door from just below it.</summary>
    internal static void WalkIntoTheDoor(RoomObjects room, float seconds)
    {
        // Letting Start run first keeps it from moving the player back to the spawn point after
        // the move below.
        Host.Step();     // the player's Start puts it on its spawn point first
        room.Player.transform.position = room.Door.transform.position + new Vector3(0, -1.6f, 0);
        Host.Hold(KeyCode.W);
        Scene.Run(seconds);
    }

    internal static string ActiveScene => SceneManager.GetActiveScene().name;

    [Theory]
    [InlineData(false)]   // no key: the locked door stays shut
    [InlineData(true)]    // the room's key still lies there (the player holds another)
    public void TheDoorKeepsThePlayerInWithoutAKeyOrWhileAKeyLiesInTheRoom(bool holdsKey)
    {
        var room = Scene.Room();
        Host.Step();
        room.Door.GetComponent<LockedDoor>().spawnIndex = 2;
        if (holdsKey) room.Player.GetComponent<PlayerState>().addKeys(1);
        // The guard is killed so only the key rules decide whether the door opens.
        room.Guard.GetComponent<Health>().health = 0;

        WalkIntoTheDoor(room, 3f);
        Assert.Equal(Room.SceneName, ActiveScene);
        Assert.False(SceneChanger.tryingToExit);
        // The door records its spawn index only when the player holds a key, even though it stays
        // shut because the room's key still lies there.
        Assert.Equal(holdsKey ? 2 : 1, SceneController.spawnPoint);
    }

    [Fact]
    public void APickedUpKeyCountsTheLockedDoorTakesOneAndLetsThePlayerOutOnceNoGuardLives()
    {
        var room = Scene.Room();
        room.Door.GetComponent<LockedDoor>().spawnIndex = 2;
        PickUpTheKey();
        Assert.Equal(1, PlayerState.keyCount);
        Assert.Equal(1, SceneController.numKeys);
        Assert.True(room.UI.transform.Find("Key Canvas").GetChild(2).GetComponent<Image>().color.a > 0f);
        // A second key is given so the door can take one and the count falls back to 1.
        room.Player.GetComponent<PlayerState>().addKeys(1);

        WalkIntoTheDoor(room, 1f);
        Assert.Equal(1, PlayerState.keyCount);
        Assert.Equal(2, SceneController.spawnPoint);
        Assert.Equal(Room.SceneName, ActiveScene);
        Assert.False(SceneChanger.tryingToExit);

        // With the guard alive the door has already taken its key, so killing it lets the player
        // out with no second key taken.
        room.Guard.GetComponent<Health>().health = 0;
        Assert.True(Host.RunUntil(() => ActiveScene == Room.NextSceneName, 2.5f));
        Assert.Equal(1, PlayerState.keyCount);
    }

    [Fact]
    public void ALockedDoorWithoutAWayOutTakesOneKeyAndOpens()
    {
        var room = Scene.Room();
        var door = Scene.InnerDoor(-8, -2);
        Host.Step();
        // Two keys held, one taken when the door opens, leaving 1.
        room.Player.GetComponent<PlayerState>().addKeys(2);
        Host.Hold(KeyCode.W);
        Scene.Run(0.8f);
        Assert.True(door.GetComponent<Animator>().GetBool("Open"));
        Assert.Equal(1, PlayerState.keyCount);
        Assert.Equal(1, SceneController.numKeys);
    }

    [Fact]
    public void ADoorWithoutASceneNameLoadsItsBuildIndex()
    {
        var room = Scene.Room();
        Host.Step();
        // With no scene name the door falls back to build index 3, which this build maps to
        // CreditsScene.
        room.Door.GetComponent<SceneChanger>().sceneName = "";   // an empty inspector field
        room.Door.GetComponent<SceneChanger>().sceneNumber = 3;
        room.Player.GetComponent<PlayerState>().addKeys(1);
        Object.Destroy(room.Key);
        room.Guard.GetComponent<Health>().health = 0;
        WalkIntoTheDoor(room, 2.5f);
        Assert.Equal("CreditsScene", ActiveScene);
    }

    [Fact]
    public void OnABuildUpLevelTheDoorLoadsTheSceneAtOnceWithoutPanning()
    {
        var room = Scene.Room();
        room.Player.GetComponent<PlayerController>().buildUpLevel = true;
        room.Door.GetComponent<LockedDoor>().isLocked = false;
        Object.Destroy(room.Key);
        Object.Destroy(room.Guard);
        Host.Step();
        room.Player.transform.position = room.Door.transform.position + new Vector3(0, -0.3f, 0);

        // At 2.9 s the exit has not started; by 3.4 s it has, and three more frames load the next
        // scene with no pan.
        Scene.Run(2.9f);     // the walk-in starts after three seconds
        Assert.False(SceneChanger.tryingToExit);
        Assert.True(Host.RunUntil(() => SceneChanger.tryingToExit, 0.5f));
        Host.Step(3);
        Assert.Equal(Room.NextSceneName, ActiveScene);
    }

    [Theory]
    [InlineData(1, 5f)]
    [InlineData(2, -8f)]
    public void ThePlayerStartsAtTheSpawnPointOfTheDoorItCameThrough(int spawnPoint, float x)
    {
        var room = Scene.Room();
        SceneController.spawnPoint = spawnPoint;
        // Only the first spawn point is moved to x = 5, so spawn point 2 leaves the player at x =
        // -8.
        room.SpawnPoint.transform.position = new Vector3(5, 5, 0);
        Host.Step();
        Assert.Equal(x, room.Player.transform.position.x);
    }
}
