/*
 * Runs when a parcel is taken at the door in the sushi mode. It gathers the items of every pending
 * parcel and marks each parcel received. Limited products go to the limited product manager
 * instead of the box, and a parcel box is spawned only for what remains.
 */
using System;
using System.Collections.Generic;
using CS.InteractableDoor;
using Parcel;

namespace Sushi
{
    public class SushiDoorParcelInteraction : DoorParcelInteraction
    {
        public static event Action ParcelCausedSpawnersFill;
        protected override int ParcelBoxID => 6007;
        protected override ParcelsManager ParcelsManager => Game.CurrentSushiGameService.Parcels;

        /// <summary>
        /// The given parcel is not read; every pending parcel in the manager is received in one go.
        /// </summary>
        protected override void PerformInteraction(ParcelData parcel)
        {
            ReceiveItems();
        }

        private void ReceiveItems()
        {
            List<ParcelElementData> parcelElements = new List<ParcelElementData>();
            foreach (ParcelData parcel in ParcelsManager.PendingParcels)
            {
                parcelElements.AddRange(parcel.ItemsInParcel);
                parcel.SetAsReceived();
            }

            MoveItemsToSpawners(parcelElements);

            // When every item was a limited product, the list is empty and no box is spawned.
            if (parcelElements.Count > 0)
            {
                SpawnParcelBox(parcelElements);
            }
        }

        private void MoveItemsToSpawners(List<ParcelElementData> parcelElements)
        {
            bool limitedProductSpawned = false;
            
            // Walks backwards so RemoveAt does not shift items that have not been checked yet.
            for (int i = parcelElements.Count - 1; i >= 0; i--) {
                ParcelElementData item = parcelElements[i];

                if (item.PriceData.AssetBundleType == AssetBundleType.PRODUCTS 
                    && Game.CurrentSushiGameService.LimitedProductManager.IsProductLimited(item.PriceData.Id)) 
                {
                    limitedProductSpawned = true;
                    Game.CurrentSushiGameService.LimitedProductManager.Add(item.PriceData.Id, item.Quantity);
                    parcelElements.RemoveAt(i);
                }
            }

            // Raised once per call, however many limited items were routed.
            if (limitedProductSpawned)
            {
                ParcelCausedSpawnersFill?.Invoke();
            }
        }
    }
}
