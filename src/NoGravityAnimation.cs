/*
 * Plays a one-time animation. Appear acts only on its first call: it activates the object and runs
 * four timed coroutines on Game.Coroutines that fade images with tweens and play a sound. Timings
 * are counted in frames of a 30 fps timeline and measured in unscaled time from each coroutine's
 * start. Show deactivates the object after 180 frames, which is 6 s.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NoGravityAnimation : MonoBehaviour
{
    [SerializeField]
    private Image bg;

    [SerializeField]
    private Image text;

    [SerializeField]
    private Image shine;

    [SerializeField]
    private Image star;

    [SerializeField]
    private Image blink;

    /// <summary>
    /// One frame of a 30 fps timeline, so 22 frames is about 0.73 s.
    /// </summary>
    private const float frameLength = 1f / 30f;

    private bool firstView = true;

    public void Appear()
    {
        if(!firstView)
        {
            return;
        }

        firstView = false;
        gameObject.SetActive(true);

        Game.Coroutines.StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
        float startTime = Time.unscaledTime;
        float currTime = startTime;

        Game.Coroutines.StartCoroutine(ShowBg());
        Game.Coroutines.StartCoroutine(ShowText());
        Game.Coroutines.StartCoroutine(ShowBlink());
        Game.Coroutines.StartCoroutine(ShowStar());

        // The do-while form yields at least one frame before checking the elapsed time.
        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 180);

        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator ShowBg()
    {
        float startTime = Time.unscaledTime;
        float currTime = startTime;

        // The background fades in over 22 frames, then fades out from frame 135 over 14 frames. It
        // finishes at frame 149, before Show hides the object at 180.
        bg.DOFade(1f, frameLength * 22);

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 135);

        bg.DOFade(0f, frameLength * 14);
    }

    private IEnumerator ShowText()
    {
        float startTime = Time.unscaledTime;
        float currTime = startTime;

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 20);

        // The text fades in over frames 20–28 and, like the background, fades out from frame 135.
        text.DOFade(1f, frameLength * 8);

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 135);

        text.DOFade(0f, frameLength * 14);
    }

    private IEnumerator ShowBlink()
    {
        float startTime = Time.unscaledTime;
        float currTime = startTime;

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 22);

        // At frame 22 the sound plays and the shine fades in over 5 frames, then fades out from
        // frame 33 over 12 frames.
        MasterAudio.PlaySound("NoGravity");
        shine.DOFade(1f, frameLength * 5);

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 33);

        shine.DOFade(0f, frameLength * 12);
    }

    private IEnumerator ShowStar()
    {
        float startTime = Time.unscaledTime;
        float currTime = startTime;

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 77);

        // The star and blink fade in together at frame 77 and fade out at frame 91, taking 9
        // frames each way.
        star.DOFade(1f, frameLength * 9);
        blink.DOFade(1f, frameLength * 9);

        do
        {
            yield return null;
            currTime = Time.unscaledTime;
        } while (currTime - startTime < frameLength * 91);

        star.DOFade(0f, frameLength * 9);
        blink.DOFade(0f, frameLength * 9);
    }
}
