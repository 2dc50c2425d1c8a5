/*
 * Outcome of scoring a product; Perfect is the zero value, so it is the default.
 */
namespace Recipes.Scoring {
    public enum ProductScoreOutcomeType
    {
        Perfect,
        Good,
        Bad,
        Missing,
        Unwanted
    }
}
