/*
 * Completes a quest step once the current pizza day flow is in the serialized phase. Apply only
 * reports the optional quest, and progress comes from polling Check.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCIsInPizzaDayPhase : CSQuestCondition
    {
        [SerializeField] private PizzaDayPhase requiredPhase;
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
        }

        public override bool Check()
        {
            // A null PizzaDayFlow counts as not in the phase rather than throwing, and the
            // equality test passes only in that exact phase.
            if (Game.CurrentPizzaGameService.PizzaDayFlow != null && Game.CurrentPizzaGameService.PizzaDayFlow.Phase == requiredPhase)
            {
                FinishQuests();
                return true;
            }

            return false;
        }
    }
}
