/*
 * Shows progress toward a guaranteed prize as an image's fill amount, clamped to 0..1. At full
 * fill the image switches to the filled sprite and an extra image is shown. The animated path
 * hides these full-state visuals while the fill tweens and decides them in the completion callback
 * from the fill actually reached.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Gacha
{
    [System.Serializable]
    public class GUIGuaranteedPrizeMeter
    {
        [SerializeField]
        private Image filledImage;
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        private Sprite filledSprite;
        [SerializeField]
        private Image extraFilledImage;

        private Tween activeTween;

        public void SetGuaranteedPrizeProgress(float value)
        {
            StopTween();
            value = Mathf.Clamp01(value);
            filledImage.fillAmount = value;
            // Approximately counts values within float rounding of 1 as full.
            bool filled = Mathf.Approximately(value, 1f);
            filledImage.sprite = filled ? filledSprite : normalSprite;
            extraFilledImage.enabled = filled;
        }

        public void SetGuaranteedPrizeProgressAnimated(float value, float time)
        {
            StopTween();
            filledImage.sprite = normalSprite;
            extraFilledImage.enabled = false;
            value = Mathf.Clamp01(value);
            activeTween = filledImage.DOFillAmount(value, time);
            activeTween.OnComplete(OnTweenCompleted);
        }

        /// <summary>
        /// Sets the fill without clamping, stopping the tween or changing the sprite; only the
        /// extra image follows the full state.
        /// </summary>
        public void SetFill(float value)
        {
            filledImage.fillAmount = value;
            extraFilledImage.enabled = Mathf.Approximately(value, 1f);
        }

        private void OnTweenCompleted()
        {
            activeTween = null;
            // Checks the reached fill rather than the requested target, so the sprite matches what
            // is on screen.
            bool filled = Mathf.Approximately(filledImage.fillAmount, 1f);
            filledImage.sprite = filled ? filledSprite : normalSprite;
            extraFilledImage.enabled = filled;
        }

        private void StopTween()
        {
            if(activeTween != null && activeTween.IsPlaying())
            {
                activeTween.Kill();
            }
            activeTween = null;
        }
    }
}
