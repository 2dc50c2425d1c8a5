/*
 * Completes a quest step when the phone's orders app is current or is opened later. Apply finishes
 * at once if it is already current, otherwise it subscribes to that app's OnOpen. The handler
 * detaches before finishing, and OnDisable detaches too.
 */
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhonePizzaOrdersApp : CSQuestCondition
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

            // PhoneController.Me is dereferenced here without a null check, so the controller must
            // exist when the step begins.
            if (Baking.GUI.PhoneUI.PhoneController.Me.CurrentApp is OrdersApp)
            {
                FinishQuests();
            }
            else
            {
                Baking.GUI.PhoneUI.PhoneController.Me.GetApp<OrdersApp>().OnOpen += HandleRecipesAppOnOpen;
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleRecipesAppOnOpen()
        {
            DetachFromEvents();

            FinishQuests();
        }

        private void DetachFromEvents()
        {
            // The null-conditional lookup lets detaching run even when the controller is gone.
            if (Baking.GUI.PhoneUI.PhoneController.Me?.GetApp<OrdersApp>() != null)
            {
                Baking.GUI.PhoneUI.PhoneController.Me.GetApp<OrdersApp>().OnOpen -= HandleRecipesAppOnOpen;
            }
        }
    }
}
