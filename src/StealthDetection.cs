using UnityEngine;

/// <summary>
/// What a guard sees, hears and remembers. Enemy asks it every frame whether the player is in
/// sight and whether a noise was heard; sound makers report their noises to it through
/// registerSound. It keeps the last place the player was seen, by this guard or, through an alert,
/// by another, and the last place a noise came from.
/// </summary>
public class StealthDetection : MonoBehaviour
{
    /// <summary>
    /// Who put the player at LastSeenPlayerPos: this guard's own eyes, or another guard's alert.
    /// </summary>
    public enum Source
    {
        Self,
        Others
    }

    /// <summary>
    /// Shown at the last seen position while the guard chases it.
    /// </summary>
    public GameObject lastSeenMarkerPrefab;

    /// <summary>
    /// The same as Enemy's lookDistance. It is beyond the 16 units a ranged guard attacks from,
    /// so a guard can see every player it may attack.
    /// </summary>
    private const float lookDistance = 20f;
    /// <summary>
    /// The cone reaches 60 degrees to each side of the way the sprite faces, 120 degrees in all.
    /// </summary>
    private const float halfViewAngle = 60f;
    /// <summary>
    /// The wall ray starts this far toward the target, as in Enemy.inLineOfSight, so a wall the
    /// guard's own sprite overlaps does not blind it.
    /// </summary>
    private const float rayStartOffset = 1f;

    private Animator animator;
    private Vector3 lastSeenPlayerPos;
    private Vector3 lastHeardPos;
    private Source sourceOfLastSeen;
    private bool heardSomething;
    private bool playerInSight;
    private bool seenPositionKnown;
    private bool heardPositionKnown;
    private Vector3 lookDirection = new Vector3(0f, -1f, 0f);
    private GameObject lastSeenMarker;

    public Vector3 LastSeenPlayerPos
    {
        get { return lastSeenPlayerPos; }
        set
        {
            lastSeenPlayerPos = value;
            seenPositionKnown = true;
        }
    }

    public Vector3 LastHeardPos
    {
        get { return lastHeardPos; }
    }

    public Source SourceOfLastSeen
    {
        set { sourceOfLastSeen = value; }
    }

    void Start()
    {
        // Until something is seen or heard, both memories point at the guard's starting place, so
        // a guard that starts out scanning searches around its own post.
        if (!seenPositionKnown)
        {
            lastSeenPlayerPos = transform.position;
        }

        if (!heardPositionKnown)
        {
            lastHeardPos = transform.position;
        }
    }

    void OnDestroy()
    {
        // A guard that dies while chasing never finishes its scan, so its marker goes with it.
        DestroyLastSeenGraphic();
    }

    /// <summary>
    /// A noise was made at position. The caller has already limited it to its radius. It stays
    /// heard until acknowledgeSound, so one noise gives one reaction.
    /// </summary>
    public void registerSound(GameObject source, Vector3 position)
    {
        lastHeardPos = position;
        heardPositionKnown = true;
        heardSomething = true;
    }

    public bool hearSomething()
    {
        return heardSomething;
    }

    public void acknowledgeSound()
    {
        heardSomething = false;
    }

    /// <summary>
    /// True when position is within lookDistance, inside the cone around the way the sprite faces,
    /// and no inner or outer wall is in between. When position is the player's, the answer is
    /// remembered for lostPlayerSight, and a sighting sets LastSeenPlayerPos with this guard as its
    /// source.
    /// </summary>
    public bool canSeeThisPosition(Vector3 position)
    {
        bool seen = inSight(position);
        if (isPlayerPosition(position))
        {
            playerInSight = seen;
            if (seen)
            {
                LastSeenPlayerPos = position;
                sourceOfLastSeen = Source.Self;
            }
        }

        return seen;
    }

    /// <summary>
    /// True while the place the guard chases is not where it sees the player now: the player is
    /// out of its sight, or the place came from another guard's alert.
    /// </summary>
    public bool lostPlayerSight()
    {
        return !playerInSight || sourceOfLastSeen == Source.Others;
    }

    /// <summary>
    /// Puts the marker at LastSeenPlayerPos, creating it on the first call of a chase.
    /// </summary>
    public void DisplayLastSeenPosition()
    {
        if (lastSeenMarkerPrefab == null)
        {
            return;
        }

        if (lastSeenMarker == null)
        {
            lastSeenMarker = Instantiate(lastSeenMarkerPrefab, lastSeenPlayerPos, Quaternion.identity);
        }
        else
        {
            lastSeenMarker.transform.position = lastSeenPlayerPos;
        }
    }

    public void DestroyLastSeenGraphic()
    {
        if (lastSeenMarker != null)
        {
            Destroy(lastSeenMarker);
        }

        lastSeenMarker = null;
    }

    /// <summary>
    /// The unit vector the sprite faces, from the Animator's Horizontal and Vertical. While both
    /// are zero (the guard stands idle) the sprite keeps the last way it faced; before it has
    /// faced anywhere, that is down, toward the front sprite.
    /// </summary>
    public Vector3 spriteLookDirection()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }

        if (animator != null)
        {
            var facing = new Vector3(animator.GetFloat("Horizontal"), animator.GetFloat("Vertical"), 0f);
            if (facing.magnitude > 0.01f)
            {
                lookDirection = facing.normalized;
            }
        }

        return lookDirection;
    }

    private bool inSight(Vector3 position)
    {
        Vector3 toTarget = position - transform.position;
        toTarget.z = 0f;
        float distance = toTarget.magnitude;
        if (distance > lookDistance)
        {
            return false;
        }

        if (distance > 0f && Vector3.Angle(spriteLookDirection(), toTarget) > halfViewAngle)
        {
            return false;
        }

        return noWallBetween(toTarget, distance);
    }

    /// <summary>
    /// Only objects tagged as inner or outer walls block the line. The ray ends at the target, so a
    /// wall behind the target does not hide it.
    /// </summary>
    private bool noWallBetween(Vector3 toTarget, float distance)
    {
        if (distance <= rayStartOffset)
        {
            return true;
        }

        Vector3 direction = toTarget / distance;
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position + direction * rayStartOffset, direction,
            distance - rayStartOffset);
        foreach (RaycastHit2D hit in hits)
        {
            string wallTag = hit.collider.gameObject.tag;
            if (wallTag == "Inner Wall" || wallTag == "Outer Wall")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Enemy asks about the position of the player's root object.
    /// </summary>
    private bool isPlayerPosition(Vector3 position)
    {
        GameObject player = PlayerController.Player;
        if (player == null)
        {
            return false;
        }

        return player.transform.root.position == position || player.transform.position == position;
    }
}
