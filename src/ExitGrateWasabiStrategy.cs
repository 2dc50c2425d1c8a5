/*
 * Ends the grater's context and then takes one of two paths. If wasabi was grated, the product at
 * the spawn point is unregistered and destroyed, and the grater's physics is restored. Otherwise
 * the hidden product is shown again, the grater is cleared and the product is picked up, with
 * physics restored for both once the pick finishes.
 */
using Sushi;
using UnityEngine;
using LanleTix;

public class ExitGrateWasabiStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        WasabiGrater wasabiGrater = destData.GetComponent<WasabiGrater>();
        wasabiGrater.ContextController.End();

        if (wasabiGrater.ContainsGratedWasabi)
        {
            ExecuteWasabiGrated(wasabiGrater);
        }
        else
        {
            ExecuteWasabiNotGrated(wasabiGrater, srcData.GetComponent<IMovable>());
        }

        return this;
    }

    private void ExecuteWasabiGrated(WasabiGrater wasabiGrater)
    {
        Object.Destroy(wasabiGrater.ContextController.ProductMoveSpawnPoint.UnregisterMovable().gameObject);
        ActivateObjectPhysics(wasabiGrater);
        // This path initializes as finished at once, while the other path waits for the pick
        // callback.
        Initialize(true);
    }

    private void ExecuteWasabiNotGrated(WasabiGrater wasabiGrater, IMovable gratedProduct)
    {
        PickupMovable(wasabiGrater, gratedProduct);
    }

    private void PickupMovable(WasabiGrater wasabiGrater, IMovable movableToPickup)
    {
        movableToPickup.gameObject.SetActive(true);
        wasabiGrater.Clear();
        
        Singleton<ActionsManager>.Me.Pick(movableToPickup,
            () =>
            {
                ActivateObjectPhysics(wasabiGrater);
                ActivateObjectPhysics(movableToPickup);
                Initialize(true);
            }, null, true, false);
    }

    /// <summary>
    /// Also turns gravity on, which the entering strategy does not change.
    /// </summary>
    private void ActivateObjectPhysics(IMovable movable)
    {
        movable.PhysicsController.MoveRigidbody.IsKinematicExtended(false);
        movable.PhysicsController.MoveRigidbody.detectCollisions = true;
        movable.PhysicsController.MoveRigidbody.useGravity = true;
    }
}
