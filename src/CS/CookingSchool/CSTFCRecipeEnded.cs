/*
 * Passes once no recipe with recipeId is among the current recipes. This includes the case where
 * it was never active.
 */
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTFCRecipeEnded : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        public int recipeId;

        public bool Check()
        {
            return !RecipesManager.Me.currentRecipes.Any((Recipe x) => x.ID == recipeId);
        }
    }
}
