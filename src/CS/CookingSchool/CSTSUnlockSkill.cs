/*
 * Setup step that unlocks each listed player ability for the lesson, in array order.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSUnlockSkill : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public PlayerActionAbility[] abilitiesToUnlock; 
        
        public void Apply()
        {
            foreach (var a in abilitiesToUnlock)
            {
                Player.Me.UnlockAbilityForSchool(a);
            }
        }
    }
}
