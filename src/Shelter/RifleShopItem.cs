/*
 * Shop entry for the tutorial rifle. It is listed only while the tutorial is active and the weapon
 * is not yet bought. It cannot be sold or bought in quantities, and its quantity mirrors the
 * tutorial's WeaponBought flag as 1 or 0.
 */
using UnityEngine;
using LanleTix;

namespace Shelter
{
    [CreateAssetMenu(menuName = "Shelter/Shop Items/Rifle", fileName = "RifleShopItem")]
    public class RifleShopItem : ShelterVirtualShopItem
    {
        [SerializeField] private string nameLocalizationKey;

        [SerializeField] private Sprite icon;

        public override string PresentationNameLocalizationKey => nameLocalizationKey;

        public override Sprite PresentationIcon => icon;

        public override bool IsNew => false;

        public override bool IsQuantifiable => false;

        public override bool CanBeSold => false;

        public override bool IsAvailable => Game.CurrentShelterGameService.Tutorial.IsActive &&
                                           !Game.CurrentShelterGameService.Tutorial.WeaponBought;

        public override int Quantity
        {
            get => Game.CurrentShelterGameService.Tutorial.WeaponBought ? 1 : 0;
            set
            {
                // Any positive value marks the weapon bought; zero or negative values are ignored,
                // so it cannot be unbought through this setter.
                if (value > 0)
                {
                    Game.CurrentShelterGameService.Tutorial.WeaponBought = true;
                }
            }
        }
    }
}
