/*
 * A thin front for an input prompt with a timing ring. Key and axis settings go to the static
 * tutorial. Each animation call first makes the ring visible, then either starts the shrinking
 * ring or sets its end state. A failure can also shake this component's anchored position with
 * DOTween, using the serialized time, amplitude and vibrato.
 */
using CS.GUI;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI {
    public class GUITimedInputTutorial : MonoBehaviour {
        [SerializeField] private GUIStaticInputTutorial inputTutorial;
        [SerializeField] private RingAnimation ringAnimation;

        [SerializeField] private bool shakeOnFail = true;
        [SerializeField] private float failShakeTime = 0.3f;
        [SerializeField] private float failShakeAmplitude = 1f;
        [SerializeField] private int failShakeVibrato = 10;

        public void SetKeyboardAction(string actionName) {
            inputTutorial.SetKeyboardAction(actionName);
        }

        public void SetAxisRange(AxisRange buttonAxisRange) {
            inputTutorial.SetAxisRange(buttonAxisRange);
        }

        /// <summary>
        /// Shows the ring's final color and size without the failure shake.
        /// </summary>
        public void SetEndAnimation(bool success) {
            SetRingVisible(true);
            ringAnimation.SetEndAnimation(success);
        }

        public void PlayAnimationSuccess() {
            SetRingVisible(true);
            ringAnimation.SetEndAnimation(true);
        }

        public void PlayAnimationFailure() {
            SetRingVisible(true);
            ringAnimation.SetEndAnimation(false);
            if (shakeOnFail) {
                RectTransform t = (transform as RectTransform);
                // Shakes for failShakeTime seconds, displacing the anchored position by up to
                // failShakeAmplitude.
                t.DOShakeAnchorPos(failShakeTime, failShakeAmplitude, failShakeVibrato);
            }
        }

        public void StartAnimation(float time, bool canIgnoreTiming) {
            SetRingVisible(true);
            // When canIgnoreTiming is true, the ring starts out tinted with the success color.
            ringAnimation.StartAnimation(time, canIgnoreTiming);
        }

        public void SetRingVisible(bool value) {
            ringAnimation.SetVisible(value);
        }
    }
}
