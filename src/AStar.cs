using System.Collections.Generic;
using Priority_Queue;
using UnityEngine;

/// <summary>
/// Path finding for the guards. It sits on the player object and lays a grid of 0.4-unit cells over
/// the play area between the corner transforms, with the same cells and indices as PotentialFields.
/// A cell is blocked when the bounds of an obstacle collider cover any part of it. Guards ask for
/// their next step with moveDirection; the requests are queued and answered in a later Update,
/// through Enemy.setMoveDirection, with the first step of an A* path over the free cells.
/// </summary>
public class AStar : MonoBehaviour
{
    /// <summary>
    /// World units per grid cell, as in PotentialFields.
    /// </summary>
    private const float nodeSize = 0.4f;
    private const float straightCost = 1f;
    private const float diagonalCost = 1.41421356f;
    /// <summary>
    /// A mover this close to its target gets a zero step: it has arrived.
    /// </summary>
    private const float arrivedDistance = 0.05f;
    /// <summary>
    /// Bounds that end exactly on a cell edge only touch the next cell, so they do not cover it.
    /// </summary>
    private const float edgeTolerance = 0.0001f;

    public List<Collider2D> Obstacles = new List<Collider2D>(); //set in the unity editor
    public Transform topLeft;
    public Transform topRight;
    public Transform bottomLeft;
    public Transform bottomRight;

    private int xLength;
    private int yLength;
    private bool[,] blocked;

    /// <summary>
    /// The guards in the scene, looked up once a frame for legalPositionInGrid(pos, id).
    /// </summary>
    private Enemy[] guards;

    private class Request
    {
        public Enemy enemy;
        public GameObject mover;
        public Vector3 target;
    }

    /// <summary>
    /// One open request per guard; a newer request from the same guard replaces the older one.
    /// </summary>
    private List<Request> requests = new List<Request>();

    private static readonly int[] neighbourX = { 1, -1, 0, 0, 1, 1, -1, -1 };
    private static readonly int[] neighbourY = { 0, 0, 1, -1, 1, -1, 1, -1 };

    private void Start()
    {
        setUpGrid();
    }

    private void Update()
    {
        // Destroyed obstacles are pruned first, so the grid never reads a destroyed collider's
        // bounds.
        UpdateObstaclesList();
        setUpGrid();
        updateBlockedCells();
        guards = FindObjectsOfType<Enemy>();
        answerRequests();
    }

    /// <summary>
    /// True when pos lies inside the corners, on a grid cell that no obstacle covers.
    /// </summary>
    public bool legalPositionInGrid(Vector3 pos)
    {
        ensureGrid();
        if (pos.x < bottomLeft.position.x || pos.x > bottomRight.position.x
            || pos.y < bottomLeft.position.y || pos.y > topLeft.position.y)
        {
            return false;
        }

        var index = indices(pos);
        // Truncation drops the partial cells at the right and top edges, so a position there is
        // on no cell.
        if (!inGrid(index.x, index.y))
        {
            return false;
        }

        return !blocked[index.x, index.y];
    }

    /// <summary>
    /// As legalPositionInGrid(pos), for the guard with the given Enemy.id: a cell that another
    /// living guard stands on is not free for it. The guard's own cells are.
    /// </summary>
    public bool legalPositionInGrid(Vector3 pos, int id)
    {
        if (!legalPositionInGrid(pos))
        {
            return false;
        }

        var index = indices(pos);
        return !occupiedByOtherGuard(index.x, index.y, id);
    }

    /// <summary>
    /// Queues a request for the next step from the mover's position toward target. The mover is a
    /// guard or its "Terrain Collider" child. The answer is given in a later Update, through the
    /// guard's Enemy.setMoveDirection; it is zero when there is no path.
    /// </summary>
    public void moveDirection(Vector3 target, GameObject mover)
    {
        if (mover == null)
        {
            return;
        }

        var enemy = mover.GetComponentInParent<Enemy>();
        if (enemy == null)
        {
            return;
        }

        foreach (var request in requests)
        {
            if (request.enemy == enemy)
            {
                request.mover = mover;
                request.target = target;
                return;
            }
        }

        requests.Add(new Request { enemy = enemy, mover = mover, target = target });
    }

