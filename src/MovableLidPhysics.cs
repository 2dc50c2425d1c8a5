/*
 * Shows or hides a lid object on a movable with physics, either at once or after a delay.
 */
using System.Collections;
using UnityEngine;

public class MovableLidPhysics : MovablePhysics
{
    public GameObject lid;
    public float moveStartDelay;
    public float moveEndDelay = 1.2f;
    public float registerToPlayerHandDelay;
    public float unregisterFromPlayerHandDelay = 1.2f;
    bool lidActive;

    /// <summary>
    /// Requests for the current state are ignored. The flag changes at once and StopAllCoroutines
    /// cancels any pending delayed change, so the last request wins.
    /// </summary>
    public void SetLid(bool value, float delay)
    {
        if (lid != null && lidActive != value)
        {
            lidActive = value;
            StopAllCoroutines();
            if (delay > 0)
            {
                StartCoroutine(SetLidCoroutine(value, delay));
            }
            else
            {
                lid.SetActive(value);
            }
        }
    }

    IEnumerator SetLidCoroutine(bool value, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (lid != null)
        {
            lid.SetActive(value);
        }
    }
}
