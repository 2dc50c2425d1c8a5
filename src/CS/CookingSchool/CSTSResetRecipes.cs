/*
 * Setup step that moves every known recipe into the locked recipes, empties the known list, and
 * reloads availability from an empty save list.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using UnityEngine;
    
    public class CSTSResetRecipes : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            // Copying has to come before the Clear below, or the known recipes would be lost
            // instead of moved.
            foreach (var r in RecipesManager.Me.knownRecipes)
            {
                RecipesManager.Me.lockedRecipes.Add(r);
            }
            
            RecipesManager.Me.knownRecipes.Clear();
            RecipesManager.Me.LoadAvailability(new List<RecipesManager.AvailabilitySave>());
        }
    }
}
