/*
 * Setup step that sets two recipe manager switches: updateLockOn true makes the manager inactive,
 * and recipeStartLockOn is copied into disallowRecipeTrigger.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSRecipesLock : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] bool updateLockOn;
        [SerializeField] bool recipeStartLockOn;
        
        public void Apply()
        {
            RecipesManager.Me.active = !updateLockOn;
            RecipesManager.Me.disallowRecipeTrigger = recipeStartLockOn;
        }
    }
}
