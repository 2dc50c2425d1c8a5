/*
 * Setup step that unlocks every player ability for the cooking-school lesson.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSUnlockAllSkills : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            Player.Me.UnlockAllAbilitiesForSchool();
        }
    }
}
