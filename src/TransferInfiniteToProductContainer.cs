/*
 * Pours as much as fits from an infinite product into a sushi products container. The source is
 * opened first if needed, and both quantities are updated.
 */
using Sushi;
using UnityEngine;

public class TransferInfiniteToProductContainer : BaseContextStrategy {
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null) {
        base.ExecuteContext(srcData, destData, strategy, callback);

        var destGraph = destData.GetComponent<SushiProductsContainer>();
        var srcGraph = srcData.GetComponent<InfiniteProduct>();
        // Runs only when both components exist, the source has quantity left, and the container
        // accepts this product ID.
        if (destGraph != null && srcGraph != null && srcGraph.Quantity > 0 && destGraph.CanAddProduct(srcGraph.ID)) {
            if (!srcGraph.IsOpened) {
                srcGraph.ForceOpen();
            }
            // With a source of 10 and a container holding 5 of 8, 3 is added and the source keeps
            // 7.
            var quantityToAdd = Mathf.Min(srcGraph.Quantity, destGraph.Capacity - destGraph.Quantity);
            destGraph.AddProduct(srcGraph.ID, quantityToAdd);
            srcGraph.Quantity -= quantityToAdd;
        }

        Initialize();
        return this;
    }
}
