/*
 * Completes the step when any pizza on a decoration spot carries at least the configured fraction
 * of sauce. Apply reports the optional quest and resolves the decoration flow manager. Check scans
 * every spot and finishes on the first pizza that passes; otherwise it defers to base.Check. A
 * size filter can restrict which pizzas count.
 */
using Pizza.Decoration;
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCDecorationPizzaHasCorrectAmountOfSauce : CSQuestCondition
    {
        [SerializeField]
        private bool requirePizzaSize;

        [SerializeField]
        private PizzaSize requiredPizzaSize;

        /// <summary>
        /// This fraction, from 0 to 1, is compared with SauceRatio using &gt;=, so a value of 0
        /// passes any pizza that reaches the ratio test.
        /// </summary>
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float requiredAmountOfSauce;

        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        private PizzaDecorationFlowManager DecorationFlowManager { get; set; }

        public override void Apply()
        {
            base.Apply();
            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            DecorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
        }

        public override bool Check()
        {
            if (DecorationFlowManager != null)
            {
                foreach (PizzaDecorationSpot spot in DecorationFlowManager.DecorationSpots)
                {
                    if (PizzaHasCorrectAmountOfSauce(spot.CurrentPizza))
                    {
                        FinishQuests();
                        return true;
                    }
                }
            }

            return base.Check();
        }

        private bool PizzaHasCorrectAmountOfSauce(PizzaBase pizzaBase)
        {
            if (pizzaBase == null || pizzaBase.IngredientsCoveringController == null)
            {
                return false;
            }
            if (requirePizzaSize && pizzaBase.PizzaSize != requiredPizzaSize)
            {
                return false;
            }

            // Both calls run before SauceRatio is read, for every pizza that passes the filters,
            // on every Check.
            pizzaBase.IngredientsCoveringController.UpdateRenderTextures();
            pizzaBase.IngredientsCoveringController.Process();

            // Example: with requiredAmountOfSauce at 0.6, a ratio of 0.55 fails and 0.6 passes.
            return pizzaBase.IngredientsCoveringController.SauceRatio >= requiredAmountOfSauce;
        }
    }
}
