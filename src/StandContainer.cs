/*
 * A container that also tracks product parts resting inside its trigger without being attached,
 * and reports them together with its own movables. A part is added a frame after it enters and
 * removed when it exits. It is also taken off this loose list once it is properly attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class StandContainer : Container
{
    private List<ProductPart> productParts = new List<ProductPart>();
    
    protected override void _MovablesRecursive(List<IMovable> list)
    {
        base._MovablesRecursive(list);

        // Appends loose parts that are not already listed, so the result holds no duplicates from
        // this list.
        foreach (ProductPart part in productParts)
        {
            if (!list.Contains(part))
                list.Add(part);
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (IsValidCollider(other))
        {
            StartCoroutine(TryAddProductPart(other));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (IsValidCollider(other))
        {
            var productPart = MovableBackup.TryGetComponent<ProductPart>(other.gameObject, true);

            productParts.Remove(productPart);
        }
    }
    
    private bool IsValidCollider(Collider other)
    {
        // Colliders on the PredictCollision layer are ignored on both enter and exit.
        return !(other.gameObject.layer == LayerMask.NameToLayer("PredictCollision"));
    }
    
    private IEnumerator TryAddProductPart(Collider other)
    {
        // Waiting a frame lets the collider be destroyed or its part be attached first; both cases
        // are then skipped.
        yield return null;
        if (other.IsNull())
        {
            yield break;
        }
        var productPart = MovableBackup.TryGetComponent<ProductPart>(other.gameObject, true);

        if (!productPart.IsNull())
        {
            if (!productParts.Contains(productPart) && !parts.Contains(productPart))
                productParts.Add(productPart);
        }
    }

    protected override bool PartAttached(ProductPart productPart)
    {
        // Removing the part from the loose list first means it is counted only once, as an
        // attached part.
        productParts.Remove(productPart);
        return base.PartAttached(productPart);
    }
}
