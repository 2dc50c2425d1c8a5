/*
 * Draws the path with a LineRenderer created under PathController, plus optional start and end
 * markers. It repeats a pulse by tweening the line material's _Fill value from 0 to 1. Each
 * successful path answer rewrites the line positions and markers in DrawLine and starts or
 * restarts the Impuls coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public sealed class HighlightedPathLine : HighlightedPath
{
    [SerializeField]
    private LineRenderer linePrefab;
    [SerializeField]
    private float impulsAnimationTime = 1f;

    private Coroutine impulsCoroutine;
    private LineRenderer line;
    private GameObject startLine = null;
    private GameObject endLine = null;

    public LineRenderer LinePrefab
    {
        get { return linePrefab; }
        set { linePrefab = value; }
    }
    public float ImpulsAnimationTime
    {
        get { return impulsAnimationTime; }
        set { impulsAnimationTime = value; }
    }

    protected override void Start()
    {
        if (LinePrefab == null)
        {
            throw new System.NullReferenceException("Line prefab is null.");
        }
        base.Start();
        Transform parent = PathController.Me.transform;
        // The line and markers are parented to PathController, not to this object, so OnDestroy
        // has to destroy them itself.
        line = Instantiate(LinePrefab, parent);
        if (StartWaypointPrefab != null)
        {
            startLine = Instantiate(StartWaypointPrefab, parent);
        }
        if (EndWaypointPrefab != null)
        {
            endLine = Instantiate(EndWaypointPrefab, parent);
        }
    }

    protected override void OnPathFound(Vector3[] path, bool successful)
    {
        base.OnPathFound(path, successful);
        if (successful)
        {
            DrawLine();
        }
    }

    private void DrawLine()
    {
        if (line && IsPath(Path))
        {
            for (int i = 0; i < Path.Length; i++)
            {
                // This raises the stored Path array in place by 0.01 on y. Later status checks,
                // compatibility checks and gizmos therefore use the raised points.
                Path[i] = new Vector3(Path[i].x, Path[i].y + 0.01f, Path[i].z);
            }
            line.positionCount = Path.Count();
            line.SetPositions(Path);
            if (startLine != null)
            {
                // The markers get another 0.01, so they sit 0.02 above the original waypoint
                // height.
                startLine.transform.position = Path[0] + Vector3.up * 0.01f;
            }
            if (endLine != null)
            {
                endLine.transform.position = Path[Path.Length - 1] + Vector3.up * 0.01f;
            }

            if (impulsCoroutine == null)
            {
                impulsCoroutine = StartCoroutine(Impuls());
            }
            // If the first two waypoints moved more than MaxDistanceBetweenWaypoints, the fill
            // pulse restarts from zero.
            if (!IsPathCompatibility(MaxDistanceBetweenWaypoints))
            {
                StopCoroutine(impulsCoroutine);
                impulsCoroutine = StartCoroutine(Impuls());
            }
        }
    }

    private IEnumerator Impuls()
    {
        while (IsPath(Path))
        {
            float currentValue = 0f;
            // Each cycle starts _Fill from 0 and reaches 1 after ImpulsAnimationTime seconds. The
            // coroutine waits for the tween to complete before pausing for
            // DelayAfterCompletedImpuls.
            yield return DOTween.To(() => currentValue, (x) =>
            {
                currentValue = x;
                line.material.SetFloat("_Fill", currentValue);
            }, 1f, ImpulsAnimationTime).WaitForCompletion();
            yield return new WaitForSeconds(DelayAfterCompletedImpuls);
        }
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        // Before Start creates the line, Show and Hide do nothing and leave IsActive unchanged.
        if (line == null)
        {
            return;
        }
        base.Show();
        line.gameObject.SetActive(true);
        if (endLine != null)
        {
            endLine.SetActive(true);
        }
        if (startLine != null)
        {
            startLine.SetActive(true);
        }
    }

    [ContextMenu("Hide")]
    public override void Hide()
    {
        if (line == null)
        {
            return;
        }
        base.Hide();
        line.gameObject.SetActive(false);
        if (endLine != null)
        {
            endLine.SetActive(false);
        }
        if (startLine != null)
        {
            startLine.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (line != null)
        {
            Destroy(line.gameObject);
        }
        Destroy(endLine);
        Destroy(startLine);
    }
}
