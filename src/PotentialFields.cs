/*
 * Builds a grid of steering vectors over a rectangle so agents can move toward a goal while
 * bending around obstacle colliders. Every frame Update drops destroyed colliders from Obstacles
 * and rebuilds repelMap, one vector per 0.4-unit cell. UpdateTotalMap must run for a goal before
 * getMoveDirection; it blends repelMap with a pull toward the goal into that goal's own map in
 * totalMaps, and getMoveDirection reads the cell under a position. Array sizes are fixed in Start
 * from the corner transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotentialFields : MonoBehaviour
{
    private const float nodeSize = 0.4f;
    /// <summary>
    /// Number of rings of weakening repulsion drawn around each obstacle.
    /// </summary>
    private const int numLayers = 4;
    /// <summary>
    /// Radius of the neighbourhood searched per cell: 2 gives a 5 by 5 block.
    /// </summary>
    private const int numLayersOfNeighborsToCheck = 2;
    public float playerPower;
    private List<int> xCornerOffsets;
    private List<int> yCornerOffsets;
    private Vector3[,] repelMap;

    private Dictionary<GameObject, Vector3[,]> totalMaps;

    private int xLength;
    private int yLength;

    public List<Collider2D> Obstacles; //set in the unity editor
    public Transform topLeft;
    public Transform topRight;
    public Transform bottomLeft;
    public Transform bottomRight;

    // Start is called before the first frame update
    private void Start()
    {
        setUpCornerOffsets();
        setUpDimensions();
        zeroOutRepelMap();
        totalMaps = new Dictionary<GameObject, Vector3[,]>();
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateObstaclesList();
        UpdateRepelMap();
    }

    private void setUpCornerOffsets()
    {
        xCornerOffsets = new List<int>();
        yCornerOffsets = new List<int>();
        // Builds 25 parallel offset pairs: each deltaX is added five times while deltaY runs -2..2
        // once per deltaX, so pair i is (i/5 - 2, i%5 - 2).
        for (var deltaX = -numLayersOfNeighborsToCheck; deltaX <= numLayersOfNeighborsToCheck; deltaX++)
        {
            for (var i = 0; i < numLayersOfNeighborsToCheck * 2 + 1; i++)
            {
                xCornerOffsets.Add(deltaX);
            }

            for (var deltaY = -numLayersOfNeighborsToCheck;
                deltaY <= numLayersOfNeighborsToCheck;
                deltaY++)
            {
                yCornerOffsets.Add(deltaY);
            }
        }
    }

    public Vector3 getMoveDirection(GameObject goalObject, Vector3 myPos)
    {
        // Throws KeyNotFoundException unless UpdateTotalMap has run for this goal; myPos must lie
        // inside the grid or the index falls outside the arrays.
        var goalMap = totalMaps[goalObject];
        var index = indices(myPos);
        Debug.Log("repel power: " + repelMap[index.x, index.y].magnitude);
        return goalMap[index.x, index.y].normalized;
    }


    public void UpdateTotalMap(GameObject goalObject)
    {
        if (!totalMaps.ContainsKey(goalObject))
        {
            totalMaps.Add(goalObject, new Vector3[xLength, yLength]);
        }

        var goalMap = totalMaps[goalObject];

        var goalPos = goalObject.transform.position;
        for (var x = 0; x < xLength; x++)
        {
            for (var y = 0; y < yLength; y++)
            {
                var p = pos(x, y);
                var distance = Vector3.Distance(p, goalPos);
                // The pull weight distance^-0.05 is nearly flat: 0.89 at 10 units, 0.97 at 2.
                var power = Mathf.Pow(distance, -0.05f);
                var directionTowardsPlayer = (goalPos - p).normalized * power;
                var desiredDirection = repelMap[x, y];
                // Cells with no positive neighbour come out of generateRepelMap with an infinite
                // factor and a NaN magnitude; here they count as no repulsion.
                if (float.IsNaN(desiredDirection.magnitude))
                {
                    desiredDirection = Vector3.zero;
                }

                goalMap[x, y] = directionTowardsPlayer + desiredDirection;
                // Normalize on the array element changes the stored vector in place, so each cell
                // holds a unit direction.
                goalMap[x, y].Normalize();
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (totalMaps != null)
        {
            if (totalMaps.ContainsKey(PlayerController.Player))
            {
                var totalMap = totalMaps[PlayerController.Player];
                for (var x = 0; x < xLength; x++)
                {
                    for (var y = 0; y < yLength; y++)
                    {
                        var p = pos(x, y);
                        var lineEnd = totalMap[x, y].normalized;
                        Gizmos.DrawLine(p, p + 0.2f * lineEnd);
                        Gizmos.DrawCube(p + 0.2f * lineEnd, Vector3.one * 0.02f);
                    }
                }
            }
        }

        foreach (var obstacle in Obstacles)
        {
            // Inactive obstacles are skipped here and in generateRepelMap, so deactivating an
            // obstacle removes its field.
            if (!obstacle.gameObject.activeInHierarchy)
            {
                continue;
            }

            Gizmos.DrawSphere(obstacle.bounds.center, 0.1f);
        }
    }

    private void UpdateRepelMap()
    {
        generateRepelMap();
    }

    private void UpdateObstaclesList()
    {
        var newList = new List<Collider2D>();
        for (var i = 0; i < Obstacles.Count; i++)
        {
            // Unity's null check also catches destroyed colliders, so they are dropped before
            // generateRepelMap reads their bounds.
            if (Obstacles[i] != null)
            {
                newList.Add(Obstacles[i]);
            }
        }

        Obstacles = newList;
    }

    private void setUpDimensions()
    {
        // Truncating division: a 10-unit wide area gives 25 columns; a partial cell at the right
        // or top edge is dropped.
        xLength = (int) ((bottomRight.position.x - bottomLeft.position.x) / nodeSize);
        yLength = (int) ((topLeft.position.y - bottomLeft.position.y) / nodeSize);
        repelMap = new Vector3[xLength, yLength];
    }

    private void zeroOutRepelMap()
    {
        for (var x = 0; x < xLength; x++)
        {
            for (var y = 0; y < yLength; y++)
            {
                repelMap[x, y] = Vector2.zero;
            }
        }
    }

    private Vector2Int indices(Vector3 pos)
    {
        // The cast truncates toward zero, so positions up to one cell left of or below bottomLeft
        // still map to index 0.
        return new Vector2Int((int) ((pos.x - bottomLeft.position.x) / nodeSize),
            (int) ((pos.y - bottomLeft.position.y) / nodeSize));
    }

    private Vector3 pos(int xIndex, int yIndex)
    {
        return new Vector3(bottomLeft.position.x + xIndex * nodeSize, bottomLeft.position.y + yIndex * nodeSize, 0);
    }

    private float powerCalculation(float distance)
    {
        return Mathf.Pow(distance, -0.2f);
    }

    private void generateRepelMap()
    {
        var potentialMap = new float[xLength, yLength];

        foreach (var obstacle in Obstacles)
        {
            if (!obstacle.gameObject.activeInHierarchy)
            {
                continue;
            }

            // Bounds as cell indices, e.g. min.x 2.0 and width 1.0 with bottomLeft at x 0 give
            // left 5 and right 5 + 2 = 7.
            var left_index = (int) ((obstacle.bounds.min.x - bottomLeft.position.x) / nodeSize);
            var right_index = left_index + (int) ((obstacle.bounds.max.x - obstacle.bounds.min.x) / nodeSize);
            var bottom_index = (int) ((obstacle.bounds.min.y - bottomLeft.position.y) / nodeSize);
            var top_index = bottom_index + (int) ((obstacle.bounds.max.y - obstacle.bounds.min.y) / nodeSize);

            var corners = new[]
            {
                obstacle.bounds.min,
                obstacle.bounds.max,
                new Vector3(obstacle.bounds.min.x, obstacle.bounds.max.y),
                new Vector3(obstacle.bounds.max.x, obstacle.bounds.min.y)
            };

            // Each layer is a ring one cell further out; its strength comes from the summed
            // distances from the ring's bottom-left cell to the centre and four corners, so outer
            // rings are weaker: a sum of 32 gives 32^-0.2 = 0.5.
            for (var layer = 1; layer <= numLayers; layer++)
            {
                var point = pos(left_index - layer, bottom_index - layer);
                var metric = Vector3.Distance(point, obstacle.bounds.center);
                foreach (var corner in corners)
                {
                    metric += Vector3.Distance(point, corner);
                }

                var powerMagnitude = powerCalculation(metric);
                // This pass writes the ring's bottom and top rows and the next pass its left and
                // right columns; cells outside the grid are skipped or end the loop.
                for (var x_pos = left_index - layer; x_pos < right_index + layer; x_pos++)
                {
                    if (x_pos < 0)
                    {
                        continue;
                    }

                    if (x_pos >= xLength)
                    {
                        break;
                    }

                    // The ring runs wider than the obstacle; its edges lie between left and right.
                    var onObstacle = x_pos >= left_index && x_pos <= right_index;
                    if (onObstacle && bottom_index >= 0 && bottom_index < yLength)
                    {
                        // float.MaxValue marks a cell on the obstacle's edge; the neighbour search
                        // never picks it, since no value is below its starting minVal of
                        // float.MaxValue.
                        potentialMap[x_pos, bottom_index] = float.MaxValue;
                    }

                    if (onObstacle && top_index >= 0 && top_index < yLength)
                    {
                        potentialMap[x_pos, top_index] = float.MaxValue;
                    }

                    if (bottom_index - layer >= 0 && bottom_index - layer < yLength)
                    {
                        // Values accumulate, so ring corners reached by both passes and cells
                        // where rings of different obstacles meet get larger sums.
                        potentialMap[x_pos, bottom_index - layer] += powerMagnitude;
                    }

                    if (top_index + layer >= 0 && top_index + layer < yLength)
                    {
                        potentialMap[x_pos, top_index + layer] += powerMagnitude;
                    }
                }

                for (var y_pos = bottom_index - layer; y_pos < top_index + layer; y_pos++)
                {
                    if (y_pos < 0)
                    {
                        continue;
                    }

                    if (y_pos >= yLength)
                    {
                        break;
                    }

                    var onObstacle = y_pos >= bottom_index && y_pos <= top_index;
                    if (onObstacle && left_index >= 0 && left_index < xLength)
                    {
                        potentialMap[left_index, y_pos] = float.MaxValue;
                    }

                    if (onObstacle && right_index >= 0 && right_index < xLength)
                    {
                        potentialMap[right_index, y_pos] = float.MaxValue;
                    }

                    if (left_index - layer >= 0 && left_index - layer < xLength)
                    {
                        potentialMap[left_index - layer, y_pos] += powerMagnitude;
                    }

                    if (right_index + layer >= 0 && right_index + layer < xLength)
                    {
                        potentialMap[right_index + layer, y_pos] += powerMagnitude;
                    }
                }
            }
        }

        for (var x = 0; x < xLength; x++)
        {
            for (var y = 0; y < yLength; y++)
            {
                var minVal = float.MaxValue;
                var minX = 0;
                var minY = 0;

                // Finds the lowest positive potential among up to 24 neighbours in the 5 by 5
                // block; cells with zero potential, outside every ring, are ignored.
                for (var i = 0; i < xCornerOffsets.Count; i++)
                {
                    var other_x = x + xCornerOffsets[i];
                    var other_y = y + yCornerOffsets[i];
                    if (other_x == x && other_y == y)
                    {
                        continue;
                    }

                    if (other_x < 0 || other_x >= xLength || other_y < 0 || other_y >= yLength)
                    {
                        continue;
                    }

                    var val = potentialMap[other_x, other_y];
                    if (val > 0 && val < minVal)
                    {
                        minX = other_x;
                        minY = other_y;
                        minVal = val;
                    }
                }

                // Points from this cell toward that neighbour with length (sqrt v)^v: 0.5 gives
                // about 0.84, 1 gives 1; if no neighbour qualifies, minVal stays float.MaxValue
                // and the result is not finite.
                var desiredDirection = (pos(minX, minY) - pos(x, y)).normalized
                                       * Mathf.Pow(Mathf.Pow(minVal, 0.5f), minVal);
                repelMap[x, y] = desiredDirection;
            }
        }
    }
}
