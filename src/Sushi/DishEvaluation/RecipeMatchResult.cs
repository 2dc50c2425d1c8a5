/*
 * Summarizes how a dish element fits a recipe: whether the elements matched, and the summed
 * thermal difference. Mismatched carries zero difference, and a result can be built directly from
 * one pair result.
 */
namespace Sushi.DishEvaluation
{
    public readonly struct RecipeMatchResult
    {
        public readonly bool elementsMatch;
        public readonly float totalThermalDifference;

        public static RecipeMatchResult Mismatched => new RecipeMatchResult(false);
        
        public RecipeMatchResult(bool elementsMatch, float totalThermalDifference = 0f)
        {
            this.elementsMatch = elementsMatch;
            this.totalThermalDifference = totalThermalDifference;
        }

        public RecipeMatchResult(PairMatchResult matchPair)
        {
            elementsMatch = matchPair.elementsMatched;
            totalThermalDifference = matchPair.thermalsDifference;
        }

        /// <summary>
        /// Needs an exact float zero; any nonzero difference, however small, is not perfect.
        /// </summary>
        public bool IsPerfectMatch => elementsMatch && totalThermalDifference == 0;
    }
}
