/*
 * Accepts held firewood as the correct object. Apply finishes the step at once when no oven is
 * found or the oven's CurrentHeat already reaches optimalTemperatureThreshold, which defaults to
 * 0.25.
 */
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class CSQCHoldFirewood : CSQCHoldObjectBase
    {

        [SerializeField]
        private float optimalTemperatureThreshold = 0.25f;

        private PizzaOven pizzaOven { get; set; }

        public override void Apply()
        {
            base.Apply();

            pizzaOven = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOven>();

            if (pizzaOven.IsNull())
            {
                FinishQuests();
                return;
            }

            if (pizzaOven.CurrentHeat >= optimalTemperatureThreshold)
            {
                FinishQuests();
            }
        }

        protected override bool IsObjectCorrect(object targetObject)
        {
            // Only the type is tested, so any Firewood instance qualifies.
            return targetObject is Firewood;
        }
    }
}
