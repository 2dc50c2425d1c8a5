namespace Pizza
{
    using System.Linq;
    using System.Collections.Generic;
    using Configuration;
    using UnityEngine;

    /// <summary>
    /// Generates and calculates the parameters for dough in the order result.
    /// </summary>
    public class PizzaDoughScore : IScorablePizzaComponent
    {
        /// <summary>
        /// The pizza base owner.
        /// </summary>
        private PizzaBase owner;

        /// <summary>
        /// The prepared score cell.
        /// </summary>
        private OrderSummaryDataScoreCell score;

        /// <summary>
        /// Localization key for sceoring of the dough size
        /// </summary>
        private const string scoringSize = "Size";

        /// <summary>
        /// Localization key for scoring of the dough recipe
        /// </summary>
        private const string scoringDoughType = "DoughType";

        /// <summary>
        /// Localization key for scoring for thermal dough parameter
        /// </summary>
        private const string scoringThermal = "Thermal";

        /// <summary>
        /// Localization key for scoring for underbaked dough parameter
        /// </summary>
        private const string scoringThermal_raw = "Thermal_raw";

        /// <summary>
        /// Localization key for scoring for overbaked dough parameter
        /// </summary>
        private const string scoringThermal_burnt = "Thermal_burnt";

        /// <summary>
        /// Localization key for scoring when extreme underbaked dough parameter is reached
        /// </summary>
        private const string scoringExtremeFail_raw = "doughScoring_Raw";

        /// <summary>
        /// Localization key for scoring when extreme overbaked dough parameter is reached
        /// </summary>
        private const string scoringExtremeFail_burnt = "doughScoring_Burnt";

        /// <summary>
        /// Localization key for scoring when the dough is spoiled
        /// </summary>
        private const string scoringFail_spoiledPizzaDough = "doughScoring_SpoiledDough";


        /// <summary>
        /// Initializes a new instance of the <see cref="PizzaDoughScore"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public PizzaDoughScore(PizzaBase owner)
        {
            this.owner = owner;
            this.score = new OrderSummaryDataScoreCell();
            this.score.SourceType = OrderSummaryData.ScoreSourceType.Dough;
        }

        /// <summary>
        /// Determines whether [should fail due to pizza extrems] [the specified pizza].
        /// </summary>
        /// <param name="pizza">The pizza.</param>
        /// <returns>Returns true/false based on extreme values</returns>
        public static bool ShouldFailDueToPizzaExtrems(PizzaBase pizza)
        {
            // Extreme burn or raw state overrides every other dough and time score.
            var heatTaker = pizza.PizzaHeatTakerComponent;
            return heatTaker.IsExtremelyBurned || heatTaker.IsExtremelyRaw;
        }

        /// <summary>
        /// Determines whether [should fail due to pizza extrems] [the specified pizza].
        /// </summary>
        /// <param name="pizza">The pizza.</param>
        /// <param name="sourceType">Type of the source.</param>
        /// <param name="scoreCell">The score cell.</param>
        /// <returns>Returns true/false based on extreme values</returns>
        public static bool ShouldFailDueToPizzaExtrems(PizzaBase pizza, OrderSummaryData.ScoreSourceType sourceType, out OrderSummaryDataScoreCell scoreCell)
        {
            scoreCell = null;
            if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(pizza))
            {
                scoreCell = new OrderSummaryDataScoreCell();
                scoreCell.SourceType = sourceType;
                var burned = pizza.PizzaHeatTakerComponent.IsExtremelyBurned;
                // Burned takes precedence when both flags are set; the failure text repeats across
                // three failed stages so the cell has the same shape as a normal score.
                scoreCell.StagesResult = PrepareUnifiedScores(burned ? scoringExtremeFail_burnt : scoringExtremeFail_raw, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prepares the unified scores based on generic score and false. Unified text for every score state to avoid compation score fail
        /// and running score fail.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="score">if set to <c>true</c> [score].</param>
        /// <param name="numberOfScores">The number of fail scores.</param>
        /// <returns>List of the score cell with generated input.</returns>
        private static List<OrderSummaryDataScoreCell.StringWithScore> PrepareUnifiedScores(string text, bool score, int numberOfScores = 3)
        {
            var scoreValues = new List<OrderSummaryDataScoreCell.StringWithScore>();

            for (var i = 0; i < numberOfScores; i++)
            {
                scoreValues.Add(new OrderSummaryDataScoreCell.StringWithScore(text, score));
            }

            return scoreValues;
        }

        /// <summary>
        /// Gets the calculated score for dough.
        /// </summary>
        /// <param name="pizzaOrder">The pizza order.</param>
        /// <returns>The score cell based on pizza order score calculation.</returns>
        public OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder)
        {
            if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(this.owner, OrderSummaryData.ScoreSourceType.Dough, out var scoreCellFail))
            {
                // The shared failure cell replaces the prepared cell, so later calls score into
                // that instance.
                this.score = scoreCellFail;
            }
            else if (this.owner.PizzaDoughStats.DoughIsSpoiled)
            {
                this.score.StagesResult = PrepareUnifiedScores(scoringFail_spoiledPizzaDough, false);
                // A spoiled dough scores None regardless of size, type or bake.
                this.score.Score = OrderSummaryData.ScoreType.None;
            }
            else
            {
                // Evaluation order fixes the stage order shown: size, dough type, thermal.
                this.score.StagesResult = new List<OrderSummaryDataScoreCell.StringWithScore>();
                this.EvaluateSize(pizzaOrder);
                this.EvaluateDoughType(pizzaOrder);
                this.EvaluateThermal(pizzaOrder);

                // The score is the count of passed stages cast to ScoreType, so 0 to 3 passes map
                // to the first four enum values.
                this.score.Score = (OrderSummaryData.ScoreType) this.score.StagesResult.Count(value => value.Value);
            }

            return this.score;
        }

        /// <summary>
        /// Evaluates the desired size of the pizza.
        /// </summary>
        /// <param name="pizzaOrder">The pizza order.</param>
        private void EvaluateSize(PizzaOrder pizzaOrder)
        {
            // The owner's volume level indexes the configured size table; a level outside it
            // throws.
            this.score.StagesResult.Add(new OrderSummaryDataScoreCell.StringWithScore(PizzaDoughScore.scoringSize, Game.Configurations.Pizza.PizzaDoughInfo.doughVolumeLevelToPizzaSize[this.owner.VolumeLevel] == pizzaOrder.Size));
        }

        /// <summary>
        /// Evaluates the type of the dough based on the pizza order.
        /// </summary>
        /// <param name="pizzaOrder">The pizza order.</param>
        private void EvaluateDoughType(PizzaOrder pizzaOrder)
        {
            this.score.StagesResult.Add(new OrderSummaryDataScoreCell.StringWithScore(PizzaDoughScore.scoringDoughType, this.owner.PizzaDoughStats.RecipeID == pizzaOrder.DoughRecipe));
        }

        /// <summary>
        /// Evaluates the thermal state of ther pizza in the oven.
        /// </summary>
        /// <param name="pizzaOrder">The pizza ordera.</param>
        private void EvaluateThermal(PizzaOrder pizzaOrder)
        {
            // Raw is reported in preference to burned when both are set.
            if (this.owner.PizzaHeatTakerComponent.IsRaw || this.owner.PizzaHeatTakerComponent.IsBurned)
            {
                this.score.StagesResult.Add(new OrderSummaryDataScoreCell.StringWithScore(this.owner.PizzaHeatTakerComponent.IsRaw ? PizzaDoughScore.scoringThermal_raw : PizzaDoughScore.scoringThermal_burnt, false));
            }
            else
            {
                this.score.StagesResult.Add(new OrderSummaryDataScoreCell.StringWithScore(PizzaDoughScore.scoringThermal, true));
            }
        }
    }
}
