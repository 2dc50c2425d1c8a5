/*
 * Finds the first blob part in the source container that the destination sushi container accepts.
 * It hands that part to BlobProductHelpers for transfer.
 */
using Sushi;
using UnityEngine.Events;

public class TransferRiceBlobFromContainerToProductsContainerStrategy : BaseContextStrategy {
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null) {
        base.ExecuteContext(srcData, destData, strategy, callback);

        var sourceContainer = SrcData.GetComponent<Container>();
        var destinationSushiProductsContainer = DestData.GetComponent<SushiProductsContainer>();

        // Parts that are not blobs, or that the container refuses, are skipped.
        foreach (var productPart in sourceContainer.parts) {
            if (productPart is BlobProductPart blobProductPart
                && destinationSushiProductsContainer.CanAddProduct(productPart.ID)) {
                BlobProductHelpers.TransferToSushiProductsContainer(blobProductPart,
                    destinationSushiProductsContainer);
                // Only one blob moves per execution.
                break;
            }
        }

        Initialize();
        return this;
    }
}
