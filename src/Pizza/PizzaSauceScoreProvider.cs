/*
 * Scores a pizza's sauce against an order with three pass or fail checks: whether sauce presence
 * matches the order, whether the sauce recipe matches, and whether the coverage is right. It
 * returns a Sauce cell whose score is the count of passed checks cast to ScoreType, with one
 * labelled stage result per check. A shared extremes check can return its own failing cell first.
 * An order SauceRecipe of -1 means no sauce, and a pizza without PizzaSauceStats is treated as
 * recipe int.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    public class PizzaSauceScoreProvider : IScorablePizzaComponent
    {
        /// <summary>
        /// For a sauceless order the coverage must be at or below this value, so any sauce at all
        /// fails the amount check.
        /// </summary>
        private const float MIN_COVERING_PIZZA_BY_SAUCE_RATIO = 0f;
        /// <summary>
        /// Sauce orders need at least 90% coverage, whichever sauce recipe is on the pizza.
        /// </summary>
        private const float PROPER_COVERING_RATIO = 0.9f;

        private readonly PizzaBase pizzaBase;

        public PizzaSauceScoreProvider(PizzaBase pizzaBase)
        {
            this.pizzaBase = pizzaBase;
        }

        public OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder)
        {
            if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(pizzaBase, OrderSummaryData.ScoreSourceType.Sauce, out OrderSummaryDataScoreCell failDueToExtremes))
            {
                return failDueToExtremes;
            }

            OrderSummaryDataScoreCell scoreCell = new OrderSummaryDataScoreCell {Score = OrderSummaryData.ScoreType.None,
                    SourceType = OrderSummaryData.ScoreSourceType.Sauce,
                    StagesResult = new List <OrderSummaryDataScoreCell.StringWithScore >()
                };
            // Without a pizza base the cell keeps ScoreType.None and an empty stage list.
            if (pizzaBase == null)
            {
                return scoreCell;
            }

            bool[] scores = new [] { IsAnySauceOnPizza(pizzaOrder) , HasCorrectSauceOnPizza(pizzaOrder) , HasCorrectAmmountOfSauceOnPizza(pizzaOrder) };
            // Example: the right sauce at 0.5 coverage gives true, true, false, so a count of 2
            // cast to ScoreType.
            scoreCell.Score = (OrderSummaryData.ScoreType) scores.Where(value => value).Count();
            scoreCell.StagesResult = new List <OrderSummaryDataScoreCell.StringWithScore >
                {
                    new OrderSummaryDataScoreCell.StringWithScore("DLC_Pizza_ScoreCriterions_IsAnySauceOnPizza", scores[0]),
                        new OrderSummaryDataScoreCell.StringWithScore("DLC_Pizza_ScoreCriterions_HasCorrectSauceOnPizza", scores[1]),
                        new OrderSummaryDataScoreCell.StringWithScore("DLC_Pizza_ScoreCriterions_HasCorrectAmmountOfSauceOnPizza", scores[2])
                };
            return scoreCell;
        }

        private bool IsAnySauceOnPizza(PizzaOrder pizzaOrder)
        {
            int pizzaSauceID = pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID ?? int.MinValue;
            // Passes when the order and the pizza agree on whether there is sauce, regardless of
            // which sauce it is.
            if (pizzaOrder.SauceRecipe == -1 && pizzaSauceID == int.MinValue)
            {
                return true;
            }

            if (pizzaOrder.SauceRecipe != -1 && pizzaSauceID != int.MinValue)
            {
                return true;
            }

            return false;
        }

        private bool HasCorrectSauceOnPizza(PizzaOrder pizzaOrder)
        {
            int pizzaSauceID = pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID ?? int.MinValue;
            if (pizzaOrder.SauceRecipe == pizzaSauceID)
            {
                return true;
            }

            // Needed because no sauce is -1 on the order but int.MinValue on the pizza, so the
            // equality above fails for an expected empty pizza.
            if (pizzaOrder.SauceRecipe == -1 && pizzaSauceID == int.MinValue)
            {
                return true;
            }

            return false;
        }

        private bool HasCorrectAmmountOfSauceOnPizza(PizzaOrder pizzaOrder)
        {
            PizzaSauceStats pizzaSauceStats = pizzaBase.PizzaIngredientsComponent.PizzaSauceStats;
            float sauceRatio = pizzaBase.PizzaIngredientsComponent.IngredientsCoveringController.SauceRatio;
            // Example: a sauceless order with coverage 0.95 fails both branches.
            if (pizzaOrder.SauceRecipe == -1 && pizzaSauceStats == null && sauceRatio <= MIN_COVERING_PIZZA_BY_SAUCE_RATIO)
            {
                return true;
            }

            if (pizzaOrder.SauceRecipe != -1 && sauceRatio >= PROPER_COVERING_RATIO)
            {
                return true;
            }

            return false;
        }
    }
}
