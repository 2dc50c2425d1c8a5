/*
 * Counts decorated pizzas that carry at least ingredientsToMatch distinct ingredient products, and
 * completes the quest once pizzaToDecorate such pizzas are counted. Activate hooks the decoration
 * flow manager's DecorationEnded event and, on reset, zeroes the progress; Deactivate unhooks it.
 * Each qualifying pizza's GlobalId goes into matchedPizzas so that a pizza counts once. Save and
 * Load carry that list alongside the progress value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pizza.Decoration;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    [CreateAssetMenu(fileName = "DecoratePizzaPizzaQuest", menuName = "Pizza/Quests/DecoratePizzaPizzaQuest")]
    public class DecoratePizzaPizzaQuest : PizzaQuest
    {
        [SerializeField]
        private int pizzaToDecorate;

        [SerializeField]
        private int ingredientsToMatch;

        /// <summary>
        /// GlobalIds of pizzas already counted toward value.
        /// </summary>
        private List<int> matchedPizzas = new List<int>();

            
        /// <summary>
        /// Arguments handed to the localized text in this order: progress, target pizza count,
        /// ingredient threshold.
        /// </summary>
        protected override object[] GetLocalizationParams()
        {
            return new object[]
            {
                value,
                pizzaToDecorate,
                ingredientsToMatch
            };
        }

        public override string GetDebug()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("value: ").Append(value).AppendLine();
            stringBuilder.Append("pizzaToDecorate: ").Append(pizzaToDecorate).AppendLine();
            stringBuilder.Append("ingredientsToMatch: ").Append(ingredientsToMatch).AppendLine();
            stringBuilder.Append("matched pizzas: ");
            foreach (var matchedPizza in matchedPizzas)
                stringBuilder.Append(matchedPizza).Append(" ");
            return stringBuilder.ToString();
        }

        public override void Activate(System.Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);
            // If kitchen services, the object container or the flow manager is missing, nothing is
            // subscribed and this quest cannot progress until it is activated again.
            var flow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            if (flow != null)
                flow.DecorationEnded += Flow_DecorationEnded;
            if (reset)
            {
                value = 0;
                matchedPizzas.Clear();
            }
        }
        
        public override void Deactivate()
        {
            base.Deactivate();
            var flow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            if (flow != null)
                flow.DecorationEnded -= Flow_DecorationEnded;
        }

        private void Flow_DecorationEnded(PizzaBase pizza)
        {
            // A pizza that is decorated again after being counted adds nothing.
            if (matchedPizzas.Contains(pizza.GlobalId))
                return;

            // Ingredients are counted by distinct ProductID, so two of the same product count
            // once; attached products with IDs 5, 5, 8 give 2.
            var ingredientsCount = pizza.PizzaIngredientsComponent.AttachedProducts.DistinctBy(p => p.ProductID).Count();

            // With ingredientsToMatch 2 the pizza above qualifies. With 3 it is ignored and not
            // recorded, so it can still count after a later decoration.
            if (ingredientsCount >= ingredientsToMatch)
            {
                matchedPizzas.Add(pizza.GlobalId);

                value++;
                
                if (value >= pizzaToDecorate)
                    Complete();
            }
        }

        public override PizzaQuestSave Save()
        {
            return new DecoratePizzaPizzaQuestSave(Id, value, matchedPizzas);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);
            if (save is DecoratePizzaPizzaQuestSave decoratePizzaQuestSave)
            {
                // The saved list replaces the current one; base.Load takes the save first.
                matchedPizzas = decoratePizzaQuestSave.matchedPizzas;
            }
        }
        
        /// <summary>
        /// Save record that adds the counted pizza GlobalIds to the base quest save.
        /// </summary>
        public class DecoratePizzaPizzaQuestSave : PizzaQuestSave
        {
            public List<int> matchedPizzas;

            public DecoratePizzaPizzaQuestSave(){}

            public DecoratePizzaPizzaQuestSave(int questId, float value, List<int> matchedPizzas) : base(questId, value)
            {
                this.matchedPizzas = matchedPizzas;
            }
        }
    }
}
