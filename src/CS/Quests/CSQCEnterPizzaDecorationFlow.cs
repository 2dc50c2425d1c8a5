/*
 * Completes the step once the pizza decoration flow is running. Apply reports the optional quest
 * and resolves the flow manager. Check finishes when IsRunning is true and otherwise returns
 * base.Check, which also covers a missing manager.
 */
using Pizza.Decoration;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCEnterPizzaDecorationFlow : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        public override void Apply()
        {
            base.Apply();
            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if (DecorationFlowManager != null && DecorationFlowManager.IsRunning)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }
    }
}
