/*
 * Pizza component that scores itself against a PizzaOrder and returns a score cell.
 */
namespace Pizza {
    public interface IScorablePizzaComponent
    {
        OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder);
    }
}
