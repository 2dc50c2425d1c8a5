/*
 * Counts rolled doughs that match an allowed size and a dough filter, and completes once
 * doughToRoll of them are counted. It listens to the same two static PizzaRolled events as
 * RollDoughInTimePizzaQuest but has no time limit, keeping the count in the inherited value, which
 * a reset activation sets back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenuAttribute(fileName = "RollDoughPizzaQuest", menuName = "Pizza/Quests/RollDoughPizzaQuest")]
    public class RollDoughPizzaQuest : PizzaQuest
    {
        /// <summary>
        /// Flag set of allowed sizes; a roll passes only when every bit of its size is in this set.
        /// </summary>
        [SerializeField, EnumFlag] private PizzaSize pizzaSize;
        [SerializeField] private int doughToRoll;
        [SerializeField] private List<int> doughIds;
        [SerializeField] private List<string> doughCategories;

        protected override object[] GetLocalizationParams()
        {
            return new object[] {value, doughToRoll, pizzaSize};
        }

        public override string GetDebug()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("value: ").Append(value).AppendLine()
                .Append("pizzaSize: ").Append(pizzaSize).AppendLine()
                .Append("doughToRoll: ").Append(doughToRoll).AppendLine()
                .Append("doughIds: ").AppendLine();
            foreach (var id in doughIds)
            {
                builder.Append(id).Append(" ");
            }

            builder.Append("doughCategories").AppendLine();
            foreach (var cat in doughCategories)
            {
                builder.Append(cat).Append(" ");
            }

            return builder.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            // The events are static, so the matching removal in Deactivate is what stops counting.
            RollingDoughStrategy.PizzaRolled += RollingDoughStrategy_PizzaRolled;
            RollingPin.PizzaRolled += RollingDoughStrategy_PizzaRolled;
            if (reset)
            {
                value = 0;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            RollingDoughStrategy.PizzaRolled -= RollingDoughStrategy_PizzaRolled;
            RollingPin.PizzaRolled -= RollingDoughStrategy_PizzaRolled;
        }

        private void RollingDoughStrategy_PizzaRolled(int recipeId, PizzaSize pizzaSize)
        {
            // A disallowed size returns before the recipe lookup.
            if (!this.pizzaSize.HasFlag(pizzaSize))
            {
                return;
            }

            bool isForMe = false;
            if (doughIds.Contains(recipeId))
            {
                isForMe = true;
            }

            // The roll is looked up as a dough recipe for its categories; a missing recipe only
            // skips the category test.
            PizzaRecipeBase recipeBase =
                Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe,
                    recipeId);

            if (recipeBase != null)
            {
                if (doughCategories.Intersect(recipeBase.Categories).Count() > 0)
                {
                    isForMe = true;
                }
            }

            // Empty pools accept every dough of an allowed size.
            if (doughIds.Count == 0 && doughCategories.Count == 0)
            {
                isForMe = true;
            }

            if (isForMe)
            {
                // Each accepted roll adds one, so with doughToRoll 4 the fourth matching roll
                // completes the quest.
                value++;

                if (value >= doughToRoll)
                {
                    Complete();
                }
            }
        }
    }
}
