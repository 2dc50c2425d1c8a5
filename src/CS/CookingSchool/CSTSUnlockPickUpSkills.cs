/*
 * Setup step that unlocks only the three pick-up abilities, for product parts, containers and
 * tools, and leaves all other abilities as they are.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSUnlockPickUpSkills : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            Player.Me.UnlockAbilityForSchool(PlayerActionAbility.PickUpProductParts);
            Player.Me.UnlockAbilityForSchool(PlayerActionAbility.PickUpContainers);
            Player.Me.UnlockAbilityForSchool(PlayerActionAbility.PickUpTools);
        }
    }
}
