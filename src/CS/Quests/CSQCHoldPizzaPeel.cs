/*
 * Accepts a held PizzaPeel, optionally only one carrying a pizza whose taken heat has reached a
 * configured threshold. Apply can also finish the step when the oven stand's flow manager already
 * holds a peel.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldPizzaPeel : CSQCHoldObjectBase
    {
        [SerializeField] private bool contextWithOvenFinishQuest;
        [SerializeField] private bool requirePizzaAttached;
        [SerializeField] private bool requirePizzaProperlyBaked;

        public override void Apply()
        {
            base.Apply();

            // The oven shortcut is opt-in; without it only the base class's held-object checks
            // apply.
            if (!contextWithOvenFinishQuest)
            {
                return;
            }

            var oven = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>();
            if (oven?.PizzaOvenFlowManager?.PizzaPeel != null)
            {
                FinishQuests();
            }
        }

        protected override bool IsObjectCorrect(object targetObject)
        {
            var peel = targetObject as PizzaPeel;

            // Without requirePizzaAttached the bake flag is ignored and any peel passes.
            if (!requirePizzaAttached)
            {
                return peel != null;
            }

            if (peel != null && peel.AttachedPizza != null && (!requirePizzaProperlyBaked || IsPizzaCorrectForFinish(peel.AttachedPizza)))
            {
                return true;
            }

            return false;
        }

        private bool IsPizzaCorrectForFinish(PizzaBase pizzaBase)
        {
            if (pizzaBase == null)
            {
                return false;
            }

            // The threshold is the x component of ThermalPointToPassScoreStage, and heat equal to
            // it passes.
            return pizzaBase.PizzaHeatTakerComponent.TakenHeat >= Game.Configurations.Pizza.PizzaDoughInfo.ThermalPointToPassScoreStage.x;
        }
    }
}
