/*
 * Scales its transform uniformly so the object grows with screens wider than MinimumScalingAspect.
 * At or below that aspect it keeps StartScale. OnEnable applies the scale at once, and a loop
 * started in Start reapplies it every frame or every real-time second.
 */
using System.Collections;
using UnityEngine;

public class ImageByAspectRatioScaler : MonoBehaviour
{
    public FrequencyType Frequency = FrequencyType.EveryFrame;
    public float MinimumScalingAspect = 16.0f / 9.0f;
    public float StartScale           = 1.0f;

    public enum FrequencyType
    {
        EveryFrame,
        EverySecond
    }

    void Start()
    {
        StartCoroutine(Loop());
    }
    void OnEnable()
    {
        Scale();
    }

    public void Scale()
    {
        float aspect = Screen.width / (float) Screen.height;
        if (aspect <= MinimumScalingAspect)
        {
            transform.localScale = new Vector3(StartScale,StartScale,1f);
            return;
        }
        // Example: a 21:9 screen (about 2.333) against a 16:9 minimum (about 1.778) gives a factor
        // of about 1.3125 times StartScale.
        float scale = StartScale * (aspect / MinimumScalingAspect);
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    IEnumerator Loop()
    {
        // Runs for the component's lifetime. It yields at end of frame or after one unscaled
        // second, depending on Frequency, which is read on each pass.
        while (true)
        {
            Scale();

            if (Frequency == FrequencyType.EveryFrame)
                yield return new WaitForEndOfFrame();
            else
                yield return new WaitForSecondsRealtime(1f);
        }
    }
}
