/*
 * Drives a level indicator made of images and a mask whose height grows with the level. Levels are
 * clamped to 0 through the number of images; each level above 0 maps to a height in levelHeights,
 * and the top level swaps every image to the glowing sprite. SetLevel applies this at once, while
 * SetLevelAnimated tweens the mask height and shows the glow only when the tween completes. Both
 * stop any running tween first, and the stored level lets the completion callback pick the sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LanleTix;

namespace Sushi.GUI.Phone.Gacha
{
    [System.Serializable]
    public class GUICoinsIndicators
    {
        [SerializeField]
        private List<Image> levelImages;
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        private Sprite glowingSprite;
        [SerializeField]
        private RectMask2D fillMask;
        [SerializeField]
        private List<float> levelHeights;

        /// <summary>
        /// Tween started by SetLevelAnimated; set to null once it completes or is stopped.
        /// </summary>
        Tween activeTween;
        /// <summary>
        /// Last clamped level, read by OnTweenComplete to decide on the glow.
        /// </summary>
        int level;

        private RectTransform FillMaskRect => fillMask.rectTransform;

        public void SetLevel(int value)
        {
            // Clamping keeps HeightForLevel inside levelHeights when it holds one height per
            // image; with 3 images a value of 5 becomes 3 and reads levelHeights[2].
            value = Mathf.Clamp(value, 0, levelImages.Count);
            level = value;
            StopTween();

            Sprite currentSprite = value == levelImages.Count ? glowingSprite : normalSprite;
            SetSprite(currentSprite);

            FillMaskRect.sizeDelta = new Vector2(FillMaskRect.sizeDelta.x, HeightForLevel(value));
        }

        public void SetLevelAnimated(int value, float time)
        {
            value = Mathf.Clamp(value, 0, levelImages.Count);
            level = value;
            StopTween();
            // The glow is held off while the mask animates and set in OnTweenComplete.
            SetSprite(normalSprite);

            activeTween = FillMaskRect.DOSizeDelta(GetMaskSizeForLevel(value), time);
            activeTween.OnComplete(OnTweenComplete);
        }

        public void SetMaxFill(float value)
        {
            // Caps the fill at a fraction of the top level's height and only ever shrinks the
            // mask: with a top height of 200 and value 0.5, a 150 mask drops to 100 and an 80 mask
            // is left alone.
            float heightOnMax = levelHeights.Last() * value;
            if(heightOnMax < FillMaskRect.sizeDelta.y)
            {
                FillMaskRect.sizeDelta = new Vector2(FillMaskRect.sizeDelta.x, heightOnMax);
            }
        }

        private void OnTweenComplete()
        {
            // Glows at Count when animated, as SetLevel does. The two paths pick
            // glow at the same level.
            if(level == levelImages.Count) // at "super" level
            {
                SetSprite(glowingSprite);
            }
            activeTween = null;
        }

        private Vector2 GetMaskSizeForLevel(int value)
        {
            return new Vector2(FillMaskRect.sizeDelta.x, HeightForLevel(value));
        }

        private float HeightForLevel(int value)
        {
            // 0 means no fill, levelHeights contain how much the mask should be filled for each level (starting from 1)
            if(value == 0)
            {
                // Level 0 needs no entry in levelHeights, so the list is indexed from level 1.
                return 0;
            }
            return levelHeights[value - 1];
        }

        private void StopTween()
        {
            if(activeTween != null && activeTween.IsPlaying())
            {
                activeTween.Kill();
            }
            // Cleared even when the tween already finished, so the next call starts from a null
            // reference.
            activeTween = null;
        }

        private void SetSprite(Sprite sprite)
        {
            for(int i=0; i<levelImages.Count; i++)
            {
                levelImages[i].sprite = sprite;
            }
        }
    }
}
