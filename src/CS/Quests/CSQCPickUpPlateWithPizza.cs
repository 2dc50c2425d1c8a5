/*
 * Completes a quest step when the player's active container is a plate that holds a PizzaBase
 * among its MovablesRecursive. Apply subscribes to pick-up events and tests at once, so a plate
 * already in hand counts. Each pick-up runs the test again, and a success detaches before
 * finishing.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCPickUpPlateWithPizza : CSQuestCondition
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

            ActionsManager.OnPickUp += HandleOnPickUp;

            TryFinishQuests();
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnPickUp(IMovable movable)
        {
            TryFinishQuests();
        }

        private void TryFinishQuests()
        {
            // A missing player, no active container or a container that is not a plate ends the
            // test without finishing.
            if (Player.Me == null || Player.Me.ActiveContainer == null || Player.Me.ActiveContainer.category != UtensilCategory.Plate)
            {
                return;
            }

            // Find returns the first PizzaBase or null. The handler's argument is ignored and the
            // player's container is read instead.
            if (Player.Me.ActiveContainer.MovablesRecursive.Find(x => x is PizzaBase) != null)
            {
                DetachFromEvents();
                FinishQuests();
            }
        }

        private void DetachFromEvents()
        {
            ActionsManager.OnPickUp -= HandleOnPickUp;
        }
    }
}
