/*
 * Weapon tab for the shelter content, offered only while the current weapon is a Rifle. A single
 * row holds an ammo button and one unlock button for each rifle upgrade. Each unlock button stops
 * being drawn once the rifle reports that upgrade as unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using Shelter;
using UnityEngine;

namespace DebugOptions
{
    public class ShelterDLCWeaponDebugView : IDependableDebugDrawer
    {
        /// <summary>
        /// Button labels for the upgrades. DrawWeaponUpgrade indexes this directly, so every
        /// upgrade passed to it needs an entry here or the lookup throws.
        /// </summary>
        private Dictionary<Rifle.Upgrade, string> upgradeNames = new Dictionary<Rifle.Upgrade, string>()
        {{Rifle.Upgrade.Magazine, "magazine"}, {Rifle.Upgrade.Scope, "scope"}, 
         {Rifle.Upgrade.Silencer, "silencer"}, {Rifle.Upgrade.OuterBarrel, "barrel"}};
        
        public string DebugName => "Weapon";

        /// <summary>
        /// Checks the shelter service for null, like the other views, so the buttons are drawn only
        /// while the shelter service exists.
        /// </summary>
        public bool CanDraw => Game.CurrentShelterGameService != null && Game.CurrentShelterGameService.WeaponManager.CurrentWeapon is Rifle;

        public void DrawContent()
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
                if (GUILayout.Button("Add 50 rifle ammo"))
                {
                    // Each click adds another 50 to the rifle's available ammo.
                    Game.CurrentShelterGameService.WeaponManager.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 50);
                }
                DrawWeaponUpgrade(Rifle.Upgrade.Magazine);
                DrawWeaponUpgrade(Rifle.Upgrade.Scope);
                DrawWeaponUpgrade(Rifle.Upgrade.OuterBarrel);
                DrawWeaponUpgrade(Rifle.Upgrade.Silencer);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        private void DrawWeaponUpgrade(Rifle.Upgrade upgradeToUnlock)
        {
            // Checked again on every call, so nothing is drawn if the current weapon is not a
            // Rifle.
            if (Game.CurrentShelterGameService.WeaponManager.CurrentWeapon is Rifle rifle)
            {
                var wasUnlocked = false;
                var wasUnlockedMaybe = rifle.WeaponUpgrades.FirstOrDefault(weaponUpgrade => weaponUpgrade.UpgradeType == upgradeToUnlock);
                // An upgrade type that the rifle does not list counts as locked, so its button is
                // still shown.
                if (wasUnlockedMaybe != null)
                {
                    wasUnlocked = wasUnlockedMaybe.IsUnlocked;
                }
                // Once the upgrade reports IsUnlocked, its button is skipped and no longer drawn.
                if (!wasUnlocked && GUILayout.Button("Unlock: " + upgradeNames[upgradeToUnlock]))
                {
                    rifle.UnlockUpgrades(upgradeToUnlock);
                }
            }
        }
    }
}