    /// <summary>
    /// Answers the requests that were open when this frame's Update began. Each answer makes the
    /// guard ask again at once; those requests wait for the next frame.
    /// </summary>
    private void answerRequests()
    {
        var open = requests;
        requests = new List<Request>();
        foreach (var request in open)
        {
            // Destroyed and dead guards get no more answers, which ends their chain of requests.
            if (request.enemy == null || request.mover == null || !request.enemy.Alive)
            {
                continue;
            }

            var direction = findDirection(request.mover.transform.position, request.target);
            request.enemy.setMoveDirection(direction);
        }
    }

    /// <summary>
    /// The step from from toward target: toward the centre of the first cell of the shortest path,
    /// or straight at the target once the mover is in the target's cell. A target on a blocked cell
    /// is replaced by the nearest free cell. Zero when the mover has arrived or no path exists.
    /// </summary>
    private Vector3 findDirection(Vector3 from, Vector3 target)
    {
        ensureGrid();
        if (xLength <= 0 || yLength <= 0)
        {
            return Vector3.zero;
        }

        var start = clampedIndices(from);
        var goal = clampedIndices(target);
        var goalPoint = target;
        if (blocked[goal.x, goal.y])
        {
            if (!nearestFreeCell(goal, out goal))
            {
                return Vector3.zero;
            }

            goalPoint = centre(goal.x, goal.y);
        }

        Vector3 direction;
        if (start.x == goal.x && start.y == goal.y)
        {
            direction = goalPoint - from;
            direction.z = 0f;
            return direction.magnitude > arrivedDistance ? direction : Vector3.zero;
        }

        int next = firstStep(start, goal);
        if (next < 0)
        {
            return Vector3.zero;
        }

        direction = centre(next / yLength, next % yLength) - from;
        direction.z = 0f;
        return direction;
    }

