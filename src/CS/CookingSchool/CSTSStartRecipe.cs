/*
 * Setup step that starts one recipe by ID and then marks the recipe manager active, so an earlier
 * step that cleared that flag does not keep it off.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSStartRecipe : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int recipeId;
        
        public void Apply()
        {
            RecipesManager.Me.StartRecipe(recipeId);
            RecipesManager.Me.active = true;
        }
    }
}
