/*
 * Turns grated wasabi sitting on a grater into a wasabi blob product dropped into a container.
 * ExecuteContext reads two float settings from the strategy and decides which of the two context
 * objects is the grater and which is the container. Only when the grater holds grated wasabi and a
 * container was found does it call CreateNewBlob, and it initializes the same way on both
 * outcomes. The grater is emptied only after the blob was actually created.
 */
using UnityEngine;
using Configuration;
using Sushi;

public class CollectWasabiStrategy : BaseContextStrategy
{
    /// <summary>
    /// Product ID passed to every BlobProductHelpers call here, so the size limit, portion settings
    /// and spawned blob all refer to the same product.
    /// </summary>
    private const int WASABI_PRODUCT_ID = 6039;

    /// <summary>
    /// Used as a flag: any value above zero means the source object holds the grater and the
    /// destination the container; zero or below swaps them.
    /// </summary>
    public float Context_GraterIsSource { get; set; }
    public float Context_BlobSpawnOffsetY { get; set; }

    /// <summary>
    /// Same test ExecuteContext applies before it creates a blob.
    /// </summary>
    public static bool CanCollectWasabi(WasabiGrater wasabiGrater, Container container)
    {
        return wasabiGrater != null && wasabiGrater.ContainsGratedWasabi && container != null;
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_GraterIsSource = GetFloatPropertyValue(strategy, nameof(Context_GraterIsSource));
        Context_BlobSpawnOffsetY = GetFloatPropertyValue(strategy, nameof(Context_BlobSpawnOffsetY));

        CollectReferences(out var wasabiGrater, out var container);

        if (wasabiGrater != null && wasabiGrater.ContainsGratedWasabi && container != null)
        {
            CreateNewBlob(wasabiGrater, container);
        }

        // Reached on every path, including when no grater, no grated wasabi or no container was
        // found.
        Initialize(true);
        return this;
    }

    private void CollectReferences(out WasabiGrater wasabiGrater, out Container container)
    {
        if (Context_GraterIsSource > 0)
        {
            wasabiGrater = SrcData.GetComponent<WasabiGrater>();
            container = DestData.GetComponent<Container>();
        }
        else
        {
            wasabiGrater = DestData.GetComponent<WasabiGrater>();
            container = SrcData.GetComponent<Container>();
        }
    }

    // Creates a blob product above the container's main spawn point, limited to fit the container's bounds.
    // Clears the grater when the blob was created.
    private void CreateNewBlob(WasabiGrater wasabiGrater, Container container)
    {
        Transform spawnPointTransform = container.MainSpawnPoint.transform;
        // The offset only lifts the spawn position along world up; the rotation is taken unchanged
        // from the spawn point.
        Vector3 positionOffset = spawnPointTransform.position + Vector3.up * Context_BlobSpawnOffsetY;
        Quaternion rotation = spawnPointTransform.rotation;
        
        Bounds topEdgeBounds = container.LocalSpaceBounds;
        float currentBlobQuantity = wasabiGrater.AmountToReceiveForGrating;

        // The grater's amount is narrowed in three steps: limited to what fits in the container's
        // bounds, floored to a multiple of the portion size, then clamped to the portion maximum.
        float amountToSpawn = BlobProductHelpers.LimitQuantityToFitInBounds(WASABI_PRODUCT_ID, currentBlobQuantity, topEdgeBounds);
        
        BlobProductSettings wasabiSettings = BlobProductHelpers.GetBlobProductSettings(WASABI_PRODUCT_ID);
        float centeredAmountToSpawn = BlobProductHelpers.FloorQuantityToPortionMultiplicity(amountToSpawn, wasabiSettings);
        float quantityClampedToPortionMax = BlobProductHelpers.ClampToPortionMaxQuantity(centeredAmountToSpawn, wasabiSettings);

        if (BlobProductHelpers.TryCreateBlob(WASABI_PRODUCT_ID, quantityClampedToPortionMax, positionOffset, rotation))
        {
            wasabiGrater.Clear();
        }
    }
}
