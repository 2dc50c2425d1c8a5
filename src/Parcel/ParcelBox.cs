/*
 * Represents a movable box of stacked parcel items. While it is hovered and the player's hand is
 * empty, an input press picks it up. A left click takes out one randomly chosen unit and spawns it
 * at the player's main spawn point, or at the active container's spawn point if one is open. A
 * container only accepts items that CanSpawnInContainer allows. When the last unit leaves, the box
 * destroys its GameObject. Saving goes through ParcelBoxSave.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Parcel;
using UnityEngine;
using LanleTix;

namespace Parcel
{
    public class ParcelBox : DummyMovable
    {
        public List<ParcelElementData> ItemsInParcel;

        #region Logic

        public override void Update()
        {
            // While paused, the box neither reacts to hover nor shows hints.
            if (GameManager.Paused) return;

            if(IsHovered)
            {
                if (Player.Me.ActiveMovable == null && Game.Input.SpecialAction.GetButtonDown(true, "tut_pickup")) 
                {
                    Singleton<ActionsManager>.Me.Pick(this, null, null, true, true);
                }
                
                // The hint appears under the same condition that lets OnLeftClick act.
                if(CanSpawnItem())
                {
                    Game.Input.LeftClick.ShowUIHint("tut_get_item");
                }
            }
        }

        public override void OnLeftClick()
        {
            if (GameManager.Paused || !CanSpawnItem()) return;

            GetRandomProduct();
            // The box is destroyed only after the removal that leaves the list empty.
            if (ItemsInParcel.Count == 0) DestroyBox();
        }

        private void GetRandomProduct()
        {
            if (ItemsInParcel.Count == 0) return;

            SpawnPoint spawnPoint = Player.Me.MainSpawnPoint;
            List<ParcelElementData> itemsToSelectFrom = ItemsInParcel;

            // With a container open, items spawn into it and the choice is limited to items it can
            // hold.
            if (Player.Me.ActiveContainer != null)
            {
                spawnPoint = Player.Me.ActiveContainer.MainSpawnPoint;
                // Where builds a new list, but its entries are the same objects held in
                // ItemsInParcel, so the decrement below changes the box's stack.
                itemsToSelectFrom = ItemsInParcel.Where(x => CanSpawnInContainer(x.PriceData)).ToList();
            }
            ParcelElementData randomItem = itemsToSelectFrom.RandomElement();
            // Example: an entry with Quantity 3 drops to 2 and stays; an entry with Quantity 1 is
            // removed.
            if (randomItem.Quantity > 1)
            {
                randomItem.Quantity--;
            }
            else
            {
                // The entry leaves the list before spawning, but SpawnItem still reads its
                // PriceData.
                ItemsInParcel.Remove(randomItem);
            }
            SpawnItem(randomItem, spawnPoint);
        }

        private void SpawnItem(ParcelElementData item, SpawnPoint spawnPoint)
        {
            // Each asset bundle type has its own factory call; types without a case spawn nothing.
            switch (item.PriceData.AssetBundleType)
            {
                case AssetBundleType.CONTAINERS: Game.KitchenServices.ObjectsFactory.CreateContainer(item.PriceData.Id, spawnPoint, false, false, false); break;
                case AssetBundleType.DUMMY: Game.KitchenServices.ObjectsFactory.CreateDummy(item.PriceData.Id, spawnPoint, false, false); break;
                case AssetBundleType.PRODUCTS: TemporalSingleton<ProductsManager>.Me.CreateProduct(item.PriceData.Id, spawnPoint, false); break;
                case AssetBundleType.TOOLS:
                    Game.KitchenServices.ObjectsFactory.CreateTool(item.PriceData.Id, spawnPoint, false, false);
                    break;
            }
        }

        /// <summary>
        /// Adds an item to the box and stacks it if possible.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void AddToBox(ParcelElementData item)
        {
            // Entries stack when Id and AssetBundleType match. Example: a stored product entry
            // with Quantity 2 that receives a matching item with Quantity 3 becomes 5, and the
            // incoming object itself is not kept.
            if (ItemsInParcel.Any(x => x.PriceData.Id == item.PriceData.Id && x.PriceData.AssetBundleType == item.PriceData.AssetBundleType))
            {
                ItemsInParcel.Find(x => x.PriceData.Id == item.PriceData.Id && x.PriceData.AssetBundleType == item.PriceData.AssetBundleType).Quantity += item.Quantity;
            }
            else
            {
                ItemsInParcel.Add(item);
            }
        }

        private void DestroyBox()
        {
            Destroy(gameObject);
        }

        #region Predicates

        private bool CanSpawnItem()
        {
            return Player.Me.ActiveMovable == null || (Player.Me.ActiveContainer != null && CanSpawnAnythingInContainer()); // none in hand or container with something valid to spawn
        }

        private bool CanSpawnAnythingInContainer()
        {
            return ItemsInParcel.Any(x => CanSpawnInContainer(x.PriceData));
        }

        private bool CanSpawnInContainer(PricesConfigurationData.PriceData priceData)
        {
            // Only PRODUCTS-type data listed on the Products shop tab can go into a container.
            return priceData.AssetBundleType == AssetBundleType.PRODUCTS && priceData.ShopTab == PricesConfigurationData.ShopTab.Products;
        }

        #endregion

        #endregion

        #region Save

        public override MovableSave SaveMovable()
        {
            return new ParcelBoxSave().Set(this);
        }

        #endregion
    }
}
