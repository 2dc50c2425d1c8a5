/*
 * Grades the cheese on one pizza against an order as a cell of three pass/fail stages, and the
 * number of passed stages becomes the score. GetScore first defers to a shared extremes check. If
 * the order has no cheese, all three stages share one result. Otherwise three checks run: the
 * ordered cheese set must match the cheese products attached to the pizza base, their average
 * baking goodness must sit near a target, and the covering controller's cheese ratio must fit the
 * order. Each check reads the cheese product IDs from the configured "Cheese" category of the
 * pizza content.
 */
using System.Linq;

namespace Pizza
{
    using UnityEngine;

    public partial class PizzaCheeseScoreProvider : IScorablePizzaComponent
    {
        public const string PIZZA_CONTENT_ID = "pizza";
        public const string PIZZA_CHEESE_PRODUCT_CATEGORY_NAME = "Cheese";

        /// <summary>
        /// Target average thermal goodness for cheese. At or below it the allowed gap is
        /// EXTENT_OF_PROPER_MELT_THRESHOLD; above it the gap is
        /// EXTENT_OF_PROPER_MELT_THRESHOLD_BURNT.
        /// </summary>
        private const float PIZZA_PROPER_MELT_THRESHOLD = 100.0f;
        private const float MIN_COVERING_PIZZA_BY_SAUCE_RATIO = 0.0f;
        /// <summary>
        /// Lowest cheese ratio from the covering controller that passes when cheese was ordered.
        /// </summary>
        private const float PROPER_COVERING_RATIO = 0.85f;
        private const float EXTENT_OF_PROPER_MELT_THRESHOLD = 0.05f;
        private const float EXTENT_OF_PROPER_MELT_THRESHOLD_BURNT = 33f;

        private readonly PizzaBase pizzaBase;

        public PizzaCheeseScoreProvider(PizzaBase pizzaBase)
        {
            this.pizzaBase = pizzaBase;
        }

        public OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder)
        {
            // When the shared extremes check fails the pizza, its prepared cell is returned and
            // none of the stages below run.
            if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(pizzaBase, OrderSummaryData.ScoreSourceType.Cheese,
                out var failScore))
                return failScore;

            var scoreCell = new OrderSummaryDataScoreCell()
            {
                Score = OrderSummaryData.ScoreType.None,
                SourceType = OrderSummaryData.ScoreSourceType.Cheese,
                StagesResult = new()
            };

            // Without a pizza base the cell keeps score None and an empty stage list.
            if (pizzaBase == null)
            {
                return scoreCell;
            }

            var stagesResult = new[] {false, false, false};
            // Default key for the second stage. It stays when cheese is not demanded; otherwise
            // HasProperlyMeltedCheese may replace it with the burnt key.
            string failLocalizatioKey = "DLC_Pizza_ScoreCriterions_HasProperlyMeltedCheese";

            if (CheeseNotDemanded(pizzaOrder, out var failed))
            {
                // No cheese ordered: all three stages pass together, or all three fail together
                // when cheese was put on anyway.
                stagesResult = new[] { !failed, !failed, !failed };
            }
            else
            {
                stagesResult = new[]
                {
                    HasCorrectCheeseOnPizza(pizzaOrder),
                    HasProperlyMeltedCheese(pizzaOrder, out failLocalizatioKey),
                    HasCorrectAmmountOfMeltedCheeseOnPizza(pizzaOrder)
                };
            }

            // The enum value is the count of passed stages. For example, correct cheese and
            // correct amount with a poor melt gives (ScoreType)2.
            scoreCell.Score = (OrderSummaryData.ScoreType) stagesResult.Count(value => value);
            // The order of entries here must match stagesResult indices 0 to 2.
            scoreCell.StagesResult = new()
            {
                new("DLC_Pizza_ScoreCriterions_HasCorrectCheeseOnPizza", stagesResult[0]),
                new(failLocalizatioKey, stagesResult[1]),
                new("DLC_Pizza_ScoreCriterions_HasCorrectAmmountOfMeltedCheeseOnPizza", stagesResult[2])
            };

