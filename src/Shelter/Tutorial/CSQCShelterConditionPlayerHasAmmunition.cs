/*
 * Passes when the player's current weapon has at least the configured amount of held ammunition
 * for its weapon type.
 */
using CS.CookingSchool;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionPlayerHasAmmunition : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        [SerializeField, Min(0f)]
        private int minRequiredAmmunition;

        public bool Check()
        {
            var weaponManager = Game.CurrentShelterGameService?.WeaponManager;
            var currentWeapon = weaponManager?.CurrentWeapon;
            
            // A missing game service, weapon manager or weapon all end here as false.
            if(currentWeapon == null)
                return false;
            
            return weaponManager.CurrentHeldAmmo(currentWeapon.WeaponType) >= minRequiredAmmunition;
        }
    }
}
