/*
 * Drives a full-screen fade overlay, which is the Image on this GameObject, plus an optional icon
 * and a separate background image with a dim layer. There are two fade paths. The callback-first
 * overloads run a DOTween tween. The time-first overloads run a coroutine that lerps colours and
 * locks kitchen input. Both paths share the overlay Image cached in Awake, so no fade may start
 * before Awake. Each path cancels only its own earlier fade, a tween or a coroutine, not the other
 * path's.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

[RequireComponent(typeof(Image))]
public class FadeController : MonoBehaviour
{
    public Image FadeIcon;
    public Image BgImage;
    public Image BgDim;
    [SerializeField] private Sprite lightBackground;
    [SerializeField] private Sprite darkBackground;

    private void Awake()
    {
        _fadeBackground = GetComponent<Image>();
    }

    /// <summary>
    /// Builds the overlay target from Black through With, passing transparency, and fades the icon
    /// toward white; the icon is shown with the given sprite only when withIcon is true.
    /// </summary>
    public void FadeIn(System.Action callback, float fadeTime = 0.25f, bool withIcon = false, Sprite icon = null, float transparency = 1.0f)
    {
        Fade(Black.With(-1f, -1f, -1f, transparency), White, callback, fadeTime, withIcon, icon);
    }

    /// <summary>
    /// Overlay and icon both go to transparent black; since withIcon defaults to false, Fade
    /// deactivates the icon at once instead of fading it.
    /// </summary>
    public void FadeOut(System.Action callback, float fadeTime = 0.25f)
    {
        Fade(Transparent, Transparent, callback, fadeTime);
    }

    /// <summary>
    /// First covers the screen through FadeIn, then runs fadeOutCallback while covered, then fades
    /// clear and runs fadeInCallback once clear; no icon is shown.
    /// </summary>
    public void FadeOutIn(System.Action fadeOutCallback, System.Action fadeInCallback, float fadeTime = 0.25f)
    {
        FadeIn(() =>
        {
            fadeOutCallback?.Invoke();
            FadeOut(fadeInCallback, fadeTime);
        }, fadeTime);
    }

    /// <summary>
    /// Killing the running tween keeps two tweens off the same colour. DOTween's default Kill does
    /// not fire OnComplete, so the earlier callback is dropped and clicks stay blocked until this
    /// tween completes.
    /// </summary>
    void Fade(Color color, Color iconColor, System.Action callback, float fadeTime, bool withIcon = false, Sprite icon = null)
    {
        if (_fadeTween != null && _fadeTween.IsPlaying())
        {
            _fadeTween.Kill();
        }

        _fadeBackground.raycastTarget = true;

        if (FadeIcon != null)
        {
            if (withIcon)
            {
                FadeIcon.sprite = icon;
                FadeIcon.gameObject.SetActive(true);
                // This icon tween is not stored in _fadeTween, so a later Fade call does not kill
                // it.
                FadeIcon.DOColor(iconColor, fadeTime);
            }
            else
            {
                FadeIcon.gameObject.SetActive(false);
            }
        }

        // SetUpdate with independent update set to true keeps the tween running while
        // Time.timeScale is 0.
        _fadeTween = _fadeBackground.DOColor(color, fadeTime)
            .SetUpdate(UpdateType.Normal, true)
            .OnComplete(() =>
            {
                _fadeBackground.raycastTarget = false;
                callback?.Invoke();
            });
    }

    #region New version
    private readonly Color Black = new Color(0, 0, 0, 1);
    private readonly Color White = new Color(1f, 1f, 1f, 1f);
    private readonly Color Transparent = new Color(0, 0, 0, 0);

    private Image _fadeBackground;
    private Tweener _fadeTween;
    private Coroutine fadingCoroutine;

    public void FadeOut(float time, System.Action callback = null)
    {
        Fade(Transparent, time, Transparent, callback);
    }
    public void FadeIn(float time, System.Action callback = null)
    {
        Fade(Black, time, White, callback);
    }

    public void EnableFadeBackground()
    {
        _fadeBackground.color = Black;
    }

    /// <summary>
    /// Restarting is allowed because the new coroutine locks input again and unlocks it when it
    /// ends; the stopped coroutine never reaches its unlock line.
    /// </summary>
    public void Fade(Color color, float time, Color iconColor, System.Action callback = null)
    {
        if (fadingCoroutine != null)
        {
            StopCoroutine(fadingCoroutine);
        }
        fadingCoroutine = StartCoroutine(FadeCoroutine(color, time, iconColor, callback));
    }

    IEnumerator FadeCoroutine(Color color, float time, Color iconColor, System.Action callback = null)
    {
        // Input stays locked for the whole fade; the one-frame wait comes before the start colours
        // are sampled.
        Game.KitchenServices.KitchenInput.IsLocked = true;
        yield return null;

        _fadeBackground.raycastTarget = true;
        var startingColor = _fadeBackground.color;
        var startingColorIcon = Transparent;
        if (FadeIcon != null)
        {
            startingColorIcon = FadeIcon.color;
        }

        float timePassed = 0.0f;

        // Loop ends once the overlay matches the target. Example: time 0.5 with 0.1 s frames gives
        // lerp factors 0.2, 0.4 … 1.0, so five frames. With time 0 the factor is 1 on the first
        // pass. If already at the target, only the callback runs.
        while (_fadeBackground.color != color)
        {
            yield return null;
            // Unscaled time lets the fade run while the game is paused.
            timePassed += Time.unscaledDeltaTime;
            timePassed = Mathf.Clamp(timePassed, 0.0f, time);
            
            float lerpFactor = time > 0f ? timePassed / time : 1f;
            _fadeBackground.color = Color.Lerp(startingColor, color, lerpFactor);

            if (FadeIcon != null)
            {
                FadeIcon.color = Color.Lerp(startingColorIcon, iconColor, lerpFactor);
            }
        }
        Game.KitchenServices.KitchenInput.IsLocked = false;
        _fadeBackground.raycastTarget = false;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// The dim goes to half alpha while the image goes to full. Only the image tween is returned
    /// and carries the callback.
    /// </summary>
    public Tweener ToggleBG(bool active, float duration = 1f, System.Action callback = null)
    {
        BgDim.DOFade(active ? 0.5f : 0f, duration);
        return BgImage.DOFade(active ? 1f : 0f, duration).OnComplete(() =>
        {
            callback?.Invoke();
        });
    }

    public void ChangeBackgroundImageToLight()
    {
        if (BgImage.sprite != lightBackground)
        {
            BgImage.sprite = lightBackground;

        }
    }
    
    public void ChangeBackgroundImageToDark()
    {         
        if (BgImage.sprite != darkBackground)
        {
            BgImage.sprite = darkBackground;
        }
    }

    /// <summary>
    /// Makes the background image fully opaque at once, keeping its RGB.
    /// </summary>
    public void EnableBackgroundImage()
    {
        Color currCol = new Color(BgImage.color.r, BgImage.color.g, BgImage.color.b, 1f);
        BgImage.color = currCol;
    }
    #endregion
}
