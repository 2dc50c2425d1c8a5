/*
 * Moves a rice blob into whatever the destination offers: another blob, a matching part in a
 * container, or a sushi products container. Each CanExecute overload checks one of these targets.
 * ExecuteContext tries all three in turn against the destination's components, then finishes at
 * once.
 */
using System;
using System.Linq;

using UnityEngine;

using Sushi;
using LanleTix;

[Serializable]
public class SushiRiceBlobTransferStrategy : BaseContextStrategy
{
    /// <summary>
    /// Needs free space (capacity minus quantity, floored at zero) and the container's consent for
    /// this product ID.
    /// </summary>
    public static bool CanExecute(BlobProductPart srcRiceBlob, SushiProductsContainer sushiProductsContainer)
    {
        if (srcRiceBlob == null || sushiProductsContainer == null)
            return false;

        float remainingSpace = Mathf.Max(
            sushiProductsContainer.Capacity - sushiProductsContainer.Quantity, 0);

        var canAddProduct = sushiProductsContainer.CanAddProduct(srcRiceBlob.ID);

        return canAddProduct && remainingSpace > 0;
    }

    /// <summary>
    /// True only if the container holds a part with the same ID that is still below the blob's
    /// maximum grams.
    /// </summary>
    public static bool CanExecute(BlobProductPart blobProductPart, Container dstContainer)
    {
        if (blobProductPart == null || dstContainer == null)
            return false;

        var hasSameProduct = dstContainer.parts.Any(x => x.ID == blobProductPart.ID && x.stats.quantity < blobProductPart.Settings.MaximumGramQuantity);

        return hasSameProduct;
    }

    /// <summary>
    /// Merging needs the same product ID and a destination still under its maximum grams.
    /// </summary>
    public static bool CanExecute(BlobProductPart srcRiceBlob, BlobProductPart dstRiceBlob)
    {
        if (srcRiceBlob == null || dstRiceBlob == null)
            return false;

        _ = Game.Configurations.Sushi.Rice;

        var hasSameProduct          = srcRiceBlob.ID == dstRiceBlob.ID;
        var dstHasRemainingSpace    = dstRiceBlob.stats.quantity < dstRiceBlob.Settings.MaximumGramQuantity;

        return hasSameProduct && dstHasRemainingSpace;
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Without a source blob there is nothing to move, so the strategy completes at once.
        BlobProductPart srcRiceBlob = SrcData.GetComponent<BlobProductPart>();

        if (srcRiceBlob == null)
        {
            Initialize(true);
            return this;
        }

        // A missing component gives null, which the matching CanExecute rejects, so only the
        // targets that exist and accept the blob act.
        var dstRiceBlob             = DestData.GetComponent<BlobProductPart>();
        if (CanExecute(srcRiceBlob, dstRiceBlob))
            BlobProductHelpers.CombineWithAnotherBlob(srcRiceBlob, dstRiceBlob);

        var dstRiceContainer        = DestData.GetComponent<Container>();
        // A container with no matching part makes the action manager drop at the container's last
        // spawn point instead.
        if (CanExecute(srcRiceBlob, dstRiceContainer))
            BlobProductHelpers.CombineWithFirstMatchingInContainer(srcRiceBlob, dstRiceContainer);
        else if (dstRiceContainer != null)
            LanleTix.Singleton<ActionsManager>.Me.Drop(dstRiceContainer.LastMainSpawnPoint, null);

        var dstSushiProductsContainer = destData.GetComponent<SushiProductsContainer>();
        if (CanExecute(srcRiceBlob, dstSushiProductsContainer))
            BlobProductHelpers.TransferToSushiProductsContainer(srcRiceBlob, dstSushiProductsContainer);

        Initialize(true);

        return this;
    }
}
