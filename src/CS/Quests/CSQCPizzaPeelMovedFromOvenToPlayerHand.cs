/*
 * Completes a quest step when the oven flow manager moves a pizza peel carrying a pizza into the
 * player's hand. Apply can report a visible quest and subscribes to PizzaPeelMovedToPlayerHand on
 * the oven stand's flow manager. It finishes immediately when that manager is missing. The handler
 * unsubscribes itself on success, and OnDisable unsubscribes as well.
 */
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaPeelMovedFromOvenToPlayerHand : CSQuestCondition
    {
        private PizzaOvenFlowManager OvenFlowManager { get; set; }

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

            // Null when the container, the oven stand or its flow manager is absent.
            OvenFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager;

            if (OvenFlowManager != null)
            {
                OvenFlowManager.PizzaPeelMovedToPlayerHand += HandleOnPizzaPeelMovedToPlayerHand;
            }
            else
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            if (OvenFlowManager != null)
            {
                OvenFlowManager.PizzaPeelMovedToPlayerHand -= HandleOnPizzaPeelMovedToPlayerHand;
            }
        }

        private void HandleOnPizzaPeelMovedToPlayerHand(PizzaPeel pizzaPeel)
        {
            // A peel moved without a pizza leaves the subscription in place and the step open.
            if (pizzaPeel.AttachedPizza != null)
            {
                if (OvenFlowManager != null)
                {
                    OvenFlowManager.PizzaPeelMovedToPlayerHand -= HandleOnPizzaPeelMovedToPlayerHand;
                }

                FinishQuests();
            }
        }
    }
}
