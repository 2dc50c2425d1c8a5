/*
 * Lets an automatic cutter take product parts and whole containers. When a container is dropped
 * here it is kept, and a coroutine picks each of its choppable parts onto this point, one every
 * 0.1 seconds. Any other movable goes to an available context action if one can run, otherwise to
 * the base spawn point behaviour. Because spawn is cleared after every registration, this point
 * never holds an occupant and keeps taking parts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

/// <summary>
/// A spawn point for product parts that is bound to a container. 
/// If a container is picked onto the product spawn point, it will automatically spawn all product parts and keep the container.
/// </summary>
public class AutomaticCutterProductSpawnPoint : SpawnPoint
{
    private Coroutine movingProductPartsCoroutine;
    /// <summary>
    /// One instance is reused for every yield between picks.
    /// </summary>
    protected WaitForSeconds movingMultipleProductPartsDelay = new WaitForSeconds(0.1f);

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        // Clearing spawn after the base has registered the movable leaves the point free, so the
        // next part from a container can be picked here.
        spawn = null;
    }

    public override Vector3 MoveOffset(IMovable movable)
    {
        var yOffsetValue = 0f;
        var productPart = movable as ProductPart;
        if (productPart != null)
        {
            var productPartMesh = productPart.GetProductMesh();
            if (productPartMesh != null)
            {
                // Try to approximately get half the size of the product from the mesh.
                yOffsetValue = Mathf.Max(productPartMesh.bounds.size.x, productPartMesh.bounds.size.y, productPartMesh.bounds.size.z) / 2;
            }
        }

        // Example: mesh bounds of 0.2 × 0.6 × 0.4 give an upward offset of 0.3. A movable that is
        // not a product part, or a part with no mesh, gives zero.
        return new Vector3(0, yOffsetValue, 0);
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        var container = Player.Me.ActiveMovable as Container;
        // Hover is passed on only while holding a product part or a container with at least one
        // choppable part; anything else shows no hover here.
        if (Player.Me.ActiveMovable is ProductPart || (container != null && container.GetPartsThatCanBeChopped().Count > 0))
        {
            base.OnHover(over, beforeClick, lookForRange);
        }
    }

    protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
    {
        var container = movable as Container;
        if (container != null)
        {
            // A new container stops an unfinished transfer, so parts of the earlier container that
            // were not yet picked are no longer picked.
            if (movingProductPartsCoroutine != null)
            {
                StopCoroutine(movingProductPartsCoroutine);
            }
            movingProductPartsCoroutine = StartCoroutine(MoveProductsToAutomaticCutter(container.GetPartsThatCanBeChopped(), callback));
        }
        else if (Singleton<ContextStrategyController>.Me.IsAvailableContext() && Singleton<ContextStrategyController>.Me.CanExecuteAvailableContext())
        {
            Singleton<ContextStrategyController>.Me.Execute(movable.gameObject.GetComponent<ContextObjectData>(), this.GetComponent<ContextObjectData>());
        }
        else
        {
            base.DetermineWhatToDoWithMovable(movable, callback);
        }
    }
    
    protected virtual IEnumerator MoveProductsToAutomaticCutter(List<ProductPart> productPartsInContainer, OnMoveEndCallback callback)
    {
        // The loop runs over a copy, so changes to the container's list during the picks don't
        // affect it; null entries are skipped without waiting.
        var productPartsToMove = new List<ProductPart>(productPartsInContainer);
        for (int i = 0; i < productPartsToMove.Count; i++)
        {
            if (productPartsToMove[i] != null)
            {
                Singleton<ActionsManager>.Me.Pick(productPartsToMove[i], callback, this, false, false);
                yield return movingMultipleProductPartsDelay;
            }
        }
    }
}
