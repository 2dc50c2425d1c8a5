/*
 * Presents a SushiRecipe as a recipe list entry. It keys its badge under the SushiRecipe type and
 * builds its details with RecipeDetailsData.FromSushiRecipe.
 */
using Sushi.GUI.Phone.RecipeDetails;

namespace Sushi.GUI.Phone.Recipes
{
    public class SushiRecipeElementData : RecipeListPanelElementData
    {
        private readonly SushiRecipe recipe;

        public override string RecipeName => recipe.RecipeNameLocId;

        /// <summary>
        /// The star count is the recipe's current upgrade level, read from the game service on
        /// every access.
        /// </summary>
        public override int Stars => Game.CurrentSushiGameService.Recipes.GetRecipeUpgradeLevel(recipe.RecipeId);

        public override UnityEngine.Sprite Icon => recipe.SmallIcon;

        public override RecipeDetailsData CreateRecipeDetailsData()
        {
            return RecipeDetailsData.FromSushiRecipe(recipe);
        }

        protected override int BadgeId => recipe.RecipeId;

        protected override BadgeType BadgeType => BadgeType.SushiRecipe;

        public SushiRecipeElementData(SushiRecipe recipe)
        {
            this.recipe = recipe;
        }
    }
}
