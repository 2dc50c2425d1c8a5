/*
 * Drives a tutorial panel as a state machine with four states. Hidden shows nothing.
 * ShowingAvailable is a prompt that auto-hides after a timer or opens the tutorial when the
 * tutorial button is pressed. ShowingTutorial is the full view with a video, closed by UI cancel.
 * Transition holds while an animation plays. Every change goes through PlayTransition, which
 * enters Transition, plays an animator state, and waits until the animator reports the expected
 * state before running the callback that sets the next state. SetCurrentViewState pauses time and
 * registers the window while a tutorial is shown or animating in, and deactivates the object when
 * Hidden. The caller's interrupted, shown and ignored callbacks are all cleared whenever one of
 * them fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using Rewired;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class UIBakingTutorialNormalView : GUIGenericWindow
    {
        [SerializeField] private Animator viewAnimator = null;

        /// <summary>
        /// Seconds the available prompt stays up without input before it hides itself.
        /// </summary>
        [SerializeField] private float tutorialAvailableAutoHideTime = 10f;

        /// <summary>
        /// Each AnimationInfo pairs the animator state to play (Key) with the state name to wait
        /// for (Value).
        /// </summary>
        [SerializeField] private AnimationInfo showTutorialAvailableAnimation = null;
        [SerializeField] private AnimationInfo showTutorialFromAvailableAnimation = null;
        [SerializeField] private AnimationInfo hideTutorialAvailableAnimation = null;
        [SerializeField] private AnimationInfo showTutorialImmediateAnimation = null;
        [SerializeField] private AnimationInfo hideTutorialAnimation = null;

        [SerializeField] private AutoLocalizedTextMeshProUGUI messageLabel = null;
        [SerializeField] private GUIBakingTutorialView tutorialView = null;

        [SerializeField] private string tutorialAvailableMessageUpKey = String.Empty;
        [SerializeField] private string tutorialAvailableMessageUpFormat = String.Empty;
        [SerializeField] private string tutorialAvailableMessageBottomFormat = String.Empty;

        public event Action OnHideTutorial;

        /// <summary>
        /// Counts as showing during any transition, including the ones that hide the panel.
        /// </summary>
        public bool IsShowingTutorial => CurrentViewState == ViewState.ShowingTutorial ||
                                         CurrentTransitionType != TransitionType.None;

        public ViewState CurrentViewState { get; set; }
        public TransitionType CurrentTransitionType { get; set; }
        /// <summary>
        /// Set when an immediate tutorial displaces an available prompt, so hiding that tutorial
        /// animates back to the prompt.
        /// </summary>
        private bool ShouldBackToPreviousAvailableTutorial { get; set; }
        private string CurrentAvailableTutorialID { get; set; }
        private string CurrentShowingTutorialID { get; set; }
        private Action TutorialInterruptedCallback { get; set; }
        private Action TutorialShownCallback { get; set; }
        private Action TutorialIgnoredCallback { get; set; }
        private float TimeToAutoHide { get; set; }

        #region Public methods

        public void ShowTutorialImmediate(string tutorialID)
        {
            // The object must be active before transitions start their coroutines on it.
            gameObject.SetActive(true);
            //Disable cursor, enable Hint, etc
            Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
            ShowTutorialImmediateInternal(tutorialID);
        }

        public void ShowTutorialAvailable(string tutorialID, Action interruptedCallback, Action shownCallback, Action ignoredCallback)
        {
            gameObject.SetActive(true);
            ShowTutorialAvailableInternal(tutorialID, interruptedCallback, shownCallback, ignoredCallback);
        }

        public void HideTutorial()
        {
            // The OnHideTutorial event is the completion callback, so subscribers run only after
            // the hide animation finishes.
            HideTutorialInternal(OnHideTutorial);
        }

        #endregion

        #region Unity methods

        private void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        private void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        protected virtual void Update()
        {
            // Input is handled only in the two stable showing states, so presses during Transition
            // or Hidden are ignored.
            if (CurrentViewState == ViewState.ShowingAvailable)
            {
                UpdateShowingAvailable();
            }
            else if (CurrentViewState == ViewState.ShowingTutorial)
            {
                UpdateShowingTutorial();
            }
        }

        #endregion

        #region Private methods

        private void UpdateShowingAvailable()
        {
            // The clamp stops the countdown at zero. For example, with 10 seconds the prompt hides
            // on the first frame after ten seconds of deltaTime have accumulated.
            TimeToAutoHide = Mathf.Clamp(TimeToAutoHide - Time.deltaTime, 0, TimeToAutoHide);
            if (TimeToAutoHide <= 0)
            {
                HideTutorialAvailableInternal();
            }

            // The tutorial trigger is ignored while the pause menu or the tutorials window is
            // open.
            bool shouldProcessInputUIAction = !GUIKitchen.Me.pauseMenu.IsActive && !GUIKitchen.Me.bakingTutorialsWindow.IsActive;
            if (shouldProcessInputUIAction && Game.Input.BakingTutorialTrigger.GetButtonDown())
            {
                ShowTutorialFromAvailableInternal();
            }
        }

        private void UpdateShowingTutorial()
        {
            if (Game.Input.UICancel.GetButtonDown())
            {
                HideTutorial();
            }
        }

        private void UpdateMessageLabelAsDescription()
        {
            BakingTutorialConfigurationData tutorialConfiguration = Game.Configurations.Baking.Tutorial.FindTutorialData(CurrentShowingTutorialID);
            if (tutorialConfiguration != null)
            {
                // An ID with no configuration leaves the label text unchanged.
                messageLabel.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(tutorialConfiguration.DescriptionLocalizationKey));
            }
        }

        // NOTE: Specific methods to avoid accessing with the switch statement all over the place

        private void HideTutorialAvailableInternal()
        {
            // The prompt was not acted on, so the ignored callback fires and every stored callback
            // is cleared.
            CurrentAvailableTutorialID = String.Empty;
            ShouldBackToPreviousAvailableTutorial = false;
            TriggerEventCleared(TutorialIgnoredCallback);
            PlayTransition(TransitionType.AvailableToHidden, () =>
            {
                SetCurrentViewState(ViewState.Hidden);
            });
        }

        private void TriggerAfterSwitching(Action callback)
        {
            // Polls each frame until the view leaves Transition, then runs the callback.
            Game.Coroutines.StartWaitForPredicate(() => CurrentViewState != ViewState.Transition, callback);
        }

        #endregion

        #region Internal view/animation operations

        private IEnumerator PlayAnimationCoroutine(AnimationInfo animationInfo, System.Action completedCallback)
        {
            viewAnimator.Play(animationInfo.Key);
            // Polls layer 0 until it reports the Value state. If that state is never reached, the
            // callback never runs and the view stays in Transition.
            while (!viewAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationInfo.Value))
            {
                yield return null;
            }

            completedCallback?.Invoke();
        }

        private void ShowTutorialAvailableInternal(string tutorialID, Action interruptedCallback, Action shownCallback, Action ignoredCallback)
        {
            // A different tutorial while a prompt is showing interrupts the old one and retries
            // once hidden. The same ID while showing does nothing, and requests made during
            // Transition or ShowingTutorial are dropped.
            if (CurrentViewState == ViewState.ShowingAvailable && CurrentAvailableTutorialID != tutorialID)
            {
                // Interrupt the current tutorial and animate to hidden with completed callback
                InterruptCurrentAvailableTutorial();
                PlayTransition(TransitionType.AvailableToHidden, () =>
                {
                    // Set directly, not through SetCurrentViewState, so the object is not
                    // deactivated and window properties are not updated before the recursive call.
                    CurrentViewState = ViewState.Hidden;
                    ShowTutorialAvailableInternal(tutorialID, interruptedCallback, shownCallback, ignoredCallback);
                });
            }
            else if (CurrentViewState == ViewState.Hidden)
            {
                CurrentAvailableTutorialID = tutorialID;
                TimeToAutoHide = tutorialAvailableAutoHideTime;
                TutorialInterruptedCallback = interruptedCallback;
                TutorialShownCallback = shownCallback;
                TutorialIgnoredCallback = ignoredCallback;

                // This should be initialized before animating because it can be assigned in the Animation event of the animation script and cause issues.
                UpdateControlsForAvailableTutorial();
                // Always true in this branch, since the state was Hidden on entry.
                if (CurrentViewState != ViewState.ShowingAvailable)
                {
                    // Animate to showingAvailable with completed callback
                    PlayTransition(TransitionType.HiddenToAvailable, () =>
                    {
                        SetCurrentViewState(ViewState.ShowingAvailable);
                    });
                }
            }
        }

        private void ShowTutorialFromAvailableInternal()
        {
            // Fires the shown callback and clears all callbacks, so the prompt can no longer
            // report being ignored or interrupted.
            TriggerEventCleared(TutorialShownCallback);

            CurrentShowingTutorialID = CurrentAvailableTutorialID;
            CurrentAvailableTutorialID = String.Empty;

            UpdateControlsForShowingTutorial();
            PlayTransition(TransitionType.AvailableToTutorial, () =>
            {
                SetCurrentViewState(ViewState.ShowingTutorial);
                UpdateMessageLabelAsDescription();
                tutorialView.PlayVideoClip();
            });
        }

        private void ShowTutorialImmediateInternal(string tutorialID)
        {
            CurrentShowingTutorialID = tutorialID;

            if (CurrentViewState == ViewState.Hidden)
            {
                // Animate to showingTutorial
                UpdateControlsForShowingTutorial();
                PlayTransition(TransitionType.HiddenToTutorial, () =>
                {
                    SetCurrentViewState(ViewState.ShowingTutorial);
                    UpdateMessageLabelAsDescription();
                    tutorialView.PlayVideoClip();
                });
            }
            else if (CurrentViewState == ViewState.ShowingAvailable)
            {
                // Animate to hidden and checks latter for showing the immediate tutorial (the show tutorial is triggered with the hidden callback)
                ShouldBackToPreviousAvailableTutorial = true;
                PlayTransition(TransitionType.AvailableToHidden, () =>
                {
                    SetCurrentViewState(ViewState.Hidden);
                    UpdateControlsForShowingTutorial();
                    // Re-enters through the public method, which reactivates the object that
                    // Hidden just disabled, and with the state now Hidden it takes the first
                    // branch.
                    ShowTutorialImmediate(tutorialID);
                });
            }
            else if (CurrentViewState == ViewState.Transition)
            {
                // A request made during an animation waits for it to finish and then retries from
                // whatever state results.
                TriggerAfterSwitching(() =>
                {
                    ShowTutorialImmediate(tutorialID);
                });
            }
        }

        private void HideTutorialInternal(System.Action onCompleteCallback = null)
        {
            if (CurrentViewState == ViewState.Transition)
            {
                // Hide requests made during an animation are dropped, not queued.
                return;
            }

            CurrentShowingTutorialID = String.Empty;
            PlayTransition(TransitionType.TutorialToHidden, () =>
            {
                if (ShouldBackToPreviousAvailableTutorial)
                {
                    ShouldBackToPreviousAvailableTutorial = false;
                    // CurrentAvailableTutorialID and the stored callbacks are still intact here,
                    // so the displaced prompt comes back unchanged.
                    UpdateControlsForAvailableTutorial();
                    PlayTransition(TransitionType.HiddenToAvailable, () =>
                    {
                        SetCurrentViewState(ViewState.ShowingAvailable);
                    });
                }
                else
                {
                    SetCurrentViewState(ViewState.Hidden);
                }

                // Runs after the state is set, even when a follow-up transition back to the prompt
                // has just started.
                onCompleteCallback?.Invoke();
            });
        }

        #endregion

        #region Internal controls operations

        private void UpdateControlsForAvailableTutorial()
        {
            BakingTutorialConfigurationData tutorialConfiguration = Game.Configurations.Baking.Tutorial.FindTutorialData(CurrentAvailableTutorialID);
            if (tutorialConfiguration != null)
            {
                // Change the messageLabel
                string localizedAddon = string.Format(tutorialAvailableMessageUpFormat, Localization.Get(tutorialAvailableMessageUpKey));
                string localizedName = string.Format(tutorialAvailableMessageBottomFormat, Localization.Get(tutorialConfiguration.HeaderLocalizationKey));
                // The label becomes two lines: the formatted localized addon text, a newline, then
                // the formatted localized tutorial header.
                messageLabel.text = string.Concat(localizedAddon, "\n", localizedName);
            }
        }

        private void UpdateControlsForShowingTutorial()
        {
            BakingTutorialConfigurationData tutorialConfiguration = Game.Configurations.Baking.Tutorial.FindTutorialData(CurrentShowingTutorialID);
            // Present receives null when the ID has no configuration.
            tutorialView.Present(tutorialConfiguration);
        }

        #endregion

        #region Internal events operations

        private void InterruptCurrentAvailableTutorial()
        {
            CurrentAvailableTutorialID = String.Empty;
            TriggerEventCleared(TutorialInterruptedCallback);
        }

        private void TriggerEventCleared(Action eventToInvoke)
        {
            // Clearing first lets the invoked callback start a new availability and register new
            // callbacks without them being wiped afterwards.
            ClearEvents();
            eventToInvoke?.Invoke();
        }

        private void ClearEvents()
        {
            TutorialInterruptedCallback = null;
            TutorialShownCallback = null;
            TutorialIgnoredCallback = null;
        }

        #endregion

        #region Internal transition methods

        private void PlayTransition(TransitionType transitionType, System.Action completedCallback)
        {
            CurrentTransitionType = transitionType;
            Action animationCompletedCallback = () =>
            {
                // The delegate invokes in the order it was combined, so the transition type is
                // reset to None before completedCallback sets the next state. The window
                // properties then depend on the state alone.
                CurrentTransitionType = TransitionType.None;
            };
            animationCompletedCallback += completedCallback;

            // Entering Transition with the transition type already set makes the to-tutorial
            // animations pause time and register the window at their start.
            SetCurrentViewState(ViewState.Transition);
            StartCoroutine(PlayAnimationCoroutine(GetTransitionAnimation(transitionType), animationCompletedCallback));
        }

        private AnimationInfo GetTransitionAnimation(TransitionType transitionType)
        {
            switch (transitionType)
            {
                case TransitionType.HiddenToAvailable:
                    return showTutorialAvailableAnimation;
                case TransitionType.AvailableToHidden:
                    return hideTutorialAvailableAnimation;
                case TransitionType.AvailableToTutorial:
                    return showTutorialFromAvailableAnimation;
                case TransitionType.HiddenToTutorial:
                    return showTutorialImmediateAnimation;
                case TransitionType.TutorialToHidden:
                    return hideTutorialAnimation;
                default:
                    // Any other value, including None, uses the hide-tutorial animation.
                    return hideTutorialAnimation;
            }
        }

        private void SetCurrentViewState(ViewState viewState)
        {
            CurrentViewState = viewState;

            UpdateWindowBaseProperties();

            if (CurrentViewState == ViewState.Hidden)
            {
                // Deactivation also unsubscribes from controller changes through OnDisable and
                // stops Update.
                gameObject.SetActive(false);
            }
        }

        private void UpdateWindowBaseProperties()
        {
            // NOTE: Add/remove this controller from/to the global active windows to allow/dissallow interact with the game objects
            // Also pauses the game
            if (CurrentViewState == ViewState.ShowingTutorial || CurrentTransitionType == TransitionType.AvailableToTutorial ||
                CurrentTransitionType == TransitionType.HiddenToTutorial)
            {
                if(!activeWindows.Contains(this))
                    activeWindows.Add(this);
                Singleton<GameManager>.Me.PauseTime();
            }
            else
            {
                // Runs on every state change outside the tutorial, Hidden included, so time is
                // unpaused each time.
                activeWindows.Remove(this);
                Singleton<GameManager>.Me.UnpauseTime();
            }

            // Force the sounds and cursor to update
            GUIGenericWindow.CheckCursor();
        }

        #endregion
        
        private void OnControllerChanged(ControllerType type)
        {
            // Re-localizes the description so its input sprites match the new controller.
            UpdateMessageLabelAsDescription();
        }
        
        #region Auxiliary classes

        [System.Serializable]
        private class AnimationInfo : SerializablePair<string, string>
        {
        }

        public enum ViewState
        {
            Hidden,
            ShowingAvailable,
            ShowingTutorial,
            Transition
        }

        public enum TransitionType
        {
            None,
            HiddenToAvailable,
            AvailableToHidden,
            AvailableToTutorial,
            TutorialToHidden,
            HiddenToTutorial
        }

        #endregion
    }
}
