/*
 * Adds a recipe to the shelter caravan trade, or removes it when remove is set, and acts at the
 * finale by default. The recipe is looked up by recipeId in RecipesManager's list. When no recipe
 * matches, the trade is left unchanged and an error is logged instead.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterAddRecipeToCaravanTrade: MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale = true;

        [SerializeField]
        private int recipeId;

        [SerializeField]
        private bool remove;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            var recipe = LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes.Find(x => x.ID == recipeId);

            if (recipe != null)
            {
                if (remove)
                    Game.CurrentShelterGameService.Trade.RemoveRecipe(recipe);
                else
                    Game.CurrentShelterGameService.Trade.AddRecipe(recipe);
            }
            else
            {
                Debug.LogError($"Fatal! {nameof(CSTSShelterAddRecipeToCaravanTrade)} can't find recipe of id [{recipeId}]");
            }
        }
    }
}