    /// <summary>
    /// A* over the free cells, eight ways, with octile distance as the heuristic. A diagonal step
    /// may not cut the corner of a blocked cell. The start cell itself may be blocked, so a mover
    /// that overlaps an obstacle's cells can still walk out. Returns the flat index (x * yLength +
    /// y) of the first cell after start on the path, or -1 when goal cannot be reached.
    /// </summary>
    private int firstStep(Vector2Int start, Vector2Int goal)
    {
        int cellCount = xLength * yLength;
        var costSoFar = new float[cellCount];
        var cameFrom = new int[cellCount];
        var closed = new bool[cellCount];
        for (var i = 0; i < cellCount; i++)
        {
            costSoFar[i] = float.MaxValue;
            cameFrom[i] = -1;
        }

        int startIndex = flatIndex(start.x, start.y);
        int goalIndex = flatIndex(goal.x, goal.y);
        var openSet = new SimplePriorityQueue<int>();
        costSoFar[startIndex] = 0f;
        openSet.Enqueue(startIndex, heuristic(start.x, start.y, goal));

        while (openSet.Count > 0)
        {
            int current = openSet.Dequeue();
            if (current == goalIndex)
            {
                // Walk back to the cell whose predecessor is the start.
                int step = current;
                while (cameFrom[step] != startIndex)
                {
                    step = cameFrom[step];
                }

                return step;
            }

            closed[current] = true;
            int x = current / yLength;
            int y = current % yLength;
            for (var i = 0; i < neighbourX.Length; i++)
            {
                int nx = x + neighbourX[i];
                int ny = y + neighbourY[i];
                if (!inGrid(nx, ny) || blocked[nx, ny])
                {
                    continue;
                }

                bool diagonal = neighbourX[i] != 0 && neighbourY[i] != 0;
                if (diagonal && (blocked[nx, y] || blocked[x, ny]))
                {
                    continue;
                }

                int neighbour = flatIndex(nx, ny);
                if (closed[neighbour])
                {
                    continue;
                }

                float cost = costSoFar[current] + (diagonal ? diagonalCost : straightCost);
                if (cost < costSoFar[neighbour])
                {
                    costSoFar[neighbour] = cost;
                    cameFrom[neighbour] = current;
                    float priority = cost + heuristic(nx, ny, goal);
                    if (openSet.Contains(neighbour))
                    {
                        openSet.UpdatePriority(neighbour, priority);
                    }
                    else
                    {
                        openSet.Enqueue(neighbour, priority);
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Octile distance in cells: the exact cost of an eight-way path when nothing is in the way.
    /// </summary>
    private float heuristic(int x, int y, Vector2Int goal)
    {
        int dx = x > goal.x ? x - goal.x : goal.x - x;
        int dy = y > goal.y ? y - goal.y : goal.y - y;
        int diagonalSteps = dx < dy ? dx : dy;
        return straightCost * (dx + dy) + (diagonalCost - 2f * straightCost) * diagonalSteps;
    }

    /// <summary>
    /// Searches rings of growing size around cell for a free cell and takes the ring's nearest
    /// one.
    /// </summary>
    private bool nearestFreeCell(Vector2Int cell, out Vector2Int free)
    {
        int maxRing = xLength > yLength ? xLength : yLength;
        for (var ring = 1; ring <= maxRing; ring++)
        {
            var found = false;
            var bestDistance = float.MaxValue;
            free = cell;
            for (var x = cell.x - ring; x <= cell.x + ring; x++)
            {
                for (var y = cell.y - ring; y <= cell.y + ring; y++)
                {
                    // Only the ring's border; the inside was searched before.
                    if (x != cell.x - ring && x != cell.x + ring && y != cell.y - ring && y != cell.y + ring)
                    {
                        continue;
                    }

                    if (!inGrid(x, y) || blocked[x, y])
                    {
                        continue;
                    }

                    float distance = (x - cell.x) * (x - cell.x) + (y - cell.y) * (y - cell.y);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        free = new Vector2Int(x, y);
                        found = true;
                    }
                }
            }

            if (found)
            {
                return true;
            }
        }

        free = cell;
        return false;
    }

    /// <summary>
    /// True when the cell lies under the terrain collider of a living guard whose id is not the
    /// given one. Dead guards and the boss have their colliders turned off and take no cells.
    /// </summary>
    private bool occupiedByOtherGuard(int x, int y, int id)
    {
        if (guards == null)
        {
            guards = FindObjectsOfType<Enemy>();
        }

        foreach (var guard in guards)
        {
            if (guard == null || !guard.Alive || guard.id == id)
            {
                continue;
            }

            var terrain = guard.transform.Find("Terrain Collider");
            var feet = terrain == null ? null : terrain.GetComponent<Collider2D>();
            if (feet != null)
            {
                if (!feet.enabled)
                {
                    continue;
                }

                if (coveredCells(feet.bounds, out var left, out var right, out var bottom, out var top)
                    && x >= left && x <= right && y >= bottom && y <= top)
                {
                    return true;
                }
            }
            else
            {
                var cell = indices(guard.transform.position);
                if (cell.x == x && cell.y == y)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void UpdateObstaclesList()
    {
        // Rebuilt instead of removing in place, as in PotentialFields. Unity's overloaded !=
        // treats destroyed colliders as null, so those are dropped too.
        var newList = new List<Collider2D>();
        if (Obstacles != null)
        {
            for (var i = 0; i < Obstacles.Count; i++)
            {
                if (Obstacles[i] != null)
                {
                    newList.Add(Obstacles[i]);
                }
            }
        }

        Obstacles = newList;
    }

    private void ensureGrid()
    {
        if (blocked == null)
        {
            setUpGrid();
            updateBlockedCells();
        }
    }

    /// <summary>
    /// Sizes the grid from the corners as PotentialFields does. Truncation drops any partial cell
    /// at the right and top edges: a width of 10 gives 10/0.4 = 25 cells.
    /// </summary>
    private void setUpGrid()
    {
        int newXLength = (int) ((bottomRight.position.x - bottomLeft.position.x) / nodeSize);
        int newYLength = (int) ((topLeft.position.y - bottomLeft.position.y) / nodeSize);
        if (newXLength < 0) newXLength = 0;
        if (newYLength < 0) newYLength = 0;
        if (blocked == null || newXLength != xLength || newYLength != yLength)
        {
            xLength = newXLength;
            yLength = newYLength;
            blocked = new bool[xLength, yLength];
        }
    }

    /// <summary>
    /// Marks every cell that the bounds of an active, enabled obstacle overlap.
    /// </summary>
    private void updateBlockedCells()
    {
        System.Array.Clear(blocked, 0, blocked.Length);
        if (Obstacles == null)
        {
            return;
        }

        foreach (var obstacle in Obstacles)
        {
            if (obstacle == null || !obstacle.gameObject.activeInHierarchy || !obstacle.enabled)
            {
                continue;
            }

            if (!coveredCells(obstacle.bounds, out var left, out var right, out var bottom, out var top))
            {
                continue;
            }

            for (var x = left; x <= right; x++)
            {
                for (var y = bottom; y <= top; y++)
                {
                    blocked[x, y] = true;
                }
            }
        }
    }

    /// <summary>
    /// The range of grid cells that the bounds overlap, cut to the grid. False when they miss the
    /// grid altogether.
    /// </summary>
    private bool coveredCells(Bounds bounds, out int left, out int right, out int bottom, out int top)
    {
        left = (int) System.Math.Floor((bounds.min.x - bottomLeft.position.x) / nodeSize);
        bottom = (int) System.Math.Floor((bounds.min.y - bottomLeft.position.y) / nodeSize);
        right = (int) System.Math.Ceiling((bounds.max.x - bottomLeft.position.x) / nodeSize - edgeTolerance) - 1;
        top = (int) System.Math.Ceiling((bounds.max.y - bottomLeft.position.y) / nodeSize - edgeTolerance) - 1;
        if (right < left) right = left;
        if (top < bottom) top = bottom;

        if (right < 0 || top < 0 || left >= xLength || bottom >= yLength)
        {
            return false;
        }

        if (left < 0) left = 0;
        if (bottom < 0) bottom = 0;
        if (right >= xLength) right = xLength - 1;
        if (top >= yLength) top = yLength - 1;
        return true;
    }

    /// <summary>
    /// Truncates toward zero, as PotentialFields.indices does.
    /// </summary>
    private Vector2Int indices(Vector3 pos)
    {
        return new Vector2Int((int) ((pos.x - bottomLeft.position.x) / nodeSize),
            (int) ((pos.y - bottomLeft.position.y) / nodeSize));
    }

    private Vector2Int clampedIndices(Vector3 pos)
    {
        var index = indices(pos);
        int x = index.x < 0 ? 0 : (index.x >= xLength ? xLength - 1 : index.x);
        int y = index.y < 0 ? 0 : (index.y >= yLength ? yLength - 1 : index.y);
        return new Vector2Int(x, y);
    }

    /// <summary>
    /// The cell's bottom-left corner, as PotentialFields.pos gives it.
    /// </summary>
    private Vector3 pos(int xIndex, int yIndex)
    {
        return new Vector3(bottomLeft.position.x + xIndex * nodeSize, bottomLeft.position.y + yIndex * nodeSize, 0);
    }

    /// <summary>
    /// Steps aim at cell centres, so a mover keeps clear of the cell edges next to obstacles.
    /// </summary>
    private Vector3 centre(int xIndex, int yIndex)
    {
        return pos(xIndex, yIndex) + new Vector3(nodeSize / 2f, nodeSize / 2f, 0);
    }

    private bool inGrid(int x, int y)
    {
        return x >= 0 && x < xLength && y >= 0 && y < yLength;
    }

    private int flatIndex(int x, int y)
    {
        return x * yLength + y;
    }
}
