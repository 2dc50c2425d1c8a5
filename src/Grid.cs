/*
 * Builds a 2D grid of path nodes over a rectangle on the XZ plane. Each cell's walkability and
 * movement penalty come from a ray cast straight down through tagged colliders, and the penalties
 * are then smoothed with a box blur. Create must run Initialize first, since node creation and
 * blurring read the sizes and the array it sets up. Lookup methods map world points to nodes and
 * collect neighbours by grid index. Node carries the per-cell costs and heap index used by
 * heap-based searches, and PathInfo bundles a path request's endpoints with its result callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Cardboards;

public class Grid : TemporalSingleton<Grid>
{
    protected static readonly string WalkableTag = "A*Walkable";
    protected static readonly string NotWalkableTag = "A*Unwalkable";
    /// <summary>
    /// Only hits on colliders with one of these two tags count when the base grid samples a cell;
    /// all other geometry is ignored.
    /// </summary>
    protected readonly List<string> GridTags = new List<string>() { WalkableTag, NotWalkableTag };

    [SerializeField]
    protected Vector2 gridSize = new Vector2(14f, 10f);
    [SerializeField]
    protected Vector3 gridCenter = new Vector3(1.5f, 0f, 0f);
    [SerializeField]
    protected float nodeRadius = 0.1f;
    [SerializeField]
    protected int obstacleProximityPenalty = 30;
    [SerializeField]
    protected int blurPenaltyIterations = 5;

    [EnumFlagAttribute]
    public GridGizmosDebugMode debugMode;

    /// <summary>
    /// Indexed [x, y], with x along world right and y along world forward.
    /// </summary>
    protected Node[,] gridArray;
    protected float nodeDiameter;
    protected int gridSizeX, gridSizeY;
    /// <summary>
    /// Bounds of the blurred penalties, used by OnDrawGizmos to shade the weight view.
    /// </summary>
    protected int penaltyMin, penaltyMax;


    /// <summary>
    /// With the defaults, a 14 by 10 area at a 0.2 diameter gives 70 × 50 = 3500 nodes.
    /// </summary>
    public int MaxSize { get { return gridSizeX * gridSizeY; } }
    public Vector3 GridCenter { get { return gridCenter; } }
    public float NodeDiameter { get { return nodeDiameter; } }


    protected override void Init()
    {
        Create();
    }

    public void Create()
    {
        Initialize();
        CreateGridNodes();
        BlurPenaltyMap(blurPenaltyIterations);
    }

    protected virtual void CreateGridNodes()
    {
        var gridBotLeft = GetGridWorldBottomLeftPoint();

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                // Cell centres sit one radius in from the bottom-left corner, so with the defaults
                // node (0, 0) lands at (-5.4, 0, -4.9).
                var transformOffset = Vector3.right * (x * nodeDiameter + nodeRadius);
                var transformOffset2 = Vector3.forward * (y * nodeDiameter + nodeRadius);

                var worldPoint = gridBotLeft + transformOffset + transformOffset2;
                // The ray starts 100 units above the cell and runs down without limit; sorting by
                // descending distance puts the lowest tagged surface first.
                var sortedHits = Physics.RaycastAll(worldPoint + Vector3.up * 100f, Vector3.down, Mathf.Infinity).Where(value => GridTags.Contains(value.transform.tag)).OrderByDescending(value => value.distance);
                var bottomHit = sortedHits.FirstOrDefault();
                var isWalkable = false;
                int penalty = 0;

                // A default RaycastHit has a null transform, so this branch means no tagged
                // collider lies under the cell, and the cell is walkable with zero penalty.
                if (bottomHit.transform == null)
                {
                    isWalkable = true;
                }
                else
                {
                    isWalkable = !string.Equals(bottomHit.transform.tag, NotWalkableTag);
                    // Any tagged ground gives a base penalty of 10, and an unwalkable tag adds
                    // obstacleProximityPenalty on top, 40 in total with the defaults.
                    penalty = 10;
                }

                if (!isWalkable)
                {
                    penalty += obstacleProximityPenalty;
                }

                gridArray[x, y] = new Node(isWalkable, worldPoint, x, y, penalty);
            }
        }
    }

    protected Vector3 GetGridWorldBottomLeftPoint()
    {
        // With the defaults, (1.5, 0, 0) minus 7 on x and 5 on z gives (-5.5, 0, -5).
        return gridCenter - Vector3.right * gridSize.x / 2f - Vector3.forward * gridSize.y / 2f;
    }

    void Initialize()
    {
        nodeDiameter = nodeRadius * 2;
        // RoundToInt sets the count when the size is not an exact multiple of the diameter.
        gridSizeX = Mathf.RoundToInt(gridSize.x / nodeDiameter);
        gridSizeY = Mathf.RoundToInt(gridSize.y / nodeDiameter);

        // The bounds start inverted so the first blurred value replaces both.
        penaltyMin = int.MaxValue;
        penaltyMax = int.MinValue;
        gridArray = new Node[gridSizeX, gridSizeY];
    }

    void BlurPenaltyMap(int blurSize)
    {
        // Separable box blur: a running sum along each row, then a running sum down each column of
        // those sums, divided by the kernel area. With 5 iterations the kernel is 11 wide and the
        // divisor 121, so a uniform patch of penalty 10 sums to 1210 and stays 10.
        int kernelSize = blurSize * 2 + 1;
        int kernelExtents = (kernelSize - 1) / 2;

        int[,] penaltiesHorizontalPass = new int[gridSizeX, gridSizeY];
        int[,] penaltiesVerticalPass = new int[gridSizeX, gridSizeY];

        for (int y = 0; y < gridSizeY; y++)
        {
            // Seeds column 0. Indices -5 to 0 all clamp to cell 0, so the edge value counts six
            // times, matching how the sliding window repeats edge cells.
            for (int x = -kernelExtents; x <= kernelExtents; x++)
            {
                int sampleX = Mathf.Clamp(x, 0, kernelExtents);
                penaltiesHorizontalPass[0, y] += gridArray[sampleX, y].Penalty;
            }

            // Each step slides the window by one cell, subtracting the cell that left and adding
            // the one that entered; both indices are clamped so edge cells repeat.
            for (int x = 1; x < gridSizeX; x++)
            {
                int removeIndex = Mathf.Clamp(x - kernelExtents - 1, 0, gridSizeX);
                int addIndex = Mathf.Clamp(x + kernelExtents, 0, gridSizeX - 1);

                penaltiesHorizontalPass[x, y] = penaltiesHorizontalPass[x - 1, y] - gridArray[removeIndex, y].Penalty + gridArray[addIndex, y].Penalty;
            }
        }

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = -kernelExtents; y <= kernelExtents; y++)
            {
                int sampleY = Mathf.Clamp(y, 0, kernelExtents);
                penaltiesVerticalPass[x, 0] += penaltiesHorizontalPass[x, sampleY];
            }

            // Row 0 is written here because the loop below starts at y = 1.
            int blurredPenalty = Mathf.RoundToInt(penaltiesVerticalPass[x, 0] / (float)(kernelSize * kernelSize));
            gridArray[x, 0].Penalty = blurredPenalty;

            for (int y = 1; y < gridSizeY; y++)
            {
                int removeIndex = Mathf.Clamp(y - kernelExtents - 1, 0, gridSizeY);
                int addIndex = Mathf.Clamp(y + kernelExtents, 0, gridSizeY - 1);

                penaltiesVerticalPass[x, y] = penaltiesVerticalPass[x, y - 1] - penaltiesHorizontalPass[x, removeIndex] + penaltiesHorizontalPass[x, addIndex];
                blurredPenalty = Mathf.RoundToInt((float)penaltiesVerticalPass[x, y] / (kernelSize * kernelSize));
                gridArray[x, y].Penalty = blurredPenalty;

                if (blurredPenalty > penaltyMax)
                {
                    penaltyMax = blurredPenalty;
                }
                if (blurredPenalty < penaltyMin)
                {
                    penaltyMin = blurredPenalty;
                }
            }
        }
    }

    /// <summary>
    /// Collects the square of cells within range in each direction, skipping the centre and
    /// anything outside the grid; range 1 gives up to 8 nodes and range 2 up to 24.
    /// </summary>
    public List<Node> GetNeighbours(Node node, int range = 1)
    {
        List<Node> neighbours = new List<Node>();

        for (int x = -range; x <= range; x++)
            {
                for (int y = -range; y <= range; y++)
                {
                    if (x == 0 && y == 0)
                        continue;

                    int checkX = node.GridX + x;
                    int checkY = node.GridY + y;

                    if (IsWithinGridLimits(checkX, checkY))
                    {
                        neighbours.Add(gridArray[checkX, checkY]);
                    }
                }
            }

        return neighbours;
    }

    public Node GetNodeFromWorldPoint(Vector3 worldPoint)
    {
        // Turns the point's offset from the centre into a 0 to 1 fraction of the grid size on x
        // and z; points outside the rectangle return null.
        float percentX = ((worldPoint - gridCenter).x + gridSize.x / 2f) / gridSize.x;
        float percentY = ((worldPoint - gridCenter).z + gridSize.y / 2f) / gridSize.y;

        if (percentX < 0 || percentX > 1 || percentY < 0 || percentY > 1)
        {
            return null;
        }

        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        // With the defaults, a point at gridCenter gives 0.5, and RoundToInt(34.5) and
        // RoundToInt(24.5) round to the even values 34 and 24.
        int x = Mathf.RoundToInt((gridSizeX - 1) * percentX);
        int y = Mathf.RoundToInt((gridSizeY - 1) * percentY);

        return gridArray[x, y];
    }

    public Node GetClosetNodeFromNode(Node startNode, Node endNode, int range)
    {
        List<Node> neighbours = GetNeighbours(endNode, range);

        if (neighbours.Any(value => value.IsWalkable))
        {
            // OrderBy is a stable sort, so the later ordering by distance to endNode is the
            // primary key, and the earlier penalty ordering only breaks ties in distance.
            return neighbours.Where(value => value.IsWalkable).OrderBy(value => value.Penalty).OrderBy(value => value.GetDistance(endNode)).Select(value => value).First();
        }

        // No walkable node lies in this ring, so the search widens by one cell and tries again.
        return GetClosetNodeFromNode(startNode, endNode, range = range + 1);
    }

    bool IsWithinGridLimits(int x, int y)
    {
        return x >= 0 && x < gridSizeX && y >= 0 && y < gridSizeY;
    }

    [ContextMenu("Recreate grid")]
    void RecreateGrid()
    {
        Create();
    }

    void OnDrawGizmos()
    {
        if (gridArray == null)
        {
            return;
        }

        foreach (Node n in gridArray)
        {
            if (n == null)
            {
                continue;
            }

            bool shouldDrawNode = false;
            Color toDraw = Color.gray;

            // Flags stack: the walkable or unwalkable colour is chosen first, and the weight view
            // then tints it.
            if ((debugMode & GridGizmosDebugMode.WalkableGrid) > 0 && n.IsWalkable)
            {
                toDraw = Color.green;
                shouldDrawNode = true;
            }

            if ((debugMode & GridGizmosDebugMode.UnwalkableGrid) > 0 && n.IsWalkable == false)
            {
                toDraw = Color.red;
                shouldDrawNode = true;
            }

            if ((debugMode & GridGizmosDebugMode.Weights) > 0)
            {
                // Higher penalties darken the colour; with only the weight flag set, the lowest
                // penalty draws gray and the highest black.
                toDraw *= Color.Lerp(Color.white, Color.black, Mathf.InverseLerp(penaltyMin, penaltyMax, n.Penalty));
                shouldDrawNode = true;
            }

            if (shouldDrawNode)
            {
                Gizmos.color = toDraw;
                Gizmos.DrawCube(n.WorldPosition, new Vector3(nodeDiameter, 0.01f, nodeDiameter));
            }
        }
    }
}

/// <summary>
/// A grid cell. GCost and HCost are filled in by a search, FCost is their sum, and Index is the
/// slot the heap keeps the node in.
/// </summary>
public class Node : IHeapItem<Node>
{
    public Node Parent;
    public Vector3 WorldPosition;

    public int Index { get; set; }
    public bool IsWalkable;
    public int GridX, GridY;

    public int GCost, HCost, Penalty;
    public int FCost { get { return GCost + HCost; } }

    public Node(bool isWalkable, Vector3 worldPosition, int gridX, int gridY, int penalty)
    {
        IsWalkable = isWalkable;
        WorldPosition = worldPosition;
        GridX = gridX;
        GridY = gridY;
        Penalty = penalty;
    }

    /// <summary>
    /// Diagonal steps cost 14 and straight steps 10, so an offset of 3 by 1 returns 14·1 + 10·2 =
    /// 34.
    /// </summary>
    public int GetDistance(Node target)
    {
        int distX = Mathf.Abs(GridX - target.GridX);
        int distY = Mathf.Abs(GridY - target.GridY);

        if (distX > distY)
        {
            return 14 * distY + 10 * (distX - distY);
        }
        else
        {
            return 14 * distX + 10 * (distY - distX);
        }
    }

    /// <summary>
    /// The result is negated so a lower F cost ranks higher in the heap; when F costs are equal,
    /// the lower H cost ranks higher.
    /// </summary>
    public int CompareTo(Node node)
    {
        int compare = FCost.CompareTo(node.FCost);
        if (compare == 0)
        {
            compare = HCost.CompareTo(node.HCost);
        }
        return -compare;
    }

    /// <summary>
    /// True when the given node has an F cost no higher than this one and a strictly lower H cost.
    /// </summary>
    public bool IsOverallCostLower(Node node)
    {
        return IsFCostLowerOrEqual(node) && node.HCost < HCost;
    }

    bool IsFCostLowerOrEqual(Node node)
    {
        return node.FCost < FCost || node.FCost == FCost;
    }
}

/// <summary>
/// Holds one path request: its start and end points and the callback that receives the path points
/// and a bool.
/// </summary>
public class PathInfo
{
    public Vector3 PathStart { get; private set; }
    public Vector3 PathEnd { get; private set; }
    public System.Action<Vector3[], bool> Callback { get; private set; }

    public PathInfo(Vector3 pathStart, Vector3 pathEnd, System.Action<Vector3[], bool> callback)
    {
        PathStart = pathStart;
        PathEnd = pathEnd;
        Callback = callback;
    }
}
