/*
 * Keeps the caravan shop's trade state for a session: a cart of bought items merged per price
 * entry, the products, rifle upgrades and recipes marked as newly unlocked, quest-only products,
 * one discounted item per shop tab and the fast-delivery flag. Initialize hooks the products
 * manager's unlock event and registers with the save manager. Deinitialize empties every
 * collection and unregisters. Bought items leave the cart in one of two ways: lines that fit are
 * moved into spawners, or the whole cart is packed into a parcel. Only the fast-delivery flag and
 * the discount map are persisted, and the nested save pack rebuilds them on load.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Configuration;
using Initialization;
using static Shelter.Rifle;
using Shelter.GUI;
using Shelter.Mutants;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public class CaravanTradeService: IInitializable, ISaveable
    {
        /// <summary>
        /// Pairs an item with a flag that marks it as newly unlocked. The struct is readonly, so
        /// clearing the flag means building a replacement value with NotRecentlyUnlocked.
        /// </summary>
        private readonly struct CaravanItem<T>
        {
            public readonly T item;
            public readonly bool isRecentlyUnlocked;

            public CaravanItem(T item, bool isRecentlyUnlocked)
            {
                this.item = item;
                this.isRecentlyUnlocked = isRecentlyUnlocked;
            }

            /// <summary>
            /// Returns a copy with the flag cleared; the caller has to store it back in the list
            /// for the change to stick.
            /// </summary>
            public CaravanItem<T> NotRecentlyUnlocked()
            {
                return new CaravanItem<T>(item, false);
            }
        }

        /// <summary>
        /// Holds a list of items with no duplicates, compared with the default equality comparer
        /// for T. Each item is tagged as newly unlocked when it is added.
        /// </summary>
        private class ItemsController<T>
        {
            public void AddItem(T item)
            {
                // Adding an item that is already present does nothing and leaves its flag as it
                // was, so adding it again does not mark it as new a second time.
                if (items.Any(x => EqualityComparer<T>.Default.Equals(x.item, item)))
                {
                    return;
                }

                // New entries stay flagged as recently unlocked until ClearRecentlyAdded runs.
                items.Add(new CaravanItem<T>(item, true));
            }

            public void RemoveItem(T item)
            {
                // RemoveAll drops every match, but because AddItem skips duplicates there is at
                // most one.
                items.RemoveAll(caravanItem => EqualityComparer<T>.Default.Equals(caravanItem.item, item));
            }

            public List<T> GetItems()
            {
                // Projects the items into a new list, so callers can change the result without
                // touching the controller.
                return items.Select(x => x.item).ToList();
            }

            public bool IsAvailable(T item)
            {
                var index = items.FindIndex(x => AreEqual(x.item, item));
                return index != -1;
            }

            public bool IsRecentlyUnlocked(T item)
            {
                return items.Any(x => AreEqual(x.item, item) && x.isRecentlyUnlocked);
            }

            public void ClearRecentlyAdded()
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].isRecentlyUnlocked)
                    {
                        // The list indexer returns a copy of the struct, so the cleared value is
                        // written back by index instead of being changed in place.
                        items[i] = items[i].NotRecentlyUnlocked();
                    }
                }
            }

            public void Clear()
            {
                items.Clear();
            }

            private bool AreEqual(T t1, T t2)
            {
                return EqualityComparer<T>.Default.Equals(t1, t2);
            }

            private List<CaravanItem<T>> items = new List<CaravanItem<T>>();
        }

        public event Action<Configuration.PricesConfigurationData.PriceData, int> ItemBought;
        public event Action<Configuration.PricesConfigurationData.PriceData, int> ItemSold;
        public event Action<int> ProductUnlocked;

        /// <summary>
        /// Holds at most one discounted price entry per shop tab; setting a tab replaces its
        /// earlier entry. Persisted through ShelterTradeServiceSaveData.
        /// </summary>
        private Dictionary<ShelterShopTab, Configuration.PricesConfigurationData.PriceData> discountedItems = new Dictionary<ShelterShopTab, Configuration.PricesConfigurationData.PriceData>();

        /// <summary>
        /// The cart. Each price entry appears on one line, and its quantity accumulates (see
        /// AddBoughtItem).
        /// </summary>
        private List<Parcel.ParcelElementData> boughtItems = new List<Parcel.ParcelElementData>();
        /// <summary>
        /// Product ids flagged as new. Filled by the products manager's unlock event and by
        /// AddQuestProduct, and emptied by the Clear methods.
        /// </summary>
        private List<int> recentlyUnlockedProducts = new List<int>();
        private ItemsController<Upgrade> rifleUpgradesController = new ItemsController<Upgrade>();
        private ItemsController<Recipe> recipesController = new ItemsController<Recipe>();
        /// <summary>
        /// Products offered through quests; AddQuestProduct keeps these ids unique.
        /// </summary>
        private List<int> availableQuestProducts = new List<int>();

        private float caravanMoney = 50;
        public IReadOnlyList<Parcel.ParcelElementData> BoughtItems => boughtItems;

        public bool Initialized { get; private set; }

        /// <summary>
        /// True for a new service; the save pack overwrites it on load.
        /// </summary>
        public bool IsFastDeliveryActive { get; private set; } = true;

        /// <summary>
        /// The guard stops a second call from subscribing again or invoking the callback again. The
        /// callback runs only after the event hook and the save registration are in place.
        /// </summary>
        public void Initialize(Action initialized)
        {
            if (Initialized)
            {
                return;
            }

            TemporalSingleton<ProductsManager>.Me.ProductUnlocked += ProductsManager_ProductUnlocked;

            Game.SaveLoadManager.RegisterToSave(this);

            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            boughtItems.Clear();
            recentlyUnlockedProducts.Clear();
            rifleUpgradesController.Clear();
            recipesController.Clear();
            Game.SaveLoadManager.UnregisterFromSave(this);
            availableQuestProducts.Clear();
            discountedItems.Clear();
            // Resetting the flag lets a later Initialize run its setup again.
            Initialized = false;
        }

        /// <summary>
        /// Only raises the event; the cart itself changes through AddBoughtItem.
        /// </summary>
        public void NotifyItemBought(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
        {
            ItemBought?.Invoke(priceData, quantity);
        }

        public void NotifyItemSold(Configuration.PricesConfigurationData.PriceData priceData, int quantity)
        {
            ItemSold?.Invoke(priceData, quantity);
        }

        public void AddBoughtItem(Configuration.PricesConfigurationData.PriceData pd, int quantity)
        {
            // Lines are matched by comparing price entries with ==. Example: adding 2 and then 3
            // of the same entry gives one line with Quantity 5.
            Parcel.ParcelElementData item = boughtItems.FirstOrDefault(x => x.PriceData == pd);

            // A price entry not yet in the cart starts a new line with the given quantity.
            if (item == null)
            {
                boughtItems.Add(new Parcel.ParcelElementData(pd, quantity));
                return;
            }

            item.Quantity += quantity;
        }

        /// <summary>
        /// Subtracts from the matching line and drops the line only when its quantity reaches
        /// exactly zero. Example: a line of 5 minus 5 is removed, while 5 minus 2 leaves a line of
        /// 3.
        /// </summary>
        public void RemoveBoughtItem(Configuration.PricesConfigurationData.PriceData pd, int quantity)
        {
            var pdIndex = boughtItems.FindIndex(x => x.PriceData == pd);
            if (pdIndex == -1)
            {
                //no item found
                return;
            }

            Parcel.ParcelElementData soldItem = boughtItems[pdIndex];
            soldItem.Quantity -= quantity;

            if (soldItem.Quantity == 0)
            {
                boughtItems.RemoveAt(pdIndex);
            }
        }

        /// <summary>
        /// Returns null when the entry is not in the cart.
        /// </summary>
        public Parcel.ParcelElementData GetBoughtItem(Configuration.PricesConfigurationData.PriceData pd)
        {
            return boughtItems.Find(x => x.PriceData == pd);
        }

        /// <summary>
        /// Moves the bought items that fit over to the spawners and removes them from the bought items list
        /// Won't move item over if there is none enough space in spawner
        /// </summary>
        public void TransferAvailableBoughtItemsIntoSpawners()
        {
            // Walks backwards so that RemoveAt(i) does not shift lines still waiting to be
            // visited. Each line moves as a whole: either its full quantity goes into the spawner
            // or the line stays in the cart.
            for (int i = boughtItems.Count - 1; i >= 0; i--)
            {
                // The spawner check uses the price entry's id and the Dummy spawner type.
                if (Game.CurrentShelterGameService.SpawnersContent.CanItemBeMovedToSpawner(CustomSpawner.SpawnerType.Dummy, boughtItems[i].PriceData.Id))
                {
                    Game.CurrentShelterGameService.SpawnersContent.ChangeSpawnerContentCount(CustomSpawner.SpawnerType.Dummy, boughtItems[i].PriceData.Id, boughtItems[i].Quantity);
                    boughtItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Packs the current cart into a new parcel and then empties the cart.
        /// </summary>
        public Parcel.ParcelData ConvertBoughtItemsIntoParcel()
        {
            Parcel.ParcelData parcel = Game.CurrentShelterGameService.Parcels.CreateParcel(boughtItems, "SHELTER_C");
            boughtItems.Clear();
            return parcel;
        }

        /// <summary>
        /// True when the cart has at least one line.
        /// </summary>
        public bool CheckItemCount()
        {
            return boughtItems.Count > 0;
        }

        public bool IsProductRecentlyUnlocked(int productID)
        {
            // A product stops counting as new once the limited product manager reports a positive
            // stock for it. The check also removes the id from the list for good, so this query
            // changes state.
            if(Game.CurrentShelterGameService.LimitedProductManager.TryGetProductCount(productID, out int count) && count > 0)
            {
                recentlyUnlockedProducts.Remove(productID);
            }

            return recentlyUnlockedProducts.Contains(productID);
        }

        public bool IsBoosterRecentlyUnlocked(Booster.Types boosterType)
        {
            return false;
        }

        public bool IsItemRecentlyUnlocked(Configuration.PricesConfigurationData.PriceData priceData)
        {
            // Only entries from the PRODUCTS bundle can be flagged as new; every other type
            // returns false.
            return priceData.AssetBundleType == AssetBundleType.PRODUCTS && IsProductRecentlyUnlocked(priceData.Id);
        }

        public bool IsRifleUpgradeAvailable(Upgrade upgrade)
        {
            return rifleUpgradesController.IsAvailable(upgrade);
        }

        public void AddRifleUpgrade(Upgrade upgrade)
        {
            rifleUpgradesController.AddItem(upgrade);
        }

        public void RemoveRifleUpgrade(Upgrade upgrade)
        {
            rifleUpgradesController.RemoveItem(upgrade);
        }

        public bool IsRifleUpgradeRecentlyUnlocked(Upgrade upgrade)
        {
            return rifleUpgradesController.IsRecentlyUnlocked(upgrade);
        }

        public List<Recipe> GetAvailableRecipes()
        {
            return recipesController.GetItems();
        }

        public void AddRecipe(Recipe recipe)
        {
            recipesController.AddItem(recipe);
        }

        public void RemoveRecipe(Recipe recipe)
        {
            recipesController.RemoveItem(recipe);
        }

        public bool IsRecipeRecentlyUnlocked(Recipe recipe)
        {
            return recipesController.IsRecentlyUnlocked(recipe);
        }

        /// <summary>
        /// Returns the internal list itself, so any change the caller makes alters the service's
        /// state.
        /// </summary>
        public List<int> GetAvailableQuestProducts()
        {
            return availableQuestProducts;
        }

        /// <summary>
        /// Runs on the products manager's unlock event: flags the id as new and raises this
        /// service's own ProductUnlocked event.
        /// </summary>
        private void ProductsManager_ProductUnlocked(int productId)
        {
            recentlyUnlockedProducts.Add(productId);
            ProductUnlocked?.Invoke(productId);
        }

        /// <summary>
        /// Clears the new flags on upgrades and recipes but keeps them available. The product list
        /// only holds flags, so it is emptied outright.
        /// </summary>
        public void ClearRecentlyUnlockedItems()
        {
            rifleUpgradesController.ClearRecentlyAdded();
            recipesController.ClearRecentlyAdded();
            recentlyUnlockedProducts.Clear();
        }

        public bool ClearRecentlyUnlockedStatus(ProductGroup pd)
        {
            // Returns whether the id was flagged; List.Remove removes only the first occurrence.
            return recentlyUnlockedProducts.Remove(pd.id);
        }

        public bool ClearRecentlyUnlockedStatus(Configuration.PricesConfigurationData.PriceData priceData)
        {
            // Short-circuits, so entries that are not products return false without touching the
            // list.
            return priceData.AssetBundleType == AssetBundleType.PRODUCTS && recentlyUnlockedProducts.Remove(priceData.Id);
        }

        /// <summary>
        /// Looks up the VIRTUAL price entry for itemID and reads its configured quantity. Returns
        /// false with quantity 0 when either the entry or its content is missing.
        /// </summary>
        public bool TryGetVirtualProductQuantity(int itemID, out int quantity)
        {
            quantity = 0;

            var priceData = Game.Configurations.Common.Prices.GetPriceData(itemID, AssetBundleType.VIRTUAL);
            if (priceData != null)
            {
                ShelterVirtualShopItem virtualItem = Game.Configurations.Common.Prices.GetContent<ShelterVirtualShopItem>(priceData);

                if (virtualItem != null)
                {
                    quantity = virtualItem.Quantity;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides availability by bundle type. Virtual items use their configured flag, mutant
        /// lures need the matching mutant to be unlocked, products ask the products manager, and
        /// any other type is available. A DUMMY entry with no matching mutant, or with no mutants
        /// manager, skips the product check and reaches the final return true.
        /// </summary>
        public bool IsItemAvailable(Configuration.PricesConfigurationData.PriceData pd)
        {
            if (pd.AssetBundleType == AssetBundleType.VIRTUAL)
            {
                ShelterVirtualShopItem vitem = Game.Configurations.Common.Prices.GetContent<ShelterVirtualShopItem>(pd);

                return vitem.IsAvailable;
            }

            if (pd.AssetBundleType == AssetBundleType.DUMMY)
            {
                // Finds the mutant whose lure id equals this price entry's id.
                ShelterMutantsConfigurationNode.MutantPrefab mutantElement = Game.Configurations.Shelter.Mutants.MutantTypes.FirstOrDefault(mutantElement => mutantElement.mutantLureID == pd.Id);

                if(mutantElement != null && TemporalSingleton<ShelterMutantsManager>.Me != null)
                {
                    // A mutant type missing from the unlocked dictionary counts as locked.
                    return TemporalSingleton<ShelterMutantsManager>.Me.UnlockedMutants.TryGetValue(mutantElement.mutantType, out bool unlocked) && unlocked;
                }
            }

            if (pd.AssetBundleType == AssetBundleType.PRODUCTS)
            {
                return TemporalSingleton<ProductsManager>.Me.IsProductUnlocked(pd.Id);
            }

            return true;
        }

        public void SetFastDeliveryActive(bool fastDeliveryActive)
        {
            IsFastDeliveryActive = fastDeliveryActive;
        }

        /// <summary>
        /// Duplicate ids are ignored. A new id is both offered and flagged as new, and subscribers
        /// receive the same ProductUnlocked event as for a regular unlock.
        /// </summary>
        public void AddQuestProduct(int prodId)
        {
            if (availableQuestProducts.Contains(prodId))
            {
                return;
            }

            recentlyUnlockedProducts.Add(prodId);
            availableQuestProducts.Add(prodId);
            ProductUnlocked?.Invoke(prodId);
        }

        public void RemoveQuestProduct(int prodId)
        {
            // Any new flag for this id stays in recentlyUnlockedProducts.
            availableQuestProducts.Remove(prodId);
        }

        public PricesConfigurationData.PriceData GetDiscountedItem(ShelterShopTab tab)
        {
            if(discountedItems.TryGetValue(tab, out PricesConfigurationData.PriceData item))
            {
                return item;
            }

            // A tab with no discount yields null.
            return null;
        }

        public void SetDiscountedItem(ShelterShopTab tab, PricesConfigurationData.PriceData priceData)
        {
            discountedItems[tab] = priceData;
        }

        /// <summary>
        /// Scans every tab and compares entries with ==; true if the entry is discounted on any
        /// tab.
        /// </summary>
        public bool IsItemDiscounted(PricesConfigurationData.PriceData priceData)
        {
            foreach (var kvp in discountedItems)
            {
                if (kvp.Value == priceData)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Delivery time is the base wait plus one batch time for each full group of
        /// ItemIncrementCount items, using integer division. Example: base 10, increment 5, batch 3
        /// and 12 items give 12/5 = 2 batches, so 10 + 6 = 16. An increment count of zero or less
        /// skips the extra time and avoids dividing by zero.
        /// </summary>
        public static float CalculatePackageDeliveryTime(int itemCount)
        {
            float baseWaitTime = Game.Configurations.Shelter.Common.ParcelsData.BaseWaitTime;
            int itemIncrementCount = Game.Configurations.Shelter.Common.ParcelsData.ItemIncrementCount;
            if (itemIncrementCount > 0)
            {
                baseWaitTime += (itemCount / itemIncrementCount) * Game.Configurations.Shelter.Common.ParcelsData.TimePerItemsBatch;
            }
            return baseWaitTime;
        }

        #region ISavable
        /// <summary>
        /// Persisted state is the fast-delivery flag plus each discount stored as a tab, an id and
        /// a bundle type, so price entries can be looked up again from configuration on load.
        /// </summary>
        [Serializable]
        public class ShelterTradeServiceSaveData : ISavePack
        {
            public bool fastDeliveryActive = false;
            public List<DiscountedItemSave> discountedItems = new List<DiscountedItemSave>();

            [Serializable]
            public class DiscountedItemSave
            {
                public ShelterShopTab tab;
                public int itemId;
                public AssetBundleType itemBundleType;

                public DiscountedItemSave(ShelterShopTab tab, int itemId, AssetBundleType itemBundleType)
                {
                    this.tab = tab;
                    this.itemId = itemId;
                    this.itemBundleType = itemBundleType;
                }
            }

            /// <summary>
            /// Reports no binary payload (false, with null data); all state lives in the serialized
            /// fields.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Applies the loaded values to the current game's trade service; if there is none, it
            /// logs an error and applies nothing.
            /// </summary>
            public void AfterLoad()
            {
                var tradeService = Game.CurrentShelterGameService?.Trade;

                if (tradeService == null)
                {
                    Debug.LogError("Trade service was null when loading, could not apply.");
                    return;
                }

                tradeService.SetFastDeliveryActive(fastDeliveryActive);

                foreach (var discountedItem in discountedItems)
                {
                    // Ids that no longer resolve are logged and skipped. The others overwrite any
                    // discount already set on that tab.
                    var priceData = Game.Configurations.Common.Prices.GetPriceData(discountedItem.itemId, discountedItem.itemBundleType);

                    if(priceData == null)
                    {
                        // Can happen with a backwards compatibility, or id change
                        Debug.LogError($"Could not find PriceData during load: {discountedItem.itemId} {discountedItem.itemBundleType}");
                        continue;
                    }

                    tradeService.SetDiscountedItem(discountedItem.tab, priceData);
                }
            }

            /// <summary>
            /// Appends to the existing list, so calling it on a new pack, as SaveYourself does,
            /// yields exactly one entry per discounted tab.
            /// </summary>
            public ISavePack Set(bool isDeliveryActive, Dictionary<ShelterShopTab, PricesConfigurationData.PriceData> discountedItems)
            {
                fastDeliveryActive = isDeliveryActive;

                foreach (var discountedItem in discountedItems)
                {
                    this.discountedItems.Add(new DiscountedItemSave(discountedItem.Key, discountedItem.Value.Id, discountedItem.Value.AssetBundleType));
                }

                return this;
            }
        }


        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        /// <summary>
        /// Builds a new snapshot pack on every call.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return new ShelterTradeServiceSaveData().Set(IsFastDeliveryActive, discountedItems);
        }

        #endregion
    }
}
