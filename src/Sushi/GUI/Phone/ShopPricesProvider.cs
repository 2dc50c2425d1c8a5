/*
 * Computes the shop price of an item as a whole number, applying the fish-lover perk discount to
 * fish products, and raises PricesChanged whenever that perk locks or unlocks so views can
 * reprice. Init and Deinit pair up the perk event subscriptions.
 */
using System.Linq;
using Configuration;
using UnityEngine;

namespace Sushi.GUI.Phone
{
    public class ShopPricesProvider : IShopPricesProvider
    {
        public event System.Action PricesChanged;

        FishLover attachedPerk;

        public void Init()
        {
            if (SkillSystem.Me.TryGetPerk(out attachedPerk))
            {
                attachedPerk.OnPerkUnlock += RaisePricesChanged;
                attachedPerk.OnPerkLocked += RaisePricesChanged;
            }
        }

        public void Deinit()
        {
            if (attachedPerk != null)
            {
                attachedPerk.OnPerkUnlock -= RaisePricesChanged;
                attachedPerk.OnPerkLocked -= RaisePricesChanged;
            }

            attachedPerk = null;
        }

        void RaisePricesChanged()
        {
            PricesChanged?.Invoke();
        }

        public int GetPrice(PricesConfigurationData.PriceData priceData)
        {
            // Items outside the PRODUCTS bundle type never get the discount.
            if (priceData.AssetBundleType != AssetBundleType.PRODUCTS)
                return GetIntPrice(priceData.Price);

            SkillSystem.TryGetPerkUnlockedStatic(out FishLover fishLover);
            if (Game.Configurations.Sushi.Progression.FishProductIds.Contains(priceData.Id) && fishLover != null)
            {
                // Prices are floored: base 12 with a 0.25 discount gives 9, and an undiscounted
                // 9.99 gives 9.
                return GetIntPrice(priceData.Price * (1F - fishLover.PricePercentageDiscount));
            }

            return GetIntPrice(priceData.Price);
        }

        int GetIntPrice(float floatPrice)
        {
            return Mathf.FloorToInt(floatPrice);
        }
    }
}
