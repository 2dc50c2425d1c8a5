/*
 * Completes a quest step when the phone's pizza quests app is current or opens later. Apply
 * finishes at once when it is already current, otherwise it subscribes to that app's OnOpen. The
 * handler unsubscribes itself and then finishes, so only the first opening counts.
 */
using Baking.GUI.PhoneUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCOpenPhonePizzaQuestApp : CSQuestCondition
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

            // PhoneController.Me and the app must both exist when Apply runs, since both are
            // dereferenced directly.
            if (PhoneController.Me.CurrentApp is PizzaQuestsApp)
            {
                FinishQuests();
            }
            else
            {
                PhoneController.Me.GetApp<PizzaQuestsApp>().OnOpen += HandleRecipesAppOnOpen;
            }
        }

        private void HandleRecipesAppOnOpen()
        {
            PhoneController.Me.GetApp<PizzaQuestsApp>().OnOpen -= HandleRecipesAppOnOpen;

            FinishQuests();
        }
    }
}
