/*
 * Completes a quest step the first time the kitchen GUI's box-of-stuff window opens. Apply
 * subscribes to WindowOpened, or finishes at once when the kitchen GUI or its box is absent. The
 * handler detaches before finishing, so a later opening has no effect, and OnDisable detaches too.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenBoxOfStuff : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string questTextLocalizationKey;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                // Only the single text key is passed; this condition has no parameter keys.
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { questTextLocalizationKey }));
            }

            if (GUI.GUIKitchen.Me != null && GUI.GUIKitchen.Me.boxOfStuff != null)
            {
                GUI.GUIKitchen.Me.boxOfStuff.WindowOpened += HandleBoxOfStuffOnOpenWindow;
            }
            else
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleBoxOfStuffOnOpenWindow()
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            // This checks GUIKitchen.Me for null, like Apply.
            if (GUI.GUIKitchen.Me != null && GUI.GUIKitchen.Me.boxOfStuff != null)
            {
                GUI.GUIKitchen.Me.boxOfStuff.WindowOpened -= HandleBoxOfStuffOnOpenWindow;
            }
        }
    }
}
