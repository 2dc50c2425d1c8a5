/*
 * Reports the step as met whenever the context strategy controller is not in context control.
 * Before that, Apply can report a standard quest.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCExitContext : CSQuestCondition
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

            if(createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        public override bool Check()
        {
            // Check returns the state directly and calls neither FinishQuests nor base.Check.
            return !LanleTix.Singleton<ContextStrategyController>.Me.IsUseContextControll;
        }
    }
}
