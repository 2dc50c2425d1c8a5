/*
 * Setup step that locks every player ability for the cooking-school lesson.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSLockAllSkills : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            Player.Me.LockAllAbilitiesForSchool();
        }
    }
}
