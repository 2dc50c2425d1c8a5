/*
 * Shows the ammo spawner hover with the rifle's currently available ammo from the shelter weapon
 * manager, hiding the count background in sandbox mode.
 */
using CS.GUI;
using Shelter;
using Shelter.Farm;
using TMPro;
using UnityEngine;

namespace Shelter.GUI.Hovers
{
    public class GUIHoverAmmoSpawner : GUIObjectHover
    {
        private WeaponManager WeaponManager => Game.CurrentShelterGameService.WeaponManager;

        [SerializeField] private TMP_Text ammoCount;
        [SerializeField] private GameObject ammoCountBackground;

        public void Show()
        {
            gameObject.SetActive(true);
            ammoCountBackground.SetActive(!GameManager.Me.IsSandboxMode);
            ammoCount.text = WeaponManager.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle).ToString();
        }
    }
}
