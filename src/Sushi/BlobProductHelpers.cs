/*
 * Static helpers for blob product parts whose quantity is measured in grams. They round and clamp
 * quantities against per-blob settings, spawn blobs through the product transformator, and pick a
 * quantity whose setup-record mesh fits given bounds. They also move grams between blobs or into a
 * sushi products container. Settings come from a prefab template loaded by ID from the parts asset
 * bundle. Every transfer subtracts from the source first and refreshes the affected blobs. It then
 * calls DestroyBlobIfZeroQuantity, which destroys the source only when it reached exactly zero,
 * after unregistering it from its spawn point.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Sushi
{
    public static class BlobProductHelpers
    {
        /// <summary>
        /// Rounds down to a whole number of portions: with a 25 g portion, 80 g gives
        /// FloorToInt(3.2) = 3, so 75 g.
        /// </summary>
        public static float FloorQuantityToPortionMultiplicity(float quantity, BlobProductSettings settings)
        {
            var portionQuantity = settings.PortionGramQuantity;
            return Mathf.FloorToInt(quantity / portionQuantity) * portionQuantity;
        }
        
        /// <summary>
        /// Keeps the quantity between zero and the settings maximum, so negative input becomes 0.
        /// </summary>
        public static float ClampToPortionMaxQuantity(float quantity, BlobProductSettings settings)
        {
            return Mathf.Clamp(quantity, 0f, settings.MaximumGramQuantity);
        }

        /// <summary>
        /// Replaces the new blob's whole stats object with the given one, while TryCreateBlob only
        /// sets quantity on the prefab's own stats. The callback refreshes the blob before passing
        /// it to blobCreated, and the return value is whatever TryCreateObject reports.
        /// </summary>
        public static bool TryCreateRiceBlob(int riceBlobId, ProductPartStats productPartStats, Vector3 position, Quaternion rotation, Action<BlobProductPart> blobCreated = null)
        {
            return ProductsTransformation.ProductTransformator.TryCreateObject(ProductsTransformation.ObjectType.Product, riceBlobId, position, rotation,
                (clickable) =>
                {
                    var blob = (BlobProductPart)clickable;
                    blob.stats = productPartStats;
                    blob.Refresh();
                    blobCreated?.Invoke(blob);
                });
        }
        
        public static bool TryCreateBlob(int blobId, float quantity, Vector3 position, Quaternion rotation, Action<BlobProductPart> blobCreated = null)
        {
            return ProductsTransformation.ProductTransformator.TryCreateObject(ProductsTransformation.ObjectType.Product, blobId, position, rotation,
                (clickable) =>
                {
                    var blob = (BlobProductPart)clickable;
                    blob.stats.quantity = quantity;
                    blob.Refresh();
                    blobCreated?.Invoke(blob);
                });
        }

        /// <summary>
        /// Scans every setup record instead of stopping at the first misfit, so the last record
        /// whose mesh fits on all three axes wins. If none fits, record 0 is used. The cap is the
        /// next record's quantity, or the settings maximum when the last record fits. Example:
        /// records at 0, 50 and 100 g where only the first two fit give a cap of 100 g.
        /// </summary>
        public static float LimitQuantityToFitInBounds(int blobId, float quantity, Bounds boundsToFitIn)
        {
            var blob = GetBlobTemplate(blobId);
            // Finding the last record whose mesh fits within `boundsToFitIn`
            var lastFittingRecordIndex = 0;
            for (var i = 0; i < blob.SetupRecords.Count; i++)
            {
                var candidateRecordBounds = blob.SetupRecords[i].Mesh.bounds;
                if (candidateRecordBounds.size.x <= boundsToFitIn.size.x &&
                    candidateRecordBounds.size.y <= boundsToFitIn.size.y &&
                    candidateRecordBounds.size.z <= boundsToFitIn.size.z)
                {
                    lastFittingRecordIndex = i;
                }
            }

            var fittingRecordUpperQuantityLimit = lastFittingRecordIndex == blob.SetupRecords.Count - 1
                ? blob.Settings.MaximumGramQuantity
                : blob.SetupRecords[lastFittingRecordIndex + 1].Quantity;

            return Mathf.Clamp(quantity, 0f, fittingRecordUpperQuantityLimit);
        }

        public static BlobProductSettings GetBlobProductSettings(int blobId)
        {
            return GetBlobTemplate(blobId).Settings;
        }
        
        /// <summary>
        /// Reads the prefab from the parts bundle by its ID as a string and returns its component;
        /// this is the template, not a scene instance.
        /// </summary>
        private static BlobProductPart GetBlobTemplate(int id)
        {
            return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, id.ToString()).GetComponent<BlobProductPart>();
        }

        public static void CombineWithFirstMatchingInContainer(BlobProductPart srcBlob, Container dstContainer)
        {
            // The threshold uses the source's maximum. The first container part with the same ID,
            // below that maximum and of blob type receives the grams; with no match nothing
            // changes.
            var blobMaximumQuantity = srcBlob.Settings.MaximumGramQuantity;
            var dstBlob = dstContainer.parts.FirstOrDefault(x => x.ID == srcBlob.ID && x.stats.quantity < blobMaximumQuantity && x is BlobProductPart) as BlobProductPart;
            if (dstBlob != null)
            {
                CombineWithAnotherBlob(srcBlob, dstBlob);
            }
        }
        
        public static void CombineWithAnotherBlob(BlobProductPart srcBlob, BlobProductPart dstBlob)
        {
            var blobMaximumQuantity = dstBlob.Settings.MaximumGramQuantity;
            // Moves only what the destination can still hold. Example: maximum 100, destination
            // 70, source 50 moves 30, leaving 20 in the source and 100 in the destination.
            var transferredQuantity = Mathf.Min(blobMaximumQuantity - dstBlob.stats.quantity, srcBlob.stats.quantity);
            srcBlob.stats.quantity -= transferredQuantity;
            dstBlob.stats.quantity += transferredQuantity;
            srcBlob.Refresh();
            dstBlob.Refresh();
            DestroyBlobIfZeroQuantity(srcBlob);
        }

        public static bool DestroyBlobIfZeroQuantity(BlobProductPart blob)
        {
            // Compares Quantity exactly with zero, so any small remainder keeps the blob alive.
            if (blob.Quantity != 0) return false;

            // The blob leaves its spawn point's bookkeeping before Unity destroys the object,
            // which takes effect later in the frame.
            if (blob.OwnerSpawnPoint != null)
            {
                blob.OwnerSpawnPoint.UnregisterMovable(blob, false);
            }
                        
            UnityEngine.Object.Destroy(blob.gameObject);
            return true;
        }

        public static void TransferToSushiProductsContainer(BlobProductPart srcBlob, SushiProductsContainer sushiProductsContainer)
        {
            var freeSpaceInSushiProducts = (float) sushiProductsContainer.Capacity - sushiProductsContainer.Quantity;
            // Moves whole grams only: free space 3 with a 5.6 g blob moves 3, while free space 10
            // with a 2.4 g blob moves 2 and leaves 0.4 g, so the blob survives.
            var transferredQuantity = Mathf.FloorToInt(Mathf.Min(freeSpaceInSushiProducts, srcBlob.stats.quantity));
            srcBlob.stats.quantity -= transferredQuantity;
            srcBlob.Refresh();
            sushiProductsContainer.AddProduct(srcBlob.ID, transferredQuantity);
            DestroyBlobIfZeroQuantity(srcBlob);
        }

        public static void RemoveMassFromBlob(BlobProductPart blob, float mass, out bool destroyTriggered)
        {
            // Clamping at zero makes an oversized removal empty the blob. Refresh is skipped when
            // the blob was destroyed, and destroyTriggered tells the caller which path ran.
            blob.stats.quantity = Mathf.Max(blob.stats.quantity - mass, 0);
            if (DestroyBlobIfZeroQuantity(blob))
            {
                destroyTriggered = true;
            }
            else
            {
                blob.Refresh();
                destroyTriggered = false;
            }
        }
    }
}
