/*
 * Setup step that unlocks one recipe by ID, but only if it is currently among the locked recipes.
 */
namespace CS.CookingSchool
{
    using System.Linq;
    using UnityEngine;
    
    public class CSTSUnlockRecipe : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] int recipeToUnlock;
        
        public void Apply()
        {
            var recipe = RecipesManager.Me.lockedRecipes.FirstOrDefault(x => recipeToUnlock == x.ID);
            // If no locked recipe has that ID, for example because it is already unlocked, nothing
            // happens.
            if (recipe != null)
            {
                RecipesManager.Me.UnlockRecipe(recipe, false, false, false);
            }
        }
    }
}
