/*
 * Backs the baking phone shop. It lists purchasable products for the current kitchen, filtering
 * out those whose required DLC is not owned, and keeps a list of starred products that goes
 * through the save system. Starring compares products with PriceData.Is rather than by reference,
 * so no two starred entries match each other. The save pack reads the shop's list through the
 * BakingService at save time and hands it back after load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Configuration.PricesConfigurationData;

namespace Baking.Phone
{
    public class BakingMobileShop : Initialization.IInitializable, ISaveable
    {
        private List<PriceData> starredProducts;

        /// <summary>
        /// Creates an empty list whenever the field is null, including after a load that stored
        /// null, so reads through this property never return null.
        /// </summary>
        public List<PriceData> StarredProducts
        {
            get
            {
                if (starredProducts == null)
                {
                    starredProducts = new List<PriceData>();
                }

                return starredProducts;
            }

            set => starredProducts = value;
        }

        public bool Initialized { get; private set; }

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        #region INITIALIZATION

        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSave(this);

            Initialized = true;

            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);

            Initialized = false;
        }

        #endregion

        #region SAVE

        public ISavePack SaveYourself()
        {
            return new BakingMobileShopSave();
        }

        /// <summary>
        /// SaveYourself creates this pack empty; BeforeSave fills it from the live shop, and
        /// AfterLoad pushes its list back.
        /// </summary>
        public class BakingMobileShopSave : ISavePack
        {
            public List<PriceData> starredProducts;

            public void AfterLoad()
            {
                // The GetService result is dereferenced directly; only a missing Shop is
                // tolerated.
                Game.Services
                    .GetService<BakingService>()
                    .Shop?.ApplySaveData(this);
            }

            public void BeforeSave()
            {
                // Stores the shop's own list instance rather than a copy. It reads the field, not
                // the property, so it stays null if nothing has read StarredProducts yet.
                starredProducts =
                    Game.Services.GetService<BakingService>().Shop.starredProducts;
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }

        #endregion

        #region SHOP_FEATURE

        /// <summary>
        /// Returns the kitchen's price data for the given tabs with DLC-locked entries removed.
        /// Entries with an empty RequiredDlc always stay.
        /// </summary>
        public List<PriceData> GetAvailableProducts(
            params ShopTab[] productTypes)
        {
            string currentKitchenID = LanleTix.Singleton<GameManager>.Me.KitchenID;
            List<PriceData> products =
                Game.Configurations.Common.Prices.PricesConfigurationData
                    .GetPriceDataCollection(currentKitchenID, productTypes);

            products.RemoveAll(d =>
            {
                if (!string.IsNullOrEmpty(d.RequiredDlc))
                {
                    // An entry is dropped when the ownership query itself returns false, or when
                    // it succeeds but reports the DLC as not purchased.
                    if (!BC.GamingPlatforms.GamingPlatformManager.InAppPurchases
                        .IsDlcPurchased(d.RequiredDlc, out bool purchased) || !purchased)
                    {
                        return true;
                    }
                }
                return false;
            });

            return products;
        }

        /// <summary>
        /// Returns whether the starred list changed. It returns false when starring an already
        /// starred product or unstarring one that is not starred.
        /// </summary>
        public bool SetProductStar(PriceData product, bool starred)
        {
            if (starred)
            {
                return StarProduct(product);
            }

            return UnstarProduct(product);
        }

        public bool IsProductStarred(PriceData product)
        {
            return StarredProducts.Any(x => x.Is(product));
        }

        private bool StarProduct(PriceData product)
        {
            if (StarredProducts.Any(x => x.Is(product)))
            {
                return false;
            }

            StarredProducts.Add(product);
            return true;
        }

        private bool UnstarProduct(PriceData product)
        {
            // Removes the stored element that matches by Is, which may be a different instance
            // from the argument.
            PriceData starredProduct = StarredProducts.FirstOrDefault(x => x.Is(product));
            if (starredProduct == null)
            {
                return false;
            }
            StarredProducts.Remove(starredProduct);
            return true;
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Adopts the saved list instance, which may be null; StarredProducts replaces null with an
        /// empty list on its next access.
        /// </summary>
        private void ApplySaveData(BakingMobileShopSave saveData)
        {
            starredProducts = saveData.starredProducts;
        }

        #endregion
    }
}
