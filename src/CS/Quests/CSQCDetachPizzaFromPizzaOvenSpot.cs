/*
 * Completes the step when a pizza is detached from an oven spot. Apply finishes at once when the
 * oven exists and reports no pizza inside. Otherwise it listens to the static PizzaDetached event,
 * raised through the PizzaOvenSpot type, and the handler unsubscribes before finishing.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCDetachPizzaFromPizzaOvenSpot : CSQuestCondition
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

            // A null anywhere in the chain makes this comparison false, so a missing oven or flow
            // manager leads to subscribing rather than finishing.
            if (Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager?.AnyPizzaInOven == false)
            {
                FinishQuests();
                return;
            }

            PizzaOvenSpot.PizzaDetached += HandleOnPizzaDetached;
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnPizzaDetached(PizzaBase pizzaBase, PizzaOvenSpot pizzaOvenSpot)
        {
            DetachFromEvents();
            FinishQuests();
        }

        private void DetachFromEvents()
        {
            PizzaOvenSpot.PizzaDetached -= HandleOnPizzaDetached;
        }
    }
}
