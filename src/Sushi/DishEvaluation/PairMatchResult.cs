/*
 * Holds the outcome of comparing one recipe ingredient with one plated product: whether they
 * match, and their thermal difference.
 */
namespace Sushi.DishEvaluation
{
    public readonly struct PairMatchResult
    {
        public readonly bool elementsMatched;
        public readonly float thermalsDifference;

        public PairMatchResult(bool elementsMatched, float thermalsDifference)
        {
            this.elementsMatched = elementsMatched;
            this.thermalsDifference = thermalsDifference;
        }
    }
}
