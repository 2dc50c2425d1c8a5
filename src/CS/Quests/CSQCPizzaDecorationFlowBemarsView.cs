/*
 * Completes a quest step once the pizza decoration flow is showing the bemar view. Apply can
 * report a visible quest and looks up the decoration flow manager. Check, polled afterwards,
 * finishes when CurrentDecorationView is a PizzaDecorationBemarsViewController.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaDecorationFlowBemarsView : CSQuestCondition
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

            // Stays null when the kitchen services, the container or the manager is absent; Check
            // then never finishes through its own test and defers to base.Check.
            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if(DecorationFlowManager != null && DecorationFlowManager.CurrentDecorationView is PizzaDecorationBemarsViewController)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }
    }
}
