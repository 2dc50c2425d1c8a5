/*
 * Wraps a won recipe for the result screen; Level queries the current upgrade level on every read
 * rather than storing it at construction.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha
{
    public struct ResultScreenData
    {
        public SushiRecipe recipe;

        public string NameLocId => recipe.RecipeNameLocId;
        public Sprite Icon => recipe.BigIcon;
        public Rarity Rarity => recipe.RecipeRarity;
        public int Level => Game.CurrentSushiGameService.Recipes.GetRecipeUpgradeLevel(recipe.RecipeId);

        public ResultScreenData(SushiRecipe recipe)
        {
            this.recipe = recipe;
        }
    }
}
