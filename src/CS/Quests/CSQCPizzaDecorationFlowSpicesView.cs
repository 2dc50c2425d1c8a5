/*
 * Completes a quest step once the pizza decoration flow is showing the spices view. Apply can
 * report a visible quest and looks up the decoration flow manager. Check, polled afterwards,
 * finishes when CurrentDecorationView is a SpicesDecorationViewController.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDecorationFlowSpicesView : CSQuestCondition
    {
        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        [UnityEngine.SerializeField]
        private bool createQuest;
        [UnityEngine.SerializeField]
        private string textLocalizationKey;
        [UnityEngine.SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            // May stay null when the services or the manager are missing; Check then skips its own
            // test and returns base.Check.
            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if(DecorationFlowManager != null && DecorationFlowManager.CurrentDecorationView is SpicesDecorationViewController)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }
    }
}
