/*
 * Completes the step once the phone UI is closed. Apply can report a standard quest with one text
 * key and no parameters. If the phone exists and is already inactive, Apply finishes at once.
 * Otherwise Apply waits for WindowClosed, and both the handler and OnDisable unsubscribe through
 * DetachFromEvents.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCClosePhone : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string questTextLocalizationKey;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { questTextLocalizationKey }, System.Array.Empty<string>()));
            }

            if (PhoneController.Me != null && !PhoneController.Me.Active)
            {
                FinishQuests();
                // Returning here skips the subscription, so a phone that is already closed does
                // not also wait for a later close.
                return;
            }

            if (PhoneController.Me != null)
            {
                PhoneController.Me.WindowClosed += HandleOnCloseWindow;
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnCloseWindow()
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (PhoneController.Me != null)
            {
                PhoneController.Me.WindowClosed -= HandleOnCloseWindow;
            }
        }
    }
}
