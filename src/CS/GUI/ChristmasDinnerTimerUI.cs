/*
 * Drives the Christmas dinner countdown display from the time module's remaining seconds.
 * Initialize caches the module, copies the configured blink and pulse lists, subscribes to
 * photo-mode events and starts a per-frame loop. While time is non-negative, that loop sets blink
 * and pulse animator parameters, fades in a warning image and rewrites the label. Blink and pulse
 * records are consumed from the copied lists so each fires once. Photo mode fades the controls'
 * canvas group out and back in, and the controls also fade out once the countdown goes negative.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CS.GUI
{
    public class ChristmasDinnerTimerUI : MonoBehaviour
    {
        /// <summary>
        /// Remaining time above this many seconds (one hour) swaps in the long-time animator
        /// override at start-up.
        /// </summary>
        private const int LONG_TIME_SECONDS = 3600;

        [Serializable]
        private class BlinkDataRecord
        {
            [SerializeField] private float secondsLeftToStartBlink;
            [SerializeField] private float blinkSecondsDuration;

            /// <summary>
            /// Seconds left at which blinking ends; for example, start 10 and duration 3 give 7, so
            /// the timer blinks from 10 down to 7.
            /// </summary>
            public float SecondsLeftToStopBlink {
                get {
                    return secondsLeftToStartBlink - blinkSecondsDuration;
                }
            }

            public float SecondsLeftToStartBlink {
                get {
                    return secondsLeftToStartBlink;
                }
            }

            public float BlinkSecondsDuration {
                get {
                    return blinkSecondsDuration;
                }
            }
        }

        [Serializable]
        private class PulseDataRecord
        {
            [SerializeField] private int givenSecondToLeftShowPulse;

            public float GivenSecondToLeftShowPulse {
                get {
                    return givenSecondToLeftShowPulse;
                }
            }
        }

        [SerializeField] private List<BlinkDataRecord> blinkDataCollection;
        [SerializeField] private List<PulseDataRecord> pulseDataCollection;
        [SerializeField] private float secondsLeftToShowTimeWarningImage;
        [SerializeField] private Text timerLabel;
        [SerializeField] private Image timeWarningImage;
        [SerializeField] private CanvasGroup controlsCanvasGroup;
        [SerializeField] private Animator timerAnimator;
        [SerializeField] private AnimatorOverrideController longTimeTimerController;
        [SerializeField] private string noHoursTimerTextFormat = "mm:ss";
        [SerializeField] private string standardTimerTextFormat = "hh:mm:ss";
        [SerializeField] private float controlsFadeTime = 0.15f;
        [SerializeField] private float timeWarningImageFadingSeconds = 30.0f;
        [SerializeField] private string blinkAnimatorBoolParameter = "Blink";
        [SerializeField] private string introAnimatorTriggerParameter = "Intro";
        [SerializeField] private string pulseAnimatorTriggerParameter = "Pulse";

        private ChristmasDinnerTimeModule CachedTimeModule {
            get; set;
        }

        private IEnumerator ControlsVisibilityCoroutineHandler {
            get; set;
        }

        private List<BlinkDataRecord> BlinksToTrigger { get; set; }
        private List<PulseDataRecord> PulsesToTrigger { get; set; }

        private float CurrentTimeInSeconds {
            get {
                return CachedTimeModule.CurrentTimeInSeconds;
            }
        }
        
        public void Initialize()
        {
            CachedTimeModule = LanleTix.TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerTimeModule>();
            
            // Copies are made so that consuming records at runtime leaves the serialized
            // configuration lists intact for a later Initialize.
            BlinksToTrigger = new List<BlinkDataRecord>(blinkDataCollection);
            PulsesToTrigger = new List<PulseDataRecord>(pulseDataCollection);
            
            AttachToEvents();
            // Checked only once here, so a timer that starts under an hour keeps the default
            // controller.
            ChangeControllerIfNeeded();

            StartCoroutine(UpdateCoroutine());
        }

        /// <summary>
        /// The photo-mode events are static, so without unsubscribing they would keep calling into
        /// this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            DetachFromEvents();
        }

        private void ChangeControllerIfNeeded()
        {
            if(CachedTimeModule.CurrentTimeInSeconds > LONG_TIME_SECONDS) {
                timerAnimator.runtimeAnimatorController = longTimeTimerController;
            }
        }

        private void AttachToEvents()
        {
            PhotoModeEffects.OnTurnOn += HideControls;
            PhotoModeEffects.OnTurnOff += ShowControls;
        }
        
        private void DetachFromEvents()
        {
            PhotoModeEffects.OnTurnOn -= HideControls;
            PhotoModeEffects.OnTurnOff -= ShowControls;
        }

        private IEnumerator UpdateCoroutine()
        {
            timerAnimator.SetTrigger(introAnimatorTriggerParameter);
            
            // Exits once the remaining time goes negative; at exactly zero, one more frame is
            // processed.
            while (CurrentTimeInSeconds >= 0.0f) {
                TryToBlinkTimer();
                TryToPulseTimer();
                TryToShowTimeWarningBackground();
                UpdateTimerLabelText();
                
                yield return null;
            }

            HideControls();
        }
        
        private void TryToBlinkTimer()
        {
            // Stop is checked before start, so a record whose window has passed switches blinking
            // off. At most one record is removed per frame, and the return also stops the foreach
            // from continuing over the modified list.
            foreach(BlinkDataRecord blinkData in BlinksToTrigger) {
                if(CurrentTimeInSeconds <= Mathf.Floor(blinkData.SecondsLeftToStopBlink)) {
                    timerAnimator.SetBool(blinkAnimatorBoolParameter, false);
                    BlinksToTrigger.Remove(blinkData);
                    return;
                }

                if(CurrentTimeInSeconds <= Mathf.Floor(blinkData.SecondsLeftToStartBlink)) {
                    timerAnimator.SetBool(blinkAnimatorBoolParameter, true);
                }
            }
        }

        private void TryToPulseTimer()
        {
            foreach(PulseDataRecord pulseData in PulsesToTrigger) {
                // Floors the current time: with 5.7 seconds left the value is 5, so a record for
                // second 5 fires. Each frame fires and removes at most one pulse.
                if(Mathf.FloorToInt(CurrentTimeInSeconds) <= pulseData.GivenSecondToLeftShowPulse) {
                    timerAnimator.SetTrigger(pulseAnimatorTriggerParameter);
                    PulsesToTrigger.Remove(pulseData);
                    return;
                }
            }
        }

        private void TryToShowTimeWarningBackground()
        {
            if(CurrentTimeInSeconds > secondsLeftToShowTimeWarningImage) {
                return;
            }

            // Alpha ramps from 0 at the threshold to 1 over timeWarningImageFadingSeconds; for
            // example, threshold 60 and fade 30 give 0.5 at 45 seconds left and full opacity from
            // 30 down.
            float alphaStrength = Mathf.Clamp((secondsLeftToShowTimeWarningImage - CurrentTimeInSeconds) / timeWarningImageFadingSeconds, 0.0f, 1.0f);

            Color imageColor = timeWarningImage.color;
            imageColor.a = alphaStrength;
            timeWarningImage.color = imageColor;
        }

        private void UpdateTimerLabelText() {
            if(timerLabel == null)
            {
                return;
            }

            var timeSpan = TimeSpan.FromSeconds(CachedTimeModule.CurrentTimeInSeconds);
            if(timeSpan.Hours > 0)
            {
                // TimeSpan custom formats need literal colons escaped. Existing escapes are undone
                // first so none get doubled, which means both "hh:mm:ss" and "hh\:mm\:ss" become
                // "hh\:mm\:ss".
                timerLabel.text = timeSpan.ToString(standardTimerTextFormat.Replace("\\:", ":").Replace(":", "\\:"));
            }
            else
            {
                timerLabel.text = timeSpan.ToString(noHoursTimerTextFormat.Replace("\\:", ":").Replace(":", "\\:"));
            }
        }

        private void HideControls()
        {
            // Stopping the running fade first keeps two fades from fighting over the canvas group
            // alpha.
            if(ControlsVisibilityCoroutineHandler != null) {
                StopCoroutine(ControlsVisibilityCoroutineHandler);
            }
            ControlsVisibilityCoroutineHandler = ControlsVisibilityCoroutine(0.0f);
            StartCoroutine(ControlsVisibilityCoroutineHandler);
        }

        private void ShowControls()
        {
            if(ControlsVisibilityCoroutineHandler != null) {
                StopCoroutine(ControlsVisibilityCoroutineHandler);
            }
            ControlsVisibilityCoroutineHandler = ControlsVisibilityCoroutine(1.0f);
            StartCoroutine(ControlsVisibilityCoroutineHandler);
        }

        private IEnumerator ControlsVisibilityCoroutine(float targetAlpha)
        {
            // Fades from the alpha at the moment the fade starts, so an interrupted fade continues
            // from where it was. The timer uses scaled deltaTime, and the assignment after the
            // loop sets the exact target because the loop can stop short of it.
            for(float currentTimer = 0.0f, sourceAlpha = controlsCanvasGroup.alpha; currentTimer <= controlsFadeTime; currentTimer += Time.deltaTime) {
                controlsCanvasGroup.alpha = Mathf.Lerp(sourceAlpha, targetAlpha, currentTimer / controlsFadeTime);
                yield return null;
            }
            controlsCanvasGroup.alpha = targetAlpha;
        }
    }
}
