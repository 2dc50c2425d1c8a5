/*
 * Shop entry for one rifle upgrade. It is available while trade offers the upgrade and the first
 * registered rifle lacks it, and its quantity is 1 or 0 based on that rifle. Buying applies the
 * upgrade to every registered rifle and then removes it from trade.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    [CreateAssetMenu(menuName = "Shelter/Shop Items/Weapon Upgrade", fileName = "WeaponUpgradeShopItem")]
    public class WeaponUpgradeShopItem : ShelterVirtualShopItem
    {
        [SerializeField] private Rifle.Upgrade upgradeType;

        [SerializeField] private Sprite icon;

        public override string PresentationNameLocalizationKey => Rifle.GetUpgradeLocId(upgradeType);

        public override Sprite PresentationIcon => icon;

        public override bool IsQuantifiable => false;

        public override bool CanBeSold => false;

        /// <summary>
        /// With no rifle registered, the null-conditional comparison is false, so the item is
        /// unavailable.
        /// </summary>
        public override bool IsAvailable => Game.CurrentShelterGameService.Trade.IsRifleUpgradeAvailable(upgradeType) &&
                                            Rifles.FirstOrDefault()?.HasUpgrade(upgradeType) == false;

        public override bool IsNew => Game.CurrentShelterGameService.Trade.IsRifleUpgradeRecentlyUnlocked(upgradeType);

        public override int Quantity
        {
            get => Rifles.FirstOrDefault()?.HasUpgrade(upgradeType) == true ? 1 : 0;
            set
            {
                // Any nonzero value, negatives included, counts as a purchase; zero does nothing.
                if (value == 0)
                    return;

                foreach (var rifle in Rifles)
                    rifle.UnlockUpgrades(upgradeType);

                Game.CurrentShelterGameService.Trade.RemoveRifleUpgrade(upgradeType);
            }
        }

        /// <summary>
        /// Queried from the object container on every access rather than stored.
        /// </summary>
        private List<Rifle> Rifles => Game.KitchenServices.ObjectContainer.GetObjects<Rifle>(false);
    }
}
