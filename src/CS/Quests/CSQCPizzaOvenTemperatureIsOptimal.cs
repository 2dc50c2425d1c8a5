/*
 * Completes a quest step once the pizza oven's CurrentHeat reaches optimalTemperatureThreshold.
 * Apply can report a visible quest and looks up the oven, finishing immediately when there is
 * none. Check is then polled and finishes when the threshold is met.
 */
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaOvenTemperatureIsOptimal : CSQuestCondition
    {
        private  PizzaOven PizzaOven { get; set; }

        [UnityEngine.SerializeField]
        private float optimalTemperatureThreshold;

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

            PizzaOven = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOven>();

            if(PizzaOven == null)
            {
                FinishQuests();
            }
        }

        public override bool Check()
        {
            // The threshold is inclusive: a threshold of 250 passes at exactly 250.
            if(PizzaOven != null && PizzaOven.CurrentHeat >= optimalTemperatureThreshold)
            {
                FinishQuests();
                return true;
            }

            return base.Check();
        }
    }
}
