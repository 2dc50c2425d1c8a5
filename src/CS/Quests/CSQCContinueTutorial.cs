/*
 * Completes the step when the baking tutorial trigger button is pressed. Apply can report a
 * standard quest, and Update polls the input every frame.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCContinueTutorial : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        protected virtual void Update()
        {
            // Comparing with true treats a missing input system or trigger as not pressed.
            if (Game.Input?.BakingTutorialTrigger?.GetButtonDown() == true)
            {
                FinishQuests();
            }
        }
    }
}
