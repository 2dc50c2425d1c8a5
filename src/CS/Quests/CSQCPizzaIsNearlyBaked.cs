/*
 * Completes a quest step when any oven spot holds a pizza whose taken heat is within a margin of
 * the target baking heat. Apply can report a visible quest and reads the spots from the oven
 * stand's flow manager, finishing immediately when there are none. Check then polls every spot and
 * finishes on the first pizza that passes IsPizzaCorrectForFinish.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.Quests
{
    public class CSQCPizzaIsNearlyBaked : CSQuestCondition
    {
        private IReadOnlyList<PizzaOvenSpot> PizzaOvenSpots { get; set; }

        /// <summary>
        /// Used as a fraction below the target heat: 0.1 accepts 90% of it.
        /// </summary>
        [UnityEngine.SerializeField]
        private float percentageMarginToProperlyBaked;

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

            // A missing link anywhere in the chain gives an empty list, which finishes the step
            // just below.
            PizzaOvenSpots = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()?.PizzaOvenFlowManager?.PizzaSpots ?? new List<PizzaOvenSpot>();

            if(PizzaOvenSpots.Count < 1)
            {
                FinishQuests();
            }
        }

        public override bool Check()
        {
            foreach(var pizzaOvenSpot in PizzaOvenSpots)
            {
                if(IsPizzaCorrectForFinish(pizzaOvenSpot.CurrentPizza) == true)
                {
                    FinishQuests();
                    return true;
                }
            }

            return base.Check();
        }

        private bool IsPizzaCorrectForFinish(PizzaBase pizzaBase)
        {
            // A spot without a pizza never passes.
            if(pizzaBase == null)
            {
                return false;
            }

            Vector2 properBakingMinMaxHeat = Game.Configurations.Pizza.PizzaDoughInfo.ThermalPointToPassScoreStage;
            // The target heat is the midpoint of the configured range, so (100, 200) gives 150.
            // With a margin of 0.1, a pizza then needs a TakenHeat of at least 135.
            float heatRequired = Mathf.Lerp(properBakingMinMaxHeat.x, properBakingMinMaxHeat.y, 0.5f);

            return pizzaBase.PizzaHeatTakerComponent.TakenHeat / heatRequired >= 1f - percentageMarginToProperlyBaked;
        }
    }
}
