/*
 * Completes a quest step when a pizza order is pinned on the phone, optionally only the order with
 * requiredConcreteOrderID. Apply subscribes to the phone's ElementPinned event and immediately
 * tests the element already pinned, so an earlier pin counts. Without a phone controller the step
 * finishes at once. TryFinishQuest unsubscribes before finishing, and OnDisable also unsubscribes.
 */
using Baking.GUI.PhoneUI;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaOrderPinned : CSQuestCondition
    {
        [UnityEngine.SerializeField]
        private bool requireConcreteOrder;
        [UnityEngine.SerializeField]
        private int requiredConcreteOrderID;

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

            if (PhoneController.Me == null)
            {
                FinishQuests();
                return;
            }

            PhoneController.Me.ElementPinned += HandleOnRecipePinned;
            // Tests the element pinned before Apply; it runs after subscribing, so a match here
            // also removes the handler.
            TryFinishQuest(PhoneController.Me.PinnedElement);
        }

        protected virtual void OnDisable()
        {
            if (PhoneController.Me != null)
            {
                PhoneController.Me.ElementPinned -= HandleOnRecipePinned;
            }
        }

        private void HandleOnRecipePinned(IPhonePinnable recipe)
        {
            TryFinishQuest(recipe);
        }

        private void TryFinishQuest(IPhonePinnable pinnable)
        {
            // Null and non-order pinnables are ignored. For example, with order 12 required,
            // pinning order 9 keeps the step waiting.
            if (pinnable is not PizzaOrder pizzaOrder || (requireConcreteOrder == true && pizzaOrder.OrderId != requiredConcreteOrderID))
            {
                return;
            }

            PhoneController.Me.ElementPinned -= HandleOnRecipePinned;
            FinishQuests();
        }
    }
}