            return scoreCell;
        }

        /// <summary>
        /// Returns true when the order lists no cheese product. In that case failed reports whether
        /// any cheese product is attached to the pizza anyway.
        /// </summary>
        private bool CheeseNotDemanded(PizzaOrder pizzaOrder, out bool failed)
        {
            failed = false;
            var cheeseIdList = Game.Configurations.Common.Products
                .GetProductsCategoriesByContentID(PIZZA_CONTENT_ID)
                .Find(value => value.GroupName == PIZZA_CHEESE_PRODUCT_CATEGORY_NAME).ProductsIDs;

            // Intersect yields each ordered cheese ID only once.
            var cheeseIngredientsInOrder = pizzaOrder.Ingredients.Intersect(cheeseIdList);
            var attachedChesse = pizzaBase.PizzaIngredientsComponent.AttachedProducts
                .Where(value => value is IPizzaDecorationCheeseProduct).Cast<IPizzaDecorationCheeseProduct>();

            if (cheeseIngredientsInOrder.Count() == 0)
            {
                if (attachedChesse.Count() > 0)
                {
                    failed = true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when every cheese of the order lies on the pizza and no other cheese does.
        /// </summary>
        private bool HasCorrectCheeseOnPizza(PizzaOrder pizzaOrder)
        {
            var cheeseIdList = Game.Configurations.Common.Products
                .GetProductsCategoriesByContentID(PIZZA_CONTENT_ID)
                .Find(value => value.GroupName == PIZZA_CHEESE_PRODUCT_CATEGORY_NAME).ProductsIDs;

            var cheeseIngredientsInOrder = pizzaOrder.Ingredients.Intersect(cheeseIdList).ToList();
            var cheeseOnPizza = pizzaBase.PizzaIngredientsComponent.AttachedProducts
                .OfType<IPizzaDecorationCheeseProduct>().Select(value => value.ProductID).Distinct().ToList();

            // Mutual containment compares the two as sets. An order {A,B} fails with cheese {A} or
            // {A,B,C} on the pizza, and an order without cheese passes on a pizza without cheese.
            return cheeseIngredientsInOrder.All(cheeseOnPizza.Contains) && cheeseOnPizza.All(cheeseIngredientsInOrder.Contains);
        }

        /// <summary>
        /// Mean baking goodness of the attached cheese products, with null entries counted as 0.
        /// With no cheese it returns 0, which fails the melt stage because 0 is 100 away from the
        /// target.
        /// </summary>
        private float AverageCheeseMeltValue()
        {
            var cheeseProducts = pizzaBase.PizzaIngredientsComponent.AttachedProducts
                .Where(value => value is IPizzaDecorationCheeseProduct).Cast<IPizzaDecorationCheeseProduct>();

            float result = 0f;
            if (cheeseProducts.Any())
            {
                result = cheeseProducts?.Average(value => value?.GetThermalGoodness(GoodnesType.ThermalBaking) ?? 0f) ?? 0f;
            }
            return result;
        }

        /// <summary>
        /// Above the target the gap may reach 33: 120 passes, while 140 fails and switches to the
        /// burnt key. At or below the target the gap may be only 0.05: 99.97 passes, while 90 fails
        /// with the default key.
        /// </summary>
        private bool HasProperlyMeltedCheese(PizzaOrder pizzaOrder,out string meltCheese)
        {
            meltCheese = "DLC_Pizza_ScoreCriterions_HasProperlyMeltedCheese";
            float averageCheeseMeltValue = AverageCheeseMeltValue();
            if (averageCheeseMeltValue > PIZZA_PROPER_MELT_THRESHOLD)
            {
                bool burnt = Mathf.Abs(averageCheeseMeltValue - PIZZA_PROPER_MELT_THRESHOLD) <= EXTENT_OF_PROPER_MELT_THRESHOLD_BURNT; 
                if (!burnt)
                {
                    meltCheese = "DLC_Pizza_ScoreCriterions_MeltedCheeseBurnt";
                }
                return burnt;
            }
            return Mathf.Abs(averageCheeseMeltValue - PIZZA_PROPER_MELT_THRESHOLD) <= EXTENT_OF_PROPER_MELT_THRESHOLD;
        }

        /// <summary>
        /// Passes when cheese was ordered and the cheese ratio reaches 0.85, or when no cheese was
        /// ordered and the ratio is 0 or less. Any other combination fails, e.g. ordered cheese
        /// with a ratio of 0.8.
        /// </summary>
        private bool HasCorrectAmmountOfMeltedCheeseOnPizza(PizzaOrder pizzaOrder)
        {
            var cheeseIdList = Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza").Find(value => value.GroupName == "Cheese").ProductsIDs;
            var cheeseIngredientsInOrder = pizzaOrder.Ingredients.Intersect(cheeseIdList);
            float cheeseRatio = pizzaBase.PizzaIngredientsComponent.IngredientsCoveringController.CheeseRatio;

            if (cheeseIngredientsInOrder.Any() && cheeseRatio >= PROPER_COVERING_RATIO)
            {
                return true;
            }
            else if (!cheeseIngredientsInOrder.Any() && cheeseRatio <= 0)
            {
                return true;
            }

            return false;
        }
    }
}
