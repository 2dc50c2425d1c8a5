/*
 * Completes a quest step when the phone shows the orders app with its order details view open.
 * Apply only reports the optional quest, and the state is polled through Check.
 */
using Baking.GUI.PhoneUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhonePizzaOrderDetailsView : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        public override bool Check()
        {
            // A null phone controller gives a null CurrentApp, which fails the pattern, so Check
            // returns false instead of throwing.
            if (PhoneController.Me?.CurrentApp is OrdersApp ordersApp && ordersApp.CurrentView is OrderDetailsView)
            {
                FinishQuests();
                return true;
            }

            return false;
        }
    }
}
