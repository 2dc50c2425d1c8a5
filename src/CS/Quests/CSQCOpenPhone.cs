/*
 * Completes a quest step when the phone window opens. Apply finishes at once if the phone is
 * already active, otherwise it subscribes to WindowOpened. The handler detaches and then finishes,
 * and OnDisable detaches as well.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhone : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string questTextLocalizationKey;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { questTextLocalizationKey }));
            }

            if (Baking.GUI.PhoneUI.PhoneController.Me != null && Baking.GUI.PhoneUI.PhoneController.Me.Active) // already opened 
            {
                FinishQuests();
                return;
            }

            // Without a phone controller no handler is attached.
            if (Baking.GUI.PhoneUI.PhoneController.Me != null)
            {
                Baking.GUI.PhoneUI.PhoneController.Me.WindowOpened += HandleOnOpenWindow;
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnOpenWindow()
        {
            DetachFromEvents();
            FinishQuests();
        }

        /// <summary>
        /// Removing a handler that was never added leaves a C# event unchanged, so this can run
        /// after either Apply path.
        /// </summary>
        private void DetachFromEvents()
        {
            if (Baking.GUI.PhoneUI.PhoneController.Me != null)
            {
                Baking.GUI.PhoneUI.PhoneController.Me.WindowOpened -= HandleOnOpenWindow;
            }
        }
    }
}
