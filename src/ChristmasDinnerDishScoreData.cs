/*
 * Holds one dish's scoring result for the summary: its dish data, the recipe's score data, the
 * final and taste scores, and whether the guest's preference was met.
 */
using UnityEngine;

public class ChristmasDinnerDishScoreData
{
    public ChristmasDinnerDishData DishData { get; private set; }
    public int DishScore { get; private set; }
    public float TasteScore { get; private set; }
    public bool WasGuestPreferenceFulfilled { get; private set; }
    public Recipes.RecipeScoreData RecipeScoreData { get; private set; }

    public ChristmasDinnerDishScoreData(ChristmasDinnerDishData dishData, Recipes.RecipeScoreData recipeScoreData, int dishScore, float tasteScore, bool wasGuestPreferenceFulfilled)
    {
        DishData = dishData;
        // Negative scores are stored as 0, e.g. -30 becomes 0.
        DishScore = Mathf.Clamp(dishScore, 0, int.MaxValue);
        TasteScore = tasteScore;
        WasGuestPreferenceFulfilled = wasGuestPreferenceFulfilled;
        RecipeScoreData = recipeScoreData;
    }
}
