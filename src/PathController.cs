/*
 * Finds grid paths for HighlightedPath instances and tracks every registered one. Requests are
 * queued and handled one at a time. RequestPath enqueues a request and TryProcessNext starts an A*
 * search coroutine. FinishedProcessingPath then hands the waypoints to the caller's callback
 * before starting the next request. The class also creates line or dot highlighters from its
 * prefabs, and it can switch each registered highlighter to the other style by adding a child copy
 * and toggling visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

[RequireComponent(typeof(Grid))]
public class PathController : TemporalSingleton<PathController>
{
    [SerializeField]
    private int maxActiveRequestsCount = 10;
    [SerializeField]
    private HighlightedPathLine highlightedPathLine;
    [SerializeField]
    private HighlightedPathDots highlightedPathDots;
    [SerializeField]
    private bool simplifyPath = false;

    private List<HighlightedPath> highlightedPaths = new List<HighlightedPath>();
    private Queue<PathInfo> requests = new Queue<PathInfo>();
    /// <summary>
    /// Only one search runs at a time. isProcessingPath stays true from the dequeue until the
    /// callback has run.
    /// </summary>
    private PathInfo currentPathRequest;
    private bool isProcessingPath;

    /// <summary>
    /// Only the two concrete styles are supported, and any other T returns null.
    /// </summary>
    public T Create<T>(Transform parent = null)
        where T : HighlightedPath
    {
        if (typeof(T) == typeof(HighlightedPathLine))
        {
            return Instantiate(highlightedPathLine, parent) as T;
        }
        else if (typeof(T) == typeof(HighlightedPathDots))
        {
            return Instantiate(highlightedPathDots, parent) as T;
        }
        else
        {
            return null;
        }
    }

    public void AddHighlightedPath(HighlightedPath path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path", "Highlighted path is null.");
        }
        if (!highlightedPaths.Contains(path))
        {
            highlightedPaths.Add(path);
        }
    }

    public void RemoveHighlighthedPath(HighlightedPath path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path", "Highlighted path is null.");
        }
        if (highlightedPaths.Contains(path))
        {
            highlightedPaths.Remove(path);
        }
    }

    public void ChangeHighlightedPathsStyle()
    {
        List<HighlightedPath> paths = new List<HighlightedPath>();
        // Copies made by this switch are excluded, so a later switch toggles them instead of
        // copying them again.
        var testPathes = highlightedPaths.Where(x => x.IsHighlightedPathOnlyForTests == false);
        foreach (var path in testPathes)
        {
            var pathChilds = path.GetComponentsInChildren<HighlightedPath>();
            // Two or more HighlightedPath components in the hierarchy are taken to mean a copy
            // already exists below this path. In that case the switch only flips which one is
            // visible.
            if (pathChilds.Length >= 2)
            {
                for (int i = 0; i < pathChilds.Length; i++)
                {
                    if (pathChilds[i].IsActive)
                    {
                        pathChilds[i].Hide();
                    }
                    else
                    {
                        pathChilds[i].Show();
                    }
                }
            }
            else
            {
                paths.Add(path);
            }
        }
        // Creation waits until after the loop because each new instance registers itself in
        // highlightedPaths from Awake, and the lazy query above is still reading that list during
        // the loop.
        CreateHighlightedPathsForTests(paths);
    }

    private void CreateHighlightedPathsForTests(List<HighlightedPath> paths)
    {
        if (paths == null)
        {
            throw new ArgumentNullException("paths", "Paths list in null");
        }
        foreach (var oldPath in paths)
        {
            HighlightedPath newPath = null;
            if (oldPath is HighlightedPathDots)
            {
                newPath = Create<HighlightedPathLine>(oldPath.transform);
            }
            else if (oldPath is HighlightedPathLine)
            {
                newPath = Create<HighlightedPathDots>(oldPath.transform);
            }
            // The copy becomes a child of the original and takes its position and Target. It then
            // requests its own path in Start.
            newPath.transform.position = oldPath.transform.position;
            newPath.Target = oldPath.Target;
            newPath.IsHighlightedPathOnlyForTests = true;
            oldPath.Hide();
        }
    }

    public void RequestPath(Vector3 pathStart, Vector3 pathEnd, Action<Vector3[], bool> callback)
    {
        // When the queue already holds maxActiveRequestsCount requests, the new request is dropped
        // and its callback never runs. TryProcessNext is still called.
        if (requests.Count < maxActiveRequestsCount)
        {
            PathInfo newRequest = new PathInfo(pathStart, pathEnd, callback);
            requests.Enqueue(newRequest);
        }
        TryProcessNext();
    }

    private void TryProcessNext()
    {
        if (!isProcessingPath && requests.Count > 0)
        {
            currentPathRequest = requests.Dequeue();
            isProcessingPath = true;
            StartFindPath(currentPathRequest.PathStart, currentPathRequest.PathEnd);
        }
    }

    private void FinishedProcessingPath(Vector3[] path, bool success)
    {
        // The callback runs before the flag clears. A request made from inside the callback is
        // therefore only queued, and the TryProcessNext below starts it.
        currentPathRequest.Callback(path, success);
        isProcessingPath = false;
        TryProcessNext();
    }

    private void StartFindPath(Vector3 source, Vector3 target)
    {
        StartCoroutine(FindPath(source, target));
    }

    IEnumerator FindPath(Vector3 source, Vector3 target)
    {
        Vector3[] waypoints = new Vector3[0];
        bool pathSuccess = false;

        Node startNode = Grid.Me.GetNodeFromWorldPoint(source);
        Node endNode = Grid.Me.GetNodeFromWorldPoint(target);

        // Endpoints that are off the grid fail with an empty array after a one-frame yield. Every
        // answer arrives at least one frame after its request starts.
        if (startNode == null || endNode == null)
        {
            yield return null;
            waypoints = new Vector3[0];
            FinishedProcessingPath(waypoints, pathSuccess);
            yield break;
        }

        // An unwalkable endpoint is replaced by a nearby node from the grid. If the replacement is
        // still unwalkable, the search is skipped and the request fails.
        if (!endNode.IsWalkable)
        {
            endNode = Grid.Me.GetClosetNodeFromNode(startNode, endNode, 1);
        }
        if (!startNode.IsWalkable)
        {
            startNode = Grid.Me.GetClosetNodeFromNode(endNode, startNode, 1);
        }

        if (startNode.IsWalkable && endNode.IsWalkable)
        {
            Heap<Node> openSet = new Heap<Node>(Grid.Me.MaxSize);
            HashSet<Node> closedSet = new HashSet<Node>();
            openSet.Add(startNode);

            // The whole search runs within the current frame, and the coroutine yields only once,
            // after it finishes.
            while (openSet.Count > 0)
            {
                Node currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                if (currentNode == endNode)
                {
                    pathSuccess = true;
                    break;
                }

                foreach (Node neighbour in Grid.Me.GetNeighbours(currentNode))
                {
                    if (!neighbour.IsWalkable || closedSet.Contains(neighbour))
                    {
                        continue;
                    }
                    // The cost is the cost so far, plus the step distance, plus the neighbour's
                    // Penalty. The heuristic is GetDistance to endNode.
                    int newMovementCostToNeighbour = currentNode.GCost + currentNode.GetDistance(neighbour) + neighbour.Penalty;
                    // Costs live on the shared Node objects and are not reset between searches. A
                    // node not yet in this search's open set is always overwritten, not compared
                    // with a leftover GCost.
                    if (newMovementCostToNeighbour < neighbour.GCost || !openSet.Contains(neighbour))
                    {
                        neighbour.GCost = newMovementCostToNeighbour;
                        neighbour.HCost = neighbour.GetDistance(endNode);
                        neighbour.Parent = currentNode;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                        else
                        {
                            openSet.Update(neighbour);
                        }
                    }
                }
            }
        }

        yield return null;
        if (pathSuccess)
        {
            waypoints = RetracePath(startNode, endNode);
        }
        FinishedProcessingPath(waypoints, pathSuccess);

    }

    /// <summary>
    /// This follows Parent links from target back to source, so the waypoints run from the target
    /// end to the source end. source is added twice so the final step direction is zero, which
    /// forces the source point into the simplified output.
    /// </summary>
    private Vector3[] RetracePath(Node source, Node target)
    {
        List<Node> path = new List<Node>();
        Node currentNode = target;
        while (currentNode != source)
        {
            path.Add(currentNode);
            currentNode = currentNode.Parent;
        }
        path.Add(source);
        path.Add(source);
        
        return GetSimplifyPath(path);
    }

    private Vector3[] GetSimplifyPath(List<Node> path)
    {
        List<Vector3> waypoint = new List<Vector3>();
        Vector2 oldPosition = Vector2.zero;
        // With simplifyPath on, a node is kept only where the step direction to the next node
        // changes. Example: (5,0),(4,0),(3,0),(3,1),(3,1) keeps (5,0),(3,0),(3,1). When the start
        // and end nodes coincide, the result is empty, or one point with simplifyPath off, and
        // IsPath rejects it.
        for (int i = 1; i < path.Count; i++)
        {
            Vector2 newPosition = new Vector2(path[i - 1].GridX - path[i].GridX, path[i - 1].GridY - path[i].GridY);
            if (newPosition != oldPosition || !simplifyPath)
            {
                waypoint.Add(path[i - 1].WorldPosition);
            }
            oldPosition = newPosition;
        }
        return waypoint.ToArray();
    }
}
