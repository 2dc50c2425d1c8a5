/*
 * Slides a notification panel horizontally between a collapsed and an extended X anchor with
 * DOTween. State changes only when a tween completes, and each new tween kills the previous one.
 */
using DG.Tweening;
using UnityEngine;

public class ChristmasDinnerNotificationUICollapseAnimation
{
    internal enum State
    {
        Collapsed,
        Extended
    }

    private RectTransform christmasDinnerNotificationPanel;
    private float collapsedPosition;
    private float extendedPosition;
    private float duration;
    private State state;
    private Tweener currentTween;

    public ChristmasDinnerNotificationUICollapseAnimation(RectTransform christmasDinnerNotificationPanel,
        float collapsedPosition, float extendedPosition, float duration)
    {
        this.christmasDinnerNotificationPanel = christmasDinnerNotificationPanel;
        this.collapsedPosition = collapsedPosition;
        this.extendedPosition = extendedPosition;
        this.duration = duration;

        // The constructor only records Extended; it does not move the panel.
        state = State.Extended;
    }

    /// <summary>
    /// Chooses from the last completed state. If a collapse is still running, state is still
    /// Extended, so a second call restarts the collapse instead of extending.
    /// </summary>
    public void JustDoItBitch()
    {
        switch (state)
        {
            case State.Collapsed:
                Extend();
                break;
            case State.Extended:
                Collapse();
                break;
            default:
                return;
        }
    }
    
    public void Collapse()
    {
        // A killed tween does not run its OnComplete, so state keeps its previous value until the
        // new tween finishes.
        currentTween?.Kill();
        currentTween = christmasDinnerNotificationPanel.DOAnchorPosX(collapsedPosition, duration)
            .SetEase(Ease.InOutQuart).OnComplete(() => state = State.Collapsed);
    }

    public void Extend()
    {
        currentTween?.Kill();
        currentTween = christmasDinnerNotificationPanel.DOAnchorPosX(extendedPosition, duration)
            .SetEase(Ease.InOutQuart).OnComplete(() => state = State.Extended);
    }

    public bool IsCollapsed()
    {
        return state == State.Collapsed;
    }
}
