/*
 * Shop entry for one booster type that reads and writes the farm's booster stock through the
 * current shelter game service, so the shop always sees the live count. Its display name comes
 * from the booster config entry whose type matches. Setting Quantity turns the requested total
 * into a change in stock.
 */
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    [CreateAssetMenu(menuName = "Shelter/Shop Items/Booster", fileName = "BoosterShopItem")]
    public class BoosterShopItem : ShelterVirtualShopItem
    {
        [SerializeField] private Booster.Types boosterType;
        
        [SerializeField] private Sprite presentationIcon;
        
        /// <summary>
        /// LINQ First throws if no configured booster has this type, so every asset's type needs a
        /// config entry.
        /// </summary>
        public override string PresentationNameLocalizationKey =>
            Game.Configurations.Shelter.Farm.BoostersData
                .First(x => x.type == boosterType).nameLocalizationKey;

        public override Sprite PresentationIcon => presentationIcon;

        public override bool IsNew => Game.CurrentShelterGameService.Trade.IsBoosterRecentlyUnlocked(boosterType);

        public override int Quantity
        {
            get => Game.CurrentShelterGameService.Farm.GetBoosterCount(boosterType);
            set
            {
                // Setting 5 while the farm holds 3 adds 2; setting a lower total passes a negative
                // delta.
                var delta = value - Quantity;
                Game.CurrentShelterGameService.Farm.AddBooster(boosterType, delta);
            }
        }
    }
}
