using System.Linq;

using Sushi;

using UnityEngine;

using LanleTix;

/// <summary>
/// Strategy to either create a new rice blob or transfer cooked rice to an existing blob
/// </summary>
public class TakeRiceBlobFromRiceCookerStrategy : BaseContextStrategy
{
    /// <summary>
    /// Spawn offset for new blob creation
    /// </summary>
    public float Context_BlobSpawnOffsetY { get; set; }

    /// <summary>
    /// Executes the strategy for handling rice cooker operations.
    /// </summary>
    /// <param name="srcData">Source object containing the Container component</param>
    /// <param name="destData">Destination object containing the RiceCooker component</param>
    /// <param name="strategy">Context strategy configuration</param>
    /// <param name="callback">Completion callback function</param>
    /// <returns>Reference to this strategy instance</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_BlobSpawnOffsetY = GetFloatPropertyValue(Strategy, "Context_BlobSpawnOffsetY");

        Sushi.RiceCooker riceCooker = DestData.GetComponent<Sushi.RiceCooker>();
        Container container = SrcData.GetComponent<Container>();

        // Nothing is taken while cooking is still going or there is no cooked rice.
        if (!riceCooker.HasCookedRice || riceCooker.IsRunning)
        {
            Initialize(true);
            return this;
        }

        if (ShouldCreateNewBlob(riceCooker, container))
        {
            CreateNewBlob(riceCooker, container);
        }
        else
        {
            TransferToExistingBlob(riceCooker, container);
        }

        // The take is instant, so the context is ended at once with no animation or minigame.
        Initialize(true);

        return this;
    }

    /// <summary>
    /// Determines whether a new rice blob should be created.
    /// </summary>
    /// <param name="riceCooker">The rice cooker to check.</param>
    /// <param name="container">The container to check for existing rice parts.</param>
    /// <returns>True if a new blob should be created, false otherwise.</returns>
    private bool ShouldCreateNewBlob(Sushi.RiceCooker riceCooker, Container container)
    {
        // A new blob is made only when the container has no part of this rice ID.
        return !container.parts.Any(x => x.ID == riceCooker.CurrentCookedRiceId);
    }

    /// <summary>
    /// Creates a new rice blob from cooked rice.
    /// </summary>
    /// <param name="riceCooker">The rice cooker containing cooked rice.</param>
    /// <param name="container">The container to spawn the new blob in.</param>
    private void CreateNewBlob(Sushi.RiceCooker riceCooker, Container container)
    {
        Transform spawnTransform = container.MainSpawnPoint.transform;

        Vector3 spawnPosition = spawnTransform.position + (Vector3.up * Context_BlobSpawnOffsetY);
        Quaternion spawnRotation = spawnTransform.rotation;

        Bounds containerBounds = container.LocalSpaceBounds;
        float initialQuantity = riceCooker.CurrentCookedRiceQuantity;
        // The amount is first limited to what fits in the container, then floored to whole
        // portions and capped at the portion maximum.
        float maxAllowedQuantity = BlobProductHelpers.LimitQuantityToFitInBounds(riceCooker.CurrentCookedRiceId, initialQuantity, containerBounds);

        Sushi.BlobProductSettings blobProductSettings = BlobProductHelpers.GetBlobProductSettings(riceCooker.CurrentCookedRiceId);
        float multiplicativeQuantity = BlobProductHelpers.ClampToPortionMaxQuantity(BlobProductHelpers.FloorQuantityToPortionMultiplicity(maxAllowedQuantity, blobProductSettings), blobProductSettings);
        // Only the portioned amount is taken, so the remainder stays in the cooker.
        ProductPartStats takenRiceProductPartStats = riceCooker.TakeCookedRice(multiplicativeQuantity);
        BlobProductHelpers.TryCreateRiceBlob(takenRiceProductPartStats.productID, takenRiceProductPartStats, spawnPosition, spawnRotation);
    }

    /// <summary>
    /// Transfers cooked rice to an existing rice blob in the container.
    /// </summary>
    /// <param name="riceCooker">The rice cooker containing cooked rice.</param>
    /// <param name="container">The container with existing rice blobs.</param>
    private void TransferToExistingBlob(Sushi.RiceCooker riceCooker, Container container)
    {
        int riceCookerRiceId = riceCooker.CurrentCookedRiceId;
        Sushi.BlobProductPart existingBlob = container.parts.Find(x => x.ID == riceCookerRiceId && x is Sushi.BlobProductPart) as Sushi.BlobProductPart;

        // A blob already at its maximum gets nothing, and the cooker is left unchanged.
        if (existingBlob != null && existingBlob.stats.quantity < existingBlob.Settings.MaximumGramQuantity)
        {
            float transferredQuantity = TransferToExistingBlob(existingBlob, riceCooker.CurrentCookedRiceQuantity);
            // Only the gain the blob really received is taken from the cooker, so the rice total
            // is conserved.
            riceCooker.TakeCookedRice(transferredQuantity);
        }
    }

    /// <summary>
    /// Transfers quantity to an existing blob product part, clamping the final value to the blob's portion multiplicity.
    /// </summary>
    /// <param name="blobProductPart">The blob product part that will receive quantity.</param>
    /// <param name="cookedQuantity">The quantity available to transfer.</param>
    /// <returns>The transferred quantity after blob constraints are applied.</returns>
    private float TransferToExistingBlob(Sushi.BlobProductPart blobProductPart, float cookedQuantity)
    {
        Sushi.BlobProductSettings settings = blobProductPart.Settings;
        float initialQuantity = blobProductPart.stats.quantity;
        float availableRoom = settings.MaximumGramQuantity - initialQuantity;
        float transferableQuantity = Mathf.Min(availableRoom, cookedQuantity);
        // Flooring can leave the total below the start. Example: portion 50 g, 120 g blob plus 20
        // g gives 100 g, so a negative amount is returned.
        float updatedQuantity = Sushi.BlobProductHelpers.ClampToPortionMaxQuantity(Sushi.BlobProductHelpers.FloorQuantityToPortionMultiplicity(blobProductPart.stats.quantity + transferableQuantity, settings), settings);
        blobProductPart.stats.quantity = updatedQuantity;
        blobProductPart?.Refresh();

        return updatedQuantity - initialQuantity;
    }
}
