/*
 * Replaces the base grid's cell sampling with a stricter rule. A cell is walkable only when the
 * downward ray meets a walkable-tagged surface and no unwalkable-tagged one at any height.
 * Walkable nodes are lifted onto that surface, and the inherited blur still runs afterwards.
 */
using UnityEngine;
using System.Linq;
using Cardboards;

public class PizzaGrid : Grid
{
    [Header("[ Pizza Grid Setup ]")]
    [SerializeField]
    private float walkableHitUpwardOffset = 0.1f;


    protected override void CreateGridNodes()
    {
        var gridBotLeft = GetGridWorldBottomLeftPoint();

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                var transformOffset = Vector3.right * (x * nodeDiameter + nodeRadius);
                var transformOffset2 = Vector3.forward * (y * nodeDiameter + nodeRadius);

                var worldPoint = gridBotLeft + transformOffset + transformOffset2;
                var hitList = Physics.RaycastAll(worldPoint + Vector3.up * 100f, Vector3.down, Mathf.Infinity);

                // Ascending distance makes this the highest walkable surface; when there is no
                // walkable hit, the result is a default hit with a null transform.
                var bottomHit = hitList.OrderBy(hit => hit.distance).Where(value => value.transform.CompareTag(WalkableTag)).FirstOrDefault();
                var anyHit = hitList.Any(value => value.transform.CompareTag(NotWalkableTag));
                
                bool isWalkable = false;
                int penalty = 0;

                if (anyHit || bottomHit.transform == null)
                {
                    isWalkable = false;
                    // Blocked cells get only obstacleProximityPenalty, with no base penalty of 10
                    // as in the parent grid.
                    penalty = obstacleProximityPenalty;
                }
                else
                {
                    isWalkable = true;
                    penalty = 0;
                    // The node sits just above the hit, so a surface at y = 0.8 puts it at 0.9
                    // with the default offset.
                    worldPoint = bottomHit.point + Vector3.up * walkableHitUpwardOffset;
                }

                gridArray[x, y] = new Node(isWalkable, worldPoint, x, y, penalty);
            }
        }
    }
}
