/*
 * Holds two types for product notifications. ShelterNotificationIds is a mutable record of asset
 * type, id and amount that the queue can merge into after enqueuing. ShelterNotification is a
 * single on-screen entry: InitializeNotification fills it, and Appear slides it along X while
 * fading it in. After its lifetime it fades out, reports to GUIShelter.Me.ProductNotifications and
 * destroys itself. ChangeTweenY replaces its vertical tween whenever its slot changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;
using LanleTix;
using Shelter.GUI;

public class ShelterNotificationIds
{
    public AssetBundleType AssetBundleType;
    public int Id;
    /// <summary>
    /// A public, mutable field, so a queued instance keeps accumulating amounts until it is
    /// dequeued.
    /// </summary>
    public int Amount;

    public ShelterNotificationIds(AssetBundleType assetBundleType, int id, int amount)
    {
        AssetBundleType = assetBundleType;
        Id = id;
        Amount = amount;
    }
}

public class ShelterNotification : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Image backgroundIconImage;

    [SerializeField]
    private Image amountShadowImage;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private TextMeshProUGUI amountText;

    [SerializeField]
    private AutoLocalizedTextMeshProUGUI messageText;

    [SerializeField]
    private float appearEndPosX;

    [SerializeField]
    private float alphaStart = 0;

    [SerializeField]
    private float alphaEnd = 255;

    [SerializeField]
    private float appearAnimationDuration = 1f;

    [SerializeField]
    private float disappearAnimationDuration = 3f;

    /// <summary>
    /// Seconds from Appear until fade-out begins. With the defaults, the object is destroyed after
    /// 5 + 3 = 8 seconds.
    /// </summary>
    public float lifetime = 5f;

    private RectTransform rectTransform;

    private Tweener movementXTweener;

    private Tweener movementYTweener;

    private Tweener alphaTweener;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void InitializeNotification(Sprite icon, string amount, string message)
    {
        iconImage.sprite = icon;
        amountText.text = amount;
        messageText.text = message;
        messageText.Reload();
    }

    public void Appear()
    {
        movementXTweener = rectTransform.DOAnchorPosX(appearEndPosX, appearAnimationDuration);

        canvasGroup.alpha = alphaStart;
        alphaTweener = DOTween.To(() => canvasGroup.alpha, value => {
            canvasGroup.alpha = value;
        }, alphaEnd, appearAnimationDuration);

        StartCoroutine(DelayedDisappear(lifetime));
    }

    public void ChangeTweenY(float notificationOffsetY, float slidingUpSpeed, int slot)
    {
        // Killing the previous Y tween keeps two vertical tweens from fighting when slots change
        // twice in quick succession.
        KillMovementYTween();

        movementYTweener = rectTransform.DOAnchorPosY(slot * notificationOffsetY, slidingUpSpeed);
    }

    public void DestroyNotification()
    {
        // Stops DelayedDisappear, so an outside destroy such as ClearNotifications does not
        // trigger a second destroy later.
        StopAllCoroutines();

        KillMovementXTween();
        KillMovementYTween();
        KillAlphaTween();

        // Reports before Destroy, so the owner can still match this reference to its slot and free
        // it.
        GUIShelter.Me.ProductNotifications.NotificationDestroyed(this);

        Destroy(gameObject);
    }

    private IEnumerator DelayedDisappear(float time)
    {
        yield return new WaitForSeconds(time);

        // The fade-out tween is stored in movementXTweener, so killing that field in
        // DestroyNotification also stops the fade.
        movementXTweener = DOTween.To(() => backgroundImage.color.a, value => {
            canvasGroup.alpha = value;
        }, alphaStart, disappearAnimationDuration);

        yield return new WaitForSeconds(disappearAnimationDuration);

        DestroyNotification();
    }

    private void KillMovementXTween()
    {
        // The null checks let DestroyNotification run even if Appear or ChangeTweenY never created
        // a tween.
        if (!movementXTweener.IsNull())
        {
            movementXTweener.Kill();
        }
    }

    private void KillMovementYTween()
    {
        if (!movementYTweener.IsNull())
        {
            movementYTweener.Kill();
        }
    }

    private void KillAlphaTween()
    {
        if (!alphaTweener.IsNull())
        {
            alphaTweener.Kill();
        }
    }
}
