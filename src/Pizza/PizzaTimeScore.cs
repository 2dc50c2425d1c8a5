namespace Pizza
{
    using Configuration;
    using UnityEngine;

    /// <summary>
    /// Class that cares about score of pizza by time for an order.
    /// </summary>
    public class PizzaTimeScore : IScorablePizzaComponent
    {
        /// <summary>
        /// The pizza base owner.
        /// </summary>
        private PizzaBase pizzaBase;

        /// <summary>
        /// Gets the score stages count
        /// </summary>
        private readonly int stagesCount = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="PizzaTimeScore"/> class.
        /// </summary>
        /// <param name="owner">Owner of this score.</param>
        public PizzaTimeScore(PizzaBase owner)
        {
            this.pizzaBase = owner;
        }

        /// <summary>
        /// Gets the score based on the pizza order.
        /// </summary>
        /// <param name="pizzaOrder">Pizza order to score.</param>
        /// <returns>The score cell for pizza order by time.</returns>
        public OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder)
        {
            // Extreme bake failure makes the time score fail too, sharing the dough failure text.
            if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(this.pizzaBase, OrderSummaryData.ScoreSourceType.Time, out var scoreCellFail))
            {
                return scoreCellFail;
            }

            var timeTick = Game.Configurations.Pizza.Orders.ScoreTimeTick;
            // Score drops by one per elapsed tick from three; e.g. a tick of 30 seconds and 60
            // seconds elapsed gives 3 - 2 = 1. Past 90 seconds the value is held at zero before the
            // cast to ScoreType.
            var calculate = Mathf.Max(0, this.stagesCount - (pizzaOrder.TimeFromStartInSeconds / Mathf.RoundToInt(timeTick)));
            var scoreCell = new OrderSummaryDataScoreCell();
            scoreCell.SourceType = OrderSummaryData.ScoreSourceType.Time;
            scoreCell.Score = (OrderSummaryData.ScoreType) calculate;
            scoreCell.StagesResult = new System.Collections.Generic.List<OrderSummaryDataScoreCell.StringWithScore>();

            for (var i = 1; i <= this.stagesCount; i++)
            {
                // Stage i passes while at least i ticks remain, so a value of 1 passes only
                // TimeTick_1.
                scoreCell.StagesResult.Add(new OrderSummaryDataScoreCell.StringWithScore("TimeTick_" + i, calculate - i >= 0));
            }

            return scoreCell;
        }
    }
}
