/*
 * Plays show, hide and "done" animations on an avatar Animator through named triggers. It tracks
 * showing, hiding and visible flags so that overlapping Show and Hide requests queue instead of
 * clashing. Callbacks wait in two delegate fields until NotifyShowAnimationFinished or
 * NotifyHideAnimationFinished runs; nothing in this class calls them. It also listens to the
 * tutorial controller and plays the done reaction when a quest step with conditions finishes.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using LanleTix;

namespace CS.GUI
{
    public class UIPizzaTutorialAvatarView : MonoBehaviour
    {
        [Header("[ Basic Settings ]")]
        [SerializeField] 
        string switchToShowTriggerName;

        [SerializeField]
        string switchToDoneTriggerName;

        [SerializeField]
        string switchToEndTriggerName;

        [Header("[ References ]")]
        [SerializeField]
        Animator avatarAnimator;
        
        bool IsHiding { get; set; }
        bool IsShowing { get; set; }
        bool IsVisible { get; set; }

        Action ShowFinishedCallbackToInvoke { get; set; } = null;
        Action HideFinishedCallbackToInvoke { get; set; } = null;

        public void PresentDoneReaction()
        {
            avatarAnimator.SetTrigger(switchToDoneTriggerName);
        }

        public void Hide(Action finishedCallback)
        {
            // A hide asked for mid-show is chained onto the show callbacks and runs again once the
            // show completes, so the avatar finishes appearing before it leaves.
            if (IsShowing)
            {
                ShowFinishedCallbackToInvoke += () =>
                {
                    Hide(finishedCallback);
                };

                return;
            }

            if (!IsVisible)
            {
                finishedCallback?.Invoke();

                return;
            }

            // A non-null hide callback marks a hide already in progress, so extra callers are
            // appended instead of restarting the trigger. If the first Hide passed null, this
            // check does not catch later calls.
            if (HideFinishedCallbackToInvoke != null)
            {
                HideFinishedCallbackToInvoke += finishedCallback;

                return;
            }

            IsHiding = true;

            HideFinishedCallbackToInvoke = finishedCallback;

            // Clearing pending triggers keeps a queued show or done trigger from firing after the
            // end trigger.
            ResetAllTriggers();

            avatarAnimator.SetTrigger(switchToEndTriggerName);
        }

        public void Show(Action finishedCallback)
        {
            // This mirrors Hide: a show during a hide waits for the hide callbacks and then runs
            // again.
            if (IsHiding)
            {
                HideFinishedCallbackToInvoke += () =>
                {
                    Show(finishedCallback);
                };

                return;
            }

            if (IsVisible)
            {
                finishedCallback?.Invoke();

                return;
            }

            if (ShowFinishedCallbackToInvoke != null)
            {
                ShowFinishedCallbackToInvoke += finishedCallback;

                return;
            }

            IsShowing = true;

            ShowFinishedCallbackToInvoke = finishedCallback;

            ResetAllTriggers();

            avatarAnimator.SetTrigger(switchToShowTriggerName);
        }

        protected virtual void Awake()
        {
            // The subscription happens only if the controller already exists at Awake; otherwise
            // steps never trigger the reaction.
            if (TemporalSingleton<PizzaTutorialController>.Me != null)
            {
                TemporalSingleton<PizzaTutorialController>.Me.SingleQuestStepFinished += HandleOnSingleQuestStepFinished;
            }
        }
        protected virtual void OnDestroy()
        {
            if (TemporalSingleton<PizzaTutorialController>.Me != null)
            {
                TemporalSingleton<PizzaTutorialController>.Me.SingleQuestStepFinished -= HandleOnSingleQuestStepFinished;
            }
        }

        void HandleOnSingleQuestStepFinished(Quests.QuestStep questStep)
        {
            if (questStep == null)
                return;

            // Steps without conditions do not trigger the done reaction.
            if (questStep.ConditionsCount <= 0)
                return;

            PresentDoneReaction();
        }

        void NotifyShowAnimationFinished()
        {
            IsShowing = false;
            IsVisible = true;

            // The field is cleared before the callback runs, so a callback that calls Show or Hide
            // starts fresh instead of appending to the chain being invoked.
            var finishedCallback = ShowFinishedCallbackToInvoke;

            ShowFinishedCallbackToInvoke = null;

            finishedCallback?.Invoke();
        }

        void NotifyHideAnimationFinished()
        {
            IsHiding = false;
            IsVisible = false;

            var finishedCallback = HideFinishedCallbackToInvoke;

            HideFinishedCallbackToInvoke = null;

            finishedCallback?.Invoke();
        }

        void ResetAllTriggers()
        {
            // Every trigger parameter is reset, whatever its name.
            for (var i = 0; i < avatarAnimator.parameterCount; ++i)
            {
                var parameter = avatarAnimator.GetParameter(i);

                if(parameter.type == AnimatorControllerParameterType.Trigger)
                {
                    avatarAnimator.ResetTrigger(parameter.name);
                }
            }
        }
    }
}
