/*
 * Shop entry for ammo of one weapon type, reading and adjusting available ammo through the weapon
 * manager. Its name key is the weapon type's name prefixed with ammo_.
 */
using UnityEngine;
using LanleTix;

namespace Shelter
{
    [CreateAssetMenu(menuName = "Shelter/Shop Items/Ammo", fileName = "AmmoShopItem")]
    public class WeaponAmmoShopItem : ShelterVirtualShopItem
    {
        [SerializeField] private WeaponManager.WeaponType weaponType;

        [SerializeField] private Sprite icon;

        public override string PresentationNameLocalizationKey => $"ammo_{weaponType}";

        public override Sprite PresentationIcon => icon;

        public override bool IsNew => false;

        public override int Quantity
        {
            get => Game.CurrentShelterGameService.WeaponManager.CurrentAvailableAmmo(weaponType);
            set
            {
                // Setting turns the new total into a delta, so setting 10 while 4 are held adds 6.
                var delta = value - Quantity;
                Game.CurrentShelterGameService.WeaponManager.AddAvailableAmmo(weaponType, delta);
            }
        }
    }
}
