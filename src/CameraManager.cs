using UnityEngine;

/// <summary>
/// Takes the main camera away from OldCameraController for the scripted moves: zooming onto a
/// tutorial's object and back, and panning out of the room when the player leaves it. While it
/// moves the camera the follow controller is switched off. It moves the camera by the change of
/// its own planned position each frame, so a CameraShake offset on top of it is kept.
/// </summary>
public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// The four ways out of a room.
    /// </summary>
    public enum Directions
    {
        Up, Down, Left, Right
    }

    private enum Move
    {
        None, Zoom, Return, Exit
    }

    /// <summary>
    /// The orthographic size of the close view of a tutorial's object.
    /// </summary>
    private const float zoomedSize = 6f;
    private const float zoomTime = 0.75f;
    private const float returnTime = 0.75f;
    private const float exitTime = 1f;
    /// <summary>
    /// Short moves still go at least this fast, in units per second.
    /// </summary>
    private const float minPanSpeed = 8f;
    /// <summary>
    /// The screen's width over its height, for how far a sideways exit has to go to leave the
    /// room's view.
    /// </summary>
    private const float screenAspect = 16f / 9f;

    /// <summary>
    /// False from setDirection until the camera has left the room; SceneChanger then loads the
    /// next scene.
    /// </summary>
    public static bool atPosition { get; private set; }

    /// <summary>
    /// False from zoomOnTarget until returnToStart has brought the camera back.
    /// </summary>
    public bool atStartPos { get; private set; }

    private Camera cam;
    private OldCameraController follow;

    /// <summary>
    /// Where the camera was, and its size, when it was first taken away from following.
    /// </summary>
    private bool awayFromStart;
    private Vector3 startPosition;
    private float startSize;

    private Move move = Move.None;
    /// <summary>
    /// Where the camera would be without any shake, while a move runs.
    /// </summary>
    private Vector3 plannedPosition;
    private Vector3 goalPosition;
    private float goalSize;
    private float positionSpeed;
    private float sizeSpeed;

    void Awake()
    {
        cam = GetComponent<Camera>();
        follow = GetComponent<OldCameraController>();
        atPosition = false;
        atStartPos = true;
    }

    /// <summary>
    /// Sends the main camera out of the room the given way, one screen's length; atPosition turns
    /// true once it is there.
    /// </summary>
    public static void setDirection(Directions direction)
    {
        atPosition = false;
        Camera.main.GetComponent<CameraManager>().exitRoom(direction);
    }

    /// <summary>
    /// Moves and zooms the camera onto a tutorial's object.
    /// </summary>
    public void zoomOnTarget(Vector3 target)
    {
        if (!awayFromStart)
        {
            awayFromStart = true;
            startPosition = transform.position;
            startSize = cam.orthographicSize;
        }
        atStartPos = false;
        startMove(Move.Zoom, new Vector3(target.x, target.y, transform.position.z), zoomedSize, zoomTime);
    }

    /// <summary>
    /// Brings the camera back to where it was before the zoom; atStartPos turns true once it is
    /// there and the camera follows the player again.
    /// </summary>
    public void returnToStart()
    {
        if (!awayFromStart)
        {
            atStartPos = true;
            return;
        }
        atStartPos = false;
        startMove(Move.Return, startPosition, startSize, returnTime);
    }

    private void exitRoom(Directions direction)
    {
        float height = 2f * cam.orthographicSize;
        Vector3 way;
        switch (direction)
        {
            case Directions.Up:
                way = new Vector3(0f, height, 0f);
                break;
            case Directions.Down:
                way = new Vector3(0f, -height, 0f);
                break;
            case Directions.Left:
                way = new Vector3(-height * screenAspect, 0f, 0f);
                break;
            default:
                way = new Vector3(height * screenAspect, 0f, 0f);
                break;
        }
        Vector3 from = move.Equals(Move.None) ? transform.position : plannedPosition;
        startMove(Move.Exit, from + way, cam.orthographicSize, exitTime);
    }

    private void startMove(Move kind, Vector3 goal, float size, float duration)
    {
        if (move.Equals(Move.None))
        {
            plannedPosition = transform.position;
        }
        if (follow != null)
        {
            follow.enabled = false;
        }
        move = kind;
        goalPosition = goal;
        goalSize = size;
        positionSpeed = Mathf.Max(Vector3.Distance(plannedPosition, goal) / duration, minPanSpeed);
        sizeSpeed = Mathf.Abs(cam.orthographicSize - size) / duration;
    }

    void Update()
    {
        if (move.Equals(Move.None))
        {
            return;
        }
        // Scaled time, so the camera waits while the game is paused.
        Vector3 next = Vector3.MoveTowards(plannedPosition, goalPosition, positionSpeed * Time.deltaTime);
        transform.position = transform.position + (next - plannedPosition);
        plannedPosition = next;
        cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, goalSize, sizeSpeed * Time.deltaTime);

        if (plannedPosition != goalPosition || cam.orthographicSize != goalSize)
        {
            return;
        }
        Move arrived = move;
        move = Move.None;
        if (arrived.Equals(Move.Exit))
        {
            // The follow controller stays off: the next scene is about to load.
            atPosition = true;
        }
        else if (arrived.Equals(Move.Return))
        {
            awayFromStart = false;
            atStartPos = true;
            if (follow != null)
            {
                follow.enabled = true;
            }
        }
        // After a zoom the camera stays on the object until returnToStart.
    }
}
