// The player's part of what a scene holds beyond the example's room: the build-up level's player.
public static partial class Scene
{
    /// <summary>A build-up level: the example's room with the player's buildUpLevel ticked in the inspector
    /// (read only in Update, so ticking it before the first frame is as the scene holds it).</summary>
    public static RoomObjects BuildUpLevel()
    {
        var room = Room();
        room.Player.GetComponent<PlayerController>().buildUpLevel = true;
        return room;
    }
}
