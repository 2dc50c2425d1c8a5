/*
 * Queues tutorial messages and hands them one at a time to the message view, keeping the avatar
 * shown while they play. Each request first waits for the avatar to be visible, then joins the
 * queue. Update decides when to move on: a message can hold its place for a minimum unscaled time,
 * and also until the tutorial input button is pressed. When the queue runs out, a message not
 * flagged to stay visible hides both the view and the avatar. UIPizzaTutorialMessageData carries
 * the per-message settings that this logic reads.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class UIPizzaTutorialMessageController : MonoBehaviour
    {
        [SerializeField]
        UIPizzaTutorialMessageView tutorialMessageView;

        [SerializeField]
        UIPizzaTutorialAvatarView avatarView;

        float CurrentMessageShownTime { get; set; }
        bool CanTriggerNextMessage { get; set; } = true;
        UIPizzaTutorialMessageData CurrentMessage { get; set; }

        Queue<UIPizzaTutorialMessageData> MessagesToShow { get; set; } = new Queue<UIPizzaTutorialMessageData>();

        public void RequestShowMessage(UIPizzaTutorialMessageData messageData, bool forceShow)
        {
            // The queue work runs inside the avatar's show callback, which runs right away if the
            // avatar is already visible.
            avatarView.Show(() =>
            {
                if(forceShow)
                {
                    MessagesToShow.Clear();

                    // forceShow drops pending messages and reopens the gate, so the new message
                    // replaces the current one at once.
                    CanTriggerNextMessage = true;
                }

                MessagesToShow.Enqueue(messageData);

                if(CanTriggerNextMessage)
                {
                    TriggerNextMessage();
                }
            });
        }

        public void Hide(System.Action finishedCallback)
        {
            CurrentMessage = null;

            MessagesToShow.Clear();

            CanTriggerNextMessage = true;

            tutorialMessageView.Hide(false);
            avatarView.Hide(finishedCallback);
        }

        void TriggerNextMessage()
        {
            if (MessagesToShow.Count < 1)
                return;

            CurrentMessage = MessagesToShow.Dequeue();
            // A message without a minimum time leaves the gate open, so the next request presents
            // immediately.
            CanTriggerNextMessage = !CurrentMessage.RequireMinimumVisibleTime;
            CurrentMessageShownTime = Time.unscaledTime;

            tutorialMessageView.PresentMessage(CurrentMessage);
        }

        protected virtual void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        protected virtual void Update()
        {
            if (CurrentMessage == null)
                return;

            if(CurrentMessageVisibleTimeElapsed())
            {
                // Example: a message shown at t=10 with a 5 s minimum waits until unscaled time
                // passes 15. If input is required, the gate then opens only on a frame where the
                // button goes down. GetButtonDown is skipped when input isn't required.
                CanTriggerNextMessage = !CurrentMessage.RequirePlayerInputToDisappear || Game.Input.BakingTutorialTrigger.GetButtonDown();

                if(CanTriggerNextMessage && MessagesToShow.Count > 0)
                {
                    TriggerNextMessage();
                }
                else if(CanTriggerNextMessage && MessagesToShow.Count < 1 && !CurrentMessage.KeepVisibleAfterShown)
                {
                    CurrentMessage = null;

                    tutorialMessageView.Hide();
                    avatarView.Hide(null);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        bool CurrentMessageVisibleTimeElapsed()
        {
            // A null message or one with no minimum counts as elapsed, and the time comparison is
            // strict.
            return CurrentMessage == null || !CurrentMessage.RequireMinimumVisibleTime || Time.unscaledTime > CurrentMessageShownTime + CurrentMessage.VisibleMinimumSeconds;
        }
    }

    /// <summary>
    /// The defaults require a 5 s minimum, need no input and keep the message visible after it is
    /// shown.
    /// </summary>
    [System.Serializable]
    public class UIPizzaTutorialMessageData
    {
        [SerializeField]
        string messageLocalizationKey = string.Empty;

        [SerializeField]
        bool requirePlayerInputToDisappear = false;

        [SerializeField]
        bool requireMinimumVisibleTime = true;

        [SerializeField]
        float visibleMinimumSeconds = 5f;

        [SerializeField]
        bool keepVisibleAfterShown = true;

        [SerializeField]
        bool showContinueInfo = false;

        public string MessageLocalizationKey => messageLocalizationKey;

        public bool RequirePlayerInputToDisappear => requirePlayerInputToDisappear;

        public bool RequireMinimumVisibleTime => requireMinimumVisibleTime;

        public float VisibleMinimumSeconds => visibleMinimumSeconds;

        public bool KeepVisibleAfterShown => keepVisibleAfterShown;

        public bool ShowContinueInfo => false;

        public string GetLocalizedMessage()
        {
            // The localized string is looked up by key and then passed through sprite filling.
            return LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(messageLocalizationKey));
        }
    }
}
