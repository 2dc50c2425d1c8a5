/*
 * A ring that shrinks from a start size to an end size while fading in, as a timing cue.
 * StartAnimation and SetEndAnimation both end the running tweens first. StartAnimation then starts
 * new fade and size tweens, while SetEndAnimation snaps the ring to its end size in the success or
 * fail color. Hiding the ring also ends its tweens.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI {
    [System.Serializable]
    public class RingAnimation {
        [SerializeField] private float ringStartSize = 150f;
        [SerializeField] private float ringEndSize = 75f;

        [SerializeField] private RectTransform ringTransform;
        [SerializeField] private Image ringImage;

        [SerializeField] private Color defaultColor = Color.white;
        [SerializeField] private Color successColor = Color.white;
        [SerializeField] private Color failColor = Color.white;

        /// <summary>
        /// Tweens started by StartAnimation, kept so StopTweens can end them before any new state
        /// is applied.
        /// </summary>
        private readonly List<Tween> myTweens = new();

        public void StartAnimation(float time, bool canIgnoreTiming) {
            StopTweens();
            Color color = canIgnoreTiming ? successColor : defaultColor;
            // Alpha starts at 0 so the fade tween brings the ring from invisible to fully opaque
            // over the same time as the shrink.
            ringImage.color = color.With(a: 0);
            Tween fadeIn = ringImage.DOFade(1, time).SetUpdate(UpdateType.Normal);
            ringTransform.sizeDelta = new Vector2(ringStartSize, ringStartSize);
            // The linear ease keeps the shrink rate constant. For example, going from 150 to 75
            // over 1.5 seconds loses 50 units per second.
            Tween sizeDown = ringTransform.DOSizeDelta(new Vector2(ringEndSize, ringEndSize), time)
                .SetEase(Ease.Linear).SetUpdate(UpdateType.Normal);
            myTweens.Add(fadeIn);
            myTweens.Add(sizeDown);
        }

        public void SetVisible(bool value) {
            ringImage.enabled = value;
            if (value == false) {
                StopTweens();
            }
        }

        private void StopTweens() {
            foreach (var tween in myTweens) {
                if (tween.IsActive()) {
                    // Kill(true) completes each tween before killing it, so the fade and size jump
                    // to their end values before any new state is set.
                    tween.Kill(true);
                }
            }

            myTweens.Clear();
        }

        public void SetEndAnimation(bool success) {
            StopTweens();
            // Snaps straight to the end size, so the result shows at once even when it arrives
            // before the shrink has finished.
            ringImage.color = success ? successColor : failColor;
            ringTransform.sizeDelta = new Vector2(ringEndSize, ringEndSize);
        }
    }
}
