/*
 * Draws a route from this object to a Target across the shared grid and keeps that route up to
 * date. Awake registers the object with PathController, and Start and Update send path requests.
 * PathController later answers through OnPathFound, which stores the new waypoints in Path and
 * moves the previous ones to PreviousPath. Each frame, Update checks the stored path against the
 * current positions and requests a new one when it has gone stale, or hides the route when there
 * is no target. Subclasses draw Path and use IsPathCompatibility to decide whether to restart
 * their animation.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

public abstract class HighlightedPath : MonoBehaviour
{
    /// <summary>
    /// PathController sets this on the copies it creates in the other style, and style switching
    /// skips those copies.
    /// </summary>
    [HideInInspector]
    public bool IsHighlightedPathOnlyForTests = false;

    [SerializeField]
    private Transform target;
    [SerializeField]
    private GameObject startWaypointPrefab;
    [SerializeField]
    private GameObject endWaypointPrefab;
    [SerializeField]
    private float maxDistanceBetweenWaypoints = 1f;
    [SerializeField]
    private float delayAfterCompletedImpuls = 1f;

    /// <summary>
    /// The waypoints run from the target end back toward this object, because PathController
    /// retraces them from the target. So Path[0] lies near Target and the last point lies near
    /// transform.position.
    /// </summary>
    protected Vector3[] Path { get; private set; }
    protected Vector3[] PreviousPath { get; private set; }
    public bool IsActive { get; private set; }

    public Transform Target
    {
        get { return target; }
        set { target = value; }
    }
    public GameObject StartWaypointPrefab
    {
        get { return startWaypointPrefab; }
        set { startWaypointPrefab = value; }
    }
    public GameObject EndWaypointPrefab
    {
        get { return endWaypointPrefab; }
        set { endWaypointPrefab = value; }
    }
    public float MaxDistanceBetweenWaypoints
    {
        get { return maxDistanceBetweenWaypoints; }
        set { maxDistanceBetweenWaypoints = value; }
    }
    public float DelayAfterCompletedImpuls
    {
        get { return delayAfterCompletedImpuls; }
        set { delayAfterCompletedImpuls = value; }
    }

    protected virtual void Awake()
    {
        // PathController.Me must already exist when Awake runs. Registration lets the controller
        // switch this path's style later.
        PathController.Me.AddHighlightedPath(this);
        IsActive = gameObject.activeSelf;
    }

    protected virtual void Start()
    {
        CreatePathRequest();
    }

    protected virtual void Update()
    {
        //проверить не надо ли создать для нее новый путь
        if (IsPath(Path) && IsTarget())
        {
            if (GetPathActualStatus() == PathActualStatus.NotActual)
            {
                CreatePathRequest();
            }
        }
        else if (IsTarget())
        {
            // With a target but no usable path (none yet, or fewer than two points), a request
            // goes out every frame until one succeeds. PathController drops requests once its
            // queue is full.
            CreatePathRequest();
        }
        else //не должна быть активна
        {
            Hide();
        }
    }

    private void CreatePathRequest()
    {
        if (Target == null)
        {
            return;
        }
        PathController.Me.RequestPath(transform.position, Target.position, OnPathFound);
    }

    protected virtual void OnPathFound(Vector3[] path, bool successful)
    {
        // A failed search leaves Path and PreviousPath unchanged.
        if (successful)
        {
            PreviousPath = Path;
            Path = path;
        }
    }

    protected bool IsPathCompatibility(float maxDisntace)
    {
        if (!IsPath(PreviousPath))
        {
            return true;
        }
        // Only the first two waypoints, at the target end, are compared. Example with maxDisntace
        // 1: PreviousPath[0] at (0,0,0) and Path[0] at (1.5,0,0) gives false. A path with fewer
        // than two points also gives false.
        for (int i = 0; i < 2; i++)
        {
            if (PreviousPath.Length - 1 < i 
                || Path.Length - 1 < i 
                || Vector3.Distance(PreviousPath[i], Path[i]) > maxDisntace)
            {
                return false;
            }
        }
        return true;
    }

    protected PathActualStatus GetPathActualStatus()
    {
        var sourceNode = Grid.Me.GetNodeFromWorldPoint(transform.position);
        var endPathNode = Grid.Me.GetNodeFromWorldPoint(Path[Path.Length - 1]);
        var targetNode = Grid.Me.GetNodeFromWorldPoint(Target.position);
        var startPathNode = Grid.Me.GetNodeFromWorldPoint(Path[0]);

        if (sourceNode == null || endPathNode == null || targetNode == null || startPathNode == null)
        {
            return PathActualStatus.Missing;
        }
        // The path counts as stale only when both checks fail. That means some endpoint has left
        // its grid node, and some endpoint is more than NodeDiameter from its waypoint.
        // endPathNode fills the startPathNode slot because Path ends at this object.
        if (IsNodeDistanceCorrect(sourceNode, endPathNode, targetNode, startPathNode) == false
            && IsRealDistanceCorrect(sourceNode, endPathNode, targetNode, startPathNode) == false)
        {
            return PathActualStatus.NotActual;
        }
        return PathActualStatus.Actual;
    }

    private bool IsNodeDistanceCorrect(Node sourceNode, Node startPathNode, Node targetNode, Node endPathNode)
    {
        // This requires an exact node match: a difference of one cell on either axis fails.
        if (Mathf.Abs(sourceNode.GridX - startPathNode.GridX) >= 1
            || Mathf.Abs(sourceNode.GridY - startPathNode.GridY) >= 1
            || Mathf.Abs(targetNode.GridX - endPathNode.GridX) >= 1
            || Mathf.Abs(targetNode.GridY - endPathNode.GridY) >= 1)
        {
            return false;
        }
        return true;
    }

    private bool IsRealDistanceCorrect(Node sourceNode, Node startPathNode, Node targetNode, Node endPathNode)
    {
        // With NodeDiameter 1, a Target that has moved 0.8 away from Path[0] still passes.
        if (Vector3.Distance(transform.position, Path[Path.Length - 1]) > Grid.Me.NodeDiameter
            || Vector3.Distance(Target.position, Path[0]) > Grid.Me.NodeDiameter)
        {
            return false;
        }
        return true;
    }


    protected bool IsPath(Vector3[] path)
    {
        return path != null && path.Length >= 2;
    }

    protected bool IsTarget()
    {
        return Target != null;
    }

    public virtual void Show()
    {
        IsActive = true;
    }

    public virtual void Hide()
    {
        IsActive = false;
    }

    protected virtual void OnDestroy()
    {
        if (PathController.Me != null)
        {
            PathController.Me.RemoveHighlighthedPath(this);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        if (Path != null)
        {
            for (int i = 1; i < Path.Length; i++)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawLine(Path[i - 1], Path[i]);
            }
        }
    }
}
