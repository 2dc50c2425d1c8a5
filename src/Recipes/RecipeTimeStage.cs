/*
 * Time stages of a recipe, from STARTED (0) to ENDED (4).
 */
namespace Recipes {
    public enum RecipeTimeStage
    {
        STARTED,
        NEAR_END,
        OVERTIME,
        FAILURE,
        ENDED
    }
}
