/*
 * Attaches a product to a skewer, with Context_SkewerIsInHand deciding which side is which. The
 * Attach coroutine finds the Skewer and, for grill skewers, may open a can and spawn a part from
 * it. It then either swaps the part for a clone in its next form or attaches every product part in
 * hover range. Each path hands onComplete on, either directly or to the skewer's attach call. That
 * completion runs the external callback, sets IsInitialized and completes the strategy, so
 * initialization waits for the attachment.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LanleTix;

#pragma warning disable CS0618 // Type or member is obsolete

/// <summary>
/// 
/// Class that handle basic attachment to skewer with no extra context mechanics.
/// 
/// </summary>
public class AttachToSkewerStrategy : BaseContextStrategy {

    public float Context_SkewerIsInHand { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, 
        ContextStrategies strategy, System.Action callback = null) {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_SkewerIsInHand = GetFloatPropertyValue(strategy, "Context_SkewerIsInHand");

        // An exact float comparison. The value 1 means the source is the skewer and the
        // destination is the product. Any other value, including 0, swaps the roles.
        GameObject productGB = Context_SkewerIsInHand == 1 ? destData.gameObject : srcData.gameObject; 
        GameObject skewerGB = Context_SkewerIsInHand == 1 ? srcData.gameObject : destData.gameObject;

        StartCoroutine(Attach(productGB, skewerGB, () => {

            if(callback != null)
                callback();
            
            IsInitialized = true;
            strategy.Complete();
        }));

        return this;
    }

    private IEnumerator Attach(GameObject productGB, GameObject skewerGB, System.Action onComplete) {
        var skewer = skewerGB.GetComponentInChildren<Skewer>();
        if(skewer != null) {

            var product = productGB.GetComponentInChildren<ProductPart>();
            var cannedProduct = productGB.GetComponentInChildren<CannedProduct>();

            // Cans are only handled for grill-type skewers; other skewers use whatever ProductPart
            // is found in the children.
            if(cannedProduct != null && skewer.Type == Skewer.skewerType.grill) {
                // The can is opened only while the skewer holds nothing. The coroutine then yields
                // one frame at a time until the can reports it is opened.
                if(!cannedProduct.IsOpened && skewer.AttachedProducts.Count == 0) {
                    cannedProduct.OpenCan();
                    while(!cannedProduct.IsOpened) { 
                        yield return null;
                    }
                }
                // A part is spawned from the can only for an empty skewer and a non-empty can.
                // Otherwise product stays the child ProductPart found above, which may be null.
                if(!cannedProduct.IsEmpty && skewer.AttachedProducts.Count == 0)
                    product = cannedProduct.SpawnProductPart(); 
            }

            // A missing product, or one whose ID is in BlockedProducts, ends the attempt with only
            // onComplete.
            if(product == null || skewer.BlockedProducts.Contains(product.ID)) {
                onComplete?.Invoke();
                yield break;
            }

            if(skewer.Type == Skewer.skewerType.grill) {
                // A NextProductPartFormId of -1 means no next form. Any other id replaces the
                // canned part with a clone in that form, which is attached alone instead of the
                // multi-attach.
                if(product is CannedProductPart cannedProductPart && cannedProductPart.NextProductPartFormId != -1) {
                    SpawnNextProductPartForm(cannedProductPart.NextProductPartFormId, product, skewer, onComplete, true);
                    yield break;
                }
            }

            MultiAttachProducts(product, skewer, onComplete);
        } else
            onComplete?.Invoke();
    }

    /// <summary>
    /// Gathers every movable within the input's hover range of the hovered part and keeps only the
    /// ProductParts. It passes them to the skewer in one call, which receives onComplete.
    /// </summary>
    private void MultiAttachProducts(ProductPart hoveredProductPart, Skewer skewer, System.Action onComplete)
    {
        var input = Game.KitchenServices.KitchenInput;

        var movablesInRange = hoveredProductPart.GetMovablesInRange(hoveredProductPart, input.hoverRange, input.HoverAllTypes);

        // only attach stuff that was in a range of the initial product
        if (!movablesInRange.Contains(hoveredProductPart))
            movablesInRange.Insert(0, hoveredProductPart);

        var productParts = new List<ProductPart>();
        for(int i = 0; i < movablesInRange.Count; i++) {
            if(movablesInRange[i] is ProductPart productPart) 
                productParts.Add(productPart);
        }

        skewer.AttachProductParts(productParts, onComplete);
    }

    /// <summary>
    /// Clones the part in the new form and optionally moves the clone to the InMove layer. It hides
    /// the old part at once but destroys it only after the skewer finishes attaching the clone and
    /// onComplete has run.
    /// </summary>
    private void SpawnNextProductPartForm(int productPartId, ProductPart oldProductPart, Skewer skewer, System.Action onComplete, bool shouldSetInMoveLayer = false)
    {
        var newProduct = oldProductPart.CloneWithNewForm(productPartId);

        MovableBackup movableBackup = newProduct.GetComponent<MovableBackup>();
        if (shouldSetInMoveLayer && !movableBackup.IsNull())
        {
            movableBackup.SetLayer(LayerMask.NameToLayer("InMove"));
        }

        oldProductPart.gameObject.SetActive(false);

        skewer.AttachProductPart(newProduct, () => {
            onComplete?.Invoke();
            Destroy(oldProductPart.gameObject);
        });
    }
}
