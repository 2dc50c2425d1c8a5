/*
 * Base class for notifications, driven by the Appear coroutine that subclasses start. A
 * notification fades in, stays, then fades out while sliding right, and finally destroys itself.
 * DisplayProgress reports its place in this lifetime: 0–0.2 while appearing, 0.2–0.8 while visible
 * and 0.8–1 while fading. Break ends the visible phase and halves the fade-out. All timing uses
 * unscaled time, so it advances even when the time scale is zero.
 */
using System.Collections;
using UnityEngine;

public class GUINotificationBase : MonoBehaviour
{
    [SerializeField]
    protected CanvasGroup canvasGroup;

    public float DisplayProgress { get; private set; }

    protected float startWidth = 300f;

    private bool stop;

    public void Break()
    {
        stop = true;
    }

    private void Start()
    {
        canvasGroup.alpha = 0;
    }

    protected IEnumerator Appear(float appearAtX, float appearingTime, float visibleTime, float fadeOutTime)
    {
        canvasGroup.alpha = 0;

        // Waits until the parent has moved to within 100 units left of appearAtX before fading in.
        while (transform.parent.position.x < appearAtX - 100)
        {
            yield return null;
        }

        float passedTime = 0f;
        float progress = 0f;

        while (passedTime < appearingTime)
        {
            progress = passedTime / appearingTime;
            canvasGroup.alpha = progress;
            passedTime += Time.unscaledDeltaTime;

            DisplayProgress = progress * 0.2f;
            yield return null;
        }

        canvasGroup.alpha = 1f;
        passedTime = 0f;

        // A negative visibleTime means the notification stays 600 s unless Break is called. For
        // example, with visibleTime 4, after 2 s DisplayProgress is 0.2 + 0.5 × 0.6 = 0.5.
        visibleTime = visibleTime < 0 
            ? 600f 
            : visibleTime;

        while (passedTime < visibleTime && !stop)
        {
            passedTime += Time.unscaledDeltaTime;
            progress = passedTime / visibleTime;

            DisplayProgress = 0.2f + progress * 0.6f;
            yield return null;
        }

        passedTime = 0f;

        if (stop)
        {
            fadeOutTime *= 0.5f;
        }

        var startPosition = transform.parent.localPosition;
        while (passedTime < fadeOutTime)
        {
            progress = passedTime / fadeOutTime;
            float alpha = 1f - progress;
            canvasGroup.alpha = alpha;
            passedTime += Time.unscaledDeltaTime;

            // Slides the parent 100 units right over the fade. Afterwards only this object is
            // destroyed, not the parent.
            transform.parent.localPosition = new Vector3(startPosition.x + 100f * progress, startPosition.y, startPosition.z);
            DisplayProgress = 0.8f + progress * 0.2f;
            yield return null;
        }

        Destroy(gameObject);
    }
}
