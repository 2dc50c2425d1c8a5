/*
 * Setup step that locks each listed player ability for the lesson, in array order.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    using UnityEngine.Serialization;
    
    public class CSTSLockSkill : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        /// <summary>
        /// FormerlySerializedAs makes Unity load data stored under abilitiesToUnlock into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("abilitiesToUnlock")] public PlayerActionAbility[] abilitiesToLock;
        
        public void Apply()
        {
            foreach (var a in abilitiesToLock)
            {
                Player.Me.LockAbilityForSchool(a);
            }
        }
    }
}
