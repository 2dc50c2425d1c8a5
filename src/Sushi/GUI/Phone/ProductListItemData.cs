/*
 * Wraps one price entry as a shop row's data, reading its icon and localization id from
 * configuration and its new-item state from the game's product notification badges.
 */
using Configuration;
using UnityEngine;

namespace Sushi.GUI.Phone
{
    public class ProductListItemData
    {
        readonly PricesConfigurationData.PriceData priceData;
        public PricesConfigurationData.PriceData PriceData => priceData;

        public string LocId => priceData.LocID;

        /// <summary>
        /// Queried from the notification service on every read, so it reflects badges cleared
        /// elsewhere.
        /// </summary>
        public bool IsNew => Game.CurrentSushiGameService.Notifications.HasBadge(BadgeType.Product, priceData.Id);

        public ProductListItemData(PricesConfigurationData.PriceData pd)
        {
            priceData = pd;
        }

        public Sprite GetIcon()
        {
            return PresentationUtils.GetIcon(Game.Configurations.Common.Prices.GetContent(priceData));
        }

        public void ClearNew()
        {
            Game.CurrentSushiGameService.Notifications.ClearBadge(BadgeType.Product, priceData.Id);
        }
    }
}
