/*
 * Moves the source product into the wasabi grater. The grater's physics is switched off and the
 * product is moved to the grater's spawn point. On arrival, the grater's context controller
 * begins, the product's physics is switched off, and its object is hidden.
 */
using Sushi;
using UnityEngine;
using LanleTix;

public class EnterGrateWasabiStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        
        IMovable srcMovable = srcData.GetComponent<IMovable>();

        StartMovementToGrater(destData.GetComponent<WasabiGrater>(), srcMovable);
        // Initialize(false) comes first. Initialize(true) follows from the move callback once the
        // product has arrived.
        Initialize(false);

        return this;
    }

    private void StartMovementToGrater(WasabiGrater wasabiGrater, IMovable movable)
    {
        DeactivateMovablePhysics(wasabiGrater);
        Singleton<ActionsManager>.Me.Move(movable, wasabiGrater.ContextController.ProductMoveSpawnPoint,
            () =>
            {
                wasabiGrater.ContextController.Begin();
                DeactivateMovablePhysics(movable);
                movable.gameObject.SetActive(false);
                Initialize(true);
            }, null, 100f);
    }

    private void DeactivateMovablePhysics(IMovable movable)
    {
        movable.PhysicsController.MoveRigidbody.IsKinematicExtended(true);
        movable.PhysicsController.MoveRigidbody.detectCollisions = false;
    }
}
