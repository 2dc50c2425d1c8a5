/*
 * Completes the step when any pizza on a decoration spot has sauce at all, optionally only for
 * pizzas of requiredPizzaSize. Apply reports the optional quest and resolves the decoration flow
 * manager. Check scans the spots, finishes on the first match and otherwise returns base.Check.
 */
using Pizza.Decoration;
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCDecorationPizzaHasSauce : CSQuestCondition
    {
        [SerializeField]
        private bool requirePizzaSize;

        [SerializeField]
        private PizzaSize requiredPizzaSize;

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
                    if (IsPizzaCorrect(spot.CurrentPizza))
                    {
                        FinishQuests();
                        return true;
                    }
                }
            }

            return base.Check();
        }

        private bool IsPizzaCorrect(PizzaBase pizzaBase)
        {
            // The only test is whether PizzaSauceStats is present; unlike the amount-based
            // variant, no ratio is computed. With requirePizzaSize off, size is ignored, and an
            // empty spot gives false.
            if (pizzaBase != null && (!requirePizzaSize || pizzaBase.PizzaSize == requiredPizzaSize))
                return pizzaBase.PizzaIngredientsComponent.PizzaSauceStats != null;

            return false;
        }
    }
}
