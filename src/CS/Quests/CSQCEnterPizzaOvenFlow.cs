/*
 * Completes the step when the pizza oven flow starts. Apply resolves the oven stand's flow manager
 * and subscribes to FlowStarted. Both the handler and OnDisable unsubscribe through
 * DetachFromEvents.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCEnterPizzaOvenFlow : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        private PizzaOvenFlowManager OvenFlowManager { get; set; }

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            OvenFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;

            // Without an oven stand or flow manager there is nothing to wait for, so the step
            // finishes at once and no subscription is made.
            if (OvenFlowManager == null)
            {
                FinishQuests();
                return;
            }

            OvenFlowManager.FlowStarted += HandleOnFlowStarted;
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnFlowStarted()
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            // OvenFlowManager stays null when Apply found none, so this null check keeps OnDisable
            // from failing in that case.
            if (OvenFlowManager != null)
            {
                OvenFlowManager.FlowStarted -= HandleOnFlowStarted;
            }
        }
    }
}
