/*
 * Moves the source container's product parts into the destination's transfer handler one at a
 * time, pausing after each, then waits a final delay and closes the context. ExecuteContext
 * initializes and calls the callback before the coroutine starts, so the transfer runs after the
 * context already counts as initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanleTix;
using UnityEngine;

public class ContainerToTargetProductsTransferStrategy : BaseContextStrategy
{
    public float Context_DelayBetweenProductsTransfer { get; set; }
    public float Context_DelayAfterTransfer { get; set; }

    private Container SourceContainer { get; set; }
    private IProductPartTransferHandler TargetProductPartTransferHandler { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_DelayBetweenProductsTransfer = GetFloatPropertyValue(strategy, "Context_DelayBetweenProductsTransfer");
        Context_DelayAfterTransfer = GetFloatPropertyValue(strategy, "Context_DelayAfterTransfer");

        SourceContainer = SrcData.GetComponent<Container>();
        TargetProductPartTransferHandler = DestData.GetComponent<IProductPartTransferHandler>();

        IsInitialized = true;
        callback?.Invoke();

        StartCoroutine(ProductsTransferCoroutine());

        return this;
    }

    private IEnumerator ProductsTransferCoroutine()
    {
        // The loop walks a copy made here, so changes to SourceContainer.Parts during the transfer
        // don't change which parts are visited.
        List<ProductPart> productPartsToMove = new List<ProductPart>(SourceContainer.Parts);

        for (int i = 0; i < productPartsToMove.Count; i++)
        {
            // Rejected parts are skipped with no delay; e.g. three parts with a 0.2 s delay and
            // the second rejected wait 0.4 s in total.
            if (TargetProductPartTransferHandler.CanTransferProductPart(productPartsToMove[i]))
            {
                TargetProductPartTransferHandler.TransferProductPart(productPartsToMove[i]);
                yield return new WaitForSeconds(Context_DelayBetweenProductsTransfer);
            }
        }
        // The final wait also runs when no part was transferred.
        yield return new WaitForSeconds(Context_DelayAfterTransfer);
        ContextStrategyController.Me.CloseCurrentContext();
    }
}
