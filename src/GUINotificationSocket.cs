/*
 * Places a notification socket in world space and animates it toward target positions over half a
 * second of unscaled time. Each move increments an ID, and an older ToPosition coroutine exits
 * once the ID changes, so only the latest move continues. TargetPosition and the largest measured
 * height let callers work out where the socket's top and bottom will sit before it arrives.
 */
using UnityEngine;
using System.Collections;

public class GUINotificationSocket : MonoBehaviour
{
    [SerializeField]
    private RectTransform bottom;

    public GUINotificationBase notification { get; private set; }

    private float maxHeight;

    public bool Empty => notification == null;

    public Vector3 TargetPosition { get; private set; }

    public float CurrentTopVerticalPositionInWorldSpace => transform.position.y;

    public float CurrentBottomVerticalPositionInWorldSpace => bottom.position.y;

    public float HeightInWorldSpace 
    {
        get 
        {
            float height = CurrentTopVerticalPositionInWorldSpace - CurrentBottomVerticalPositionInWorldSpace;

            // Keeps the largest height seen, so a socket that has shrunk still reports its tallest
            // size.
            if (height > maxHeight)
            {
                maxHeight = height;
                return height;
            }

            return maxHeight;
        }
    }

    public float TargetTopVerticalPositionInWorldSpace => TargetPosition.y;

    public float TargetBottomVerticalPositionInWorldSpace => TargetPosition.y - HeightInWorldSpace;

    public float DisplayProgress
    {
        get
        {
            if (notification)
            {
                return notification.DisplayProgress;
            }

            return 1f;
        }
    }

    private long currentCoroutineID;

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void Adopt(GUINotificationBase notif)
    {
        gameObject.SetActive(true);
        notif.transform.SetParent(transform, false);

        notification = notif;
    }

    public void RunToPosition(Vector3 worldSpacePosition)
    {
        gameObject.SetActive(true);

        TargetPosition = worldSpacePosition;

        StartCoroutine(ToPosition(worldSpacePosition, 0.5f, ++currentCoroutineID));
    }

    public void RunToPositionHorizontal(Vector3 worldSpacePosition) 
    {
        // Snaps y to the target first, so only x animates.
        transform.position = new Vector3(transform.position.x, worldSpacePosition.y, transform.position.z);

        gameObject.SetActive(true);

        TargetPosition = worldSpacePosition;

        StartCoroutine(ToPosition(worldSpacePosition, 0.5f, ++currentCoroutineID));
    }

    public void RunToPositionVertical(Vector3 worldSpacePosition) 
    {
        // Snaps x to the target first, so only y animates.
        transform.position = new Vector3(worldSpacePosition.x, transform.position.y, transform.position.z);

        gameObject.SetActive(true);

        TargetPosition = worldSpacePosition;

        StartCoroutine(ToPosition(worldSpacePosition, 0.5f, ++currentCoroutineID));
    }

    protected IEnumerator ToPosition(Vector3 worldSpacePosition, float time, float coroutineID)
    {
        float passedTime = 0f;
        float progress = 0f;
        // With time 0.5, inversedTime is 2, so progress reaches 1 after 0.5 s.
        float inversedTime = 1f / time;

        Vector3 startPosition = transform.position;

        while(progress < 1f && coroutineID == currentCoroutineID)
        {
            progress = passedTime * inversedTime;
            // Lerps toward the current TargetPosition rather than the argument, and Lerp clamps
            // any progress above 1 to the target.
            transform.position = Vector3.Lerp(startPosition, TargetPosition, progress);
            // Each frame's step is capped at 1 s, so one long frame moves the socket at most that
            // far along.
            passedTime += Mathf.Clamp01(Time.unscaledDeltaTime);

            yield return null;
        }
    }
}
