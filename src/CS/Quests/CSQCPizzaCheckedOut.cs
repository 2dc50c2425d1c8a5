/*
 * Completes a quest step on the first pizza checkout at the kitchen's checkout window. Apply looks
 * the window up and caches it, finishing at once when none exists; otherwise it subscribes to
 * PizzaCheckedOut. The handler ignores the order and pizza, detaches and then finishes, and
 * OnDisable also detaches through the cached window.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCPizzaCheckedOut : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;
        private PizzaCheckoutWindow PizzaCheckoutWindow { get; set; }

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            PizzaCheckoutWindow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();

            // With no checkout window there is no event to wait for, so the step completes
            // immediately and no handler is added.
            if (PizzaCheckoutWindow == null)
            {
                FinishQuests();
                return;
            }

            PizzaCheckoutWindow.PizzaCheckedOut += HandleOnPizzaCheckedOut;
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnPizzaCheckedOut(PizzaOrder order, PizzaBase pizza)
        {
            DetachFromEvents();

            FinishQuests();
        }

        private void DetachFromEvents()
        {
            if (PizzaCheckoutWindow != null)
            {
                PizzaCheckoutWindow.PizzaCheckedOut -= HandleOnPizzaCheckedOut;
            }
        }
    }
}
