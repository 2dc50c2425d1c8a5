/*
 * Draws the path as evenly spaced dots taken from a fixed pool. It adds an optional start marker,
 * an end marker, and a ghost dot that sweeps along the dots as a repeating pulse. Start builds the
 * pool, all hidden, under a holder object parented to PathController. Each successful path answer
 * repositions the dots in DrawDots, hides the unused ones, and starts or restarts the Impuls
 * coroutine. Show and Hide toggle the holder and the markers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class HighlightedPathDots : HighlightedPath
{
    [SerializeField]
    private GameObject dotPrefab;
    [SerializeField]
    private GameObject dotGhostPrefab;
    [SerializeField, Range(0, 1)]
    private float distanceBetweenDots = 0.2f;
    [SerializeField]
    private int dotsCount = 100;    
    [SerializeField]
    private float impulsAnimationSpeed = 0.1f;

    /// <summary>
    /// The pool holds DotsCount objects. Slot 0 is the start marker when one exists, and the last
    /// slot is endDot, which DrawDots reserves for the final point of the path.
    /// </summary>
    private List<GameObject> dots = new List<GameObject>();
    private Coroutine impulsCoroutine = null;
    private GameObject parent = null;
    private GameObject startDot = null;
    private GameObject endDot = null;
    private GameObject ghostDot = null;
    /// <summary>
    /// This is the number of dots the last DrawDots call wanted, and it can exceed dots.Count on a
    /// long path. Impuls ends its sweep here.
    /// </summary>
    private int numberOfActiveDots = 0;

    public GameObject DotPrefab
    {
        get { return dotPrefab; }
        set { dotPrefab = value; }
    }
    public GameObject DotGhostPrefab
    {
        get { return dotGhostPrefab; }
        set { dotGhostPrefab = value; }
    }
    public float DistanceBetweenDots
    {
        get { return distanceBetweenDots; }
        set { distanceBetweenDots = value; }
    }
    public int DotsCount
    {
        get { return dotsCount; }
        set { dotsCount = value; }
    }
    public float ImpulsAnimationSpeed
    {
        get { return impulsAnimationSpeed; }
        set { impulsAnimationSpeed = value; }
    }

    protected override void Start()
    {
        // The check runs before base.Start, so no path request is sent without a dot prefab.
        if (DotPrefab == null)
        {
            throw new System.NullReferenceException("Dot prefab is null.");
        }
        // PathController answers no earlier than the next frame, so the pool built below exists
        // before OnPathFound runs.
        base.Start();
        parent = new GameObject();
        parent.transform.SetParent(PathController.Me.transform);
        if (StartWaypointPrefab != null)
        {
            startDot = Instantiate(StartWaypointPrefab, parent.transform);
        }
        if (EndWaypointPrefab != null)
        {
            endDot = Instantiate(EndWaypointPrefab, parent.transform);
        }
        else
        {
            endDot = new GameObject();
            endDot.transform.SetParent(parent.transform);
        }
        if (DotGhostPrefab != null)
        {
            ghostDot = Instantiate(DotGhostPrefab, parent.transform);
        }
        else
        {
            ghostDot = new GameObject();
            ghostDot.transform.SetParent(parent.transform);
        }

        for (int i = 0; i < DotsCount; i++)
        {
            GameObject newDot = null;
            if (startDot != null && i == 0)
            {
                newDot = startDot;
            }
            else if (endDot != null && i == DotsCount - 1)
            {
                newDot = endDot;
            }
            else
            {
                newDot = Instantiate(DotPrefab, parent.transform);
            }
            newDot.SetActive(false);
            dots.Add(newDot);
        }
    }

    protected override void OnPathFound(Vector3[] path, bool successful)
    {
        base.OnPathFound(path, successful);
        if (successful)
        {
            DrawDots();
        }
    }

    private void DrawDots()
    {
        if (IsPath(Path))
        {
            // This is the offset from the segment start to its first dot. It carries over between
            // segments so the spacing continues across corners.
            float distance = 0;
            numberOfActiveDots = 0;
            for (int i = 0; i < Path.Length; i++)
            {
                if (i < Path.Length - 1)
                {
                    // This is the length left in the segment after that offset. It is negative
                    // when the segment is shorter than the carried offset.
                    float distanceFromPreviosPoint = Vector3.Distance(Path[i], Path[i + 1]) - distance;
                    float countDotsPerStep = Mathf.Floor(distanceFromPreviosPoint / DistanceBetweenDots);
                    // On a short final segment the loop below would place nothing, so one dot is
                    // forced onto the segment's end point.
                    if (distanceFromPreviosPoint < 0 && i == Path.Length - 2)
                    {
                        countDotsPerStep = 0;
                        distance = Vector3.Distance(Path[i], Path[i + 1]);
                    }
                    Vector3 normalPoint = Vector3.Normalize(Path[i + 1] - Path[i]);

                    // The loop places countDotsPerStep + 1 dots at distance plus multiples of the
                    // spacing. Example: spacing 0.2, a 0.5 segment and offset 0 give floor(2.5) =
                    // 2, so dots land at 0, 0.2 and 0.4.
                    for (float j = 0; j <= countDotsPerStep; j++)
                    {
                        // Past the pool size nothing is placed, but the count keeps rising. In
                        // that case the end dot is not moved either.
                        if (numberOfActiveDots < dots.Count)
                        {
                            float movementAmount = j * DistanceBetweenDots + distance;
                            Vector3 position = movementAmount * normalPoint + Path[i];
                            int dotIndex = numberOfActiveDots;
                            // The last dot of the last segment goes to the end slot instead of the
                            // next sequential slot.
                            if (i == Path.Length - 2 && j == countDotsPerStep)
                            {
                                dotIndex = DotsCount - 1;
                            }
                            dots[dotIndex].SetActive(true);
                            dots[dotIndex].transform.position = new Vector3(position.x, position.y + 0.01f, position.z);
                        }
                        numberOfActiveDots++;
                    }

                    // Continuing the example, 0.5 % 0.2 = 0.1, which leaves an offset of 0.2 - 0.1
                    // = 0.1 for the next segment and keeps a 0.2 gap across the corner. A negative
                    // remainder carries the unused part of the offset instead.
                    distance = distanceFromPreviosPoint < 0
                        ? -distanceFromPreviosPoint
                        : DistanceBetweenDots - distanceFromPreviosPoint % DistanceBetweenDots;
                }
            }

            // The loop starts one below numberOfActiveDots because that sequential slot was
            // skipped when the final dot moved to the end slot. The end slot itself is left alone.
            for (int i = numberOfActiveDots - 1; i < dots.Count - 1; i++)
            {
                dots[i].SetActive(false);
            }
            if (ghostDot != null)
            {
                if (impulsCoroutine == null)
                {
                    impulsCoroutine = StartCoroutine(Impuls());
                }
                // If the first two waypoints moved more than MaxDistanceBetweenWaypoints, the
                // pulse restarts from the first dot.
                if (!IsPathCompatibility(MaxDistanceBetweenWaypoints))
                {
                    StopCoroutine(impulsCoroutine);
                    impulsCoroutine = StartCoroutine(Impuls());
                }
            }
        }
    }

    private IEnumerator Impuls()
    {
        int ghostIndex = 0;
        while (IsPath(Path))
        {
            // At the end of the active dots, the ghost hides, waits DelayAfterCompletedImpuls, and
            // starts again from slot 0.
            if (ghostIndex >= numberOfActiveDots || ghostIndex >= dots.Count)
            {
                ghostIndex = 0;
                ghostDot.SetActive(false);
                yield return new WaitForSeconds(DelayAfterCompletedImpuls);
            }
            if (ghostDot.activeSelf == false)
            {
                ghostDot.SetActive(true);
            }
            // Slot 0 and hidden dots are skipped without waiting. Each visible dot is swapped for
            // the ghost for ImpulsAnimationSpeed seconds and then shown again.
            if (ghostIndex > 0 && dots[ghostIndex].activeSelf == true)
            {
                GameObject dot = dots[ghostIndex];
                dot.SetActive(false);
                ghostDot.transform.position = dot.transform.position;
                yield return new WaitForSeconds(ImpulsAnimationSpeed);
                dot.SetActive(true);
                ghostIndex++;
            }
            else
            {
                ghostIndex++;
            }
        }
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();
        // This needs Start to have run, because parent and endDot are created there.
        parent.SetActive(true);
        if (startDot != null)
        {
            startDot.SetActive(true);
        }
        endDot.SetActive(true);
    }

    [ContextMenu("Hide")]
    public override void Hide()
    {
        base.Hide();
        parent.SetActive(false);
        if (startDot != null)
        {
            startDot.SetActive(false);
        }
        endDot.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The dots and the ghost are children of parent, so they are destroyed along with it.
        Destroy(parent);
        Destroy(endDot);
        Destroy(startDot);
    }
}
