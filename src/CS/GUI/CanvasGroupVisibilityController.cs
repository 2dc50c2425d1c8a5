/*
 * Shows and hides a CanvasGroup by setting or DOTween-fading its alpha. Only one tween is tracked,
 * and each call kills the previous one first, so two fades never fight over the alpha.
 */
using DG.Tweening;
using UnityEngine;

namespace CS.GUI
{
    public class CanvasGroupVisibilityController : IVisibilityController
    {
        private Tween activeTween;

        /// <summary>
        /// Any alpha above zero counts as visible, so a group halfway through fading out still
        /// reports true.
        /// </summary>
        public bool IsVisible => CanvasGroup.alpha > 0f;
        public bool IsAnimating => activeTween != null && activeTween.IsPlaying();
        public bool AnimationTargetValue { get; private set; }

        public CanvasGroup CanvasGroup { get; set; }
        public float DefaultAnimationTime { get; set; }
        public bool UseUnscaledTime { get; set; }

        public CanvasGroupVisibilityController(CanvasGroup cg, float defaultAnimationTime, bool useUnscaledTime)
        {
            CanvasGroup = cg;
            DefaultAnimationTime = defaultAnimationTime;
            UseUnscaledTime = useUnscaledTime;
        }

        public void SetVisible(bool value)
        {
            CancelCurrentTween();

            CanvasGroup.alpha = value ? 1 : 0;
        }

        public void SetVisibleAnimated(bool value, AnimationParams animationParams)
        {
            CancelCurrentTween();

            float time = animationParams.UseDefaultTime ? DefaultAnimationTime : animationParams.time;
            // A zero duration skips tweening: alpha is set at once and the callback runs
            // synchronously before returning.
            if (time == 0)
            {
                SetVisible(value);
                animationParams.onComplete?.Invoke();
                return;
            }

            AnimationTargetValue = value;
            // SetUpdate's second argument makes the fade ignore Time.timeScale when
            // UseUnscaledTime is on, so it still runs while the game is paused.
            activeTween = CanvasGroup.DOFade(value ? 1 : 0, time).SetUpdate(UpdateType.Normal, UseUnscaledTime);

            if (animationParams.onComplete != null)
            {
                activeTween.OnComplete(animationParams.onComplete.Invoke);
            }
        }

        private void CancelCurrentTween()
        {
            if (activeTween != null && activeTween.IsActive())
            {
                // Killing without completing leaves alpha where it stopped and does not fire the
                // killed tween's OnComplete.
                activeTween.Kill(complete: false);
            }
        }
    }
}
