using System;

using DG.Tweening;

using UnityEngine;

using LanleTix;



/// <summary>
/// Context strategy that lets the player control the movement and roatation of an <see cref="InfiniteProduct"/>, and the addition of product parts.
/// </summary>
public class WholeInfiniteProductUseStrategy : BaseContextStrategy
{
    [ShowWhen(nameof(IsCS), null)]
    public float Context_RotateTime { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_AddRotationX { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_AddRotationY { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_AddRotationZ { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_MoveToTargetPositionTime { get; set; }

    [ShowWhen(nameof(IsCS), null)]
    public float Context_EndFillingSecondsDelay { get; set; }


    private InfiniteProduct InfiniteProduct { get; set; }

    private bool IsClosingContext { get; set; }


    /// <summary>
    /// Initializes the strategy.
    /// It rotates the infinite product to the desired rotation and sets its position to the target position.
    /// </summary>
    /// <param name="srcData">Source of the context. Contains the data of the context object used with this strategy.</param>
    /// <param name="destData">Destination of the context. Contains the data of the context object used with this strategy.</param>
    /// <param name="strategy">Strategy that was used to execute it.</param>
    /// <param name="callback">Action to execute after the strategy completes the execution.</param>
    /// <returns>The complete strategy object that executes the script.</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        CacheContextProperties(strategy);

        InfiniteProduct = SrcData.GetComponent<InfiniteProduct>();
        IsClosingContext = false;
        IsInitialized = true;

        // The callback fires before the tweens start, not when the product is in place.
        callback?.Invoke();

        MovablePhysics sourceMovablePhysics = SrcData.GetComponent<MovablePhysics>();

        Vector3 targetRotation = destData.GetStartPosition(SrcData.Type).rotation.eulerAngles;
        // Only the yaw of the start position is kept, so the extra X/Y/Z offsets apply to a level
        // orientation.
        targetRotation = new Vector3(0, targetRotation.y, 0);
        targetRotation.x += Context_AddRotationX;
        targetRotation.y += Context_AddRotationY;
        targetRotation.z += Context_AddRotationZ;

        // Adding by angle stays off while the product moves and rotates so pouring cannot start
        // mid-tween; it is turned back on once the rotation finishes.
        InfiniteProduct.SetStartAddingByAngleEnabled(false);

        InfiniteProduct?.PhysicsController?.MoveRigidbody?
            .DOMove(GetInfiniteProductTargetPosition(),
            Context_MoveToTargetPositionTime)
            .OnComplete(() =>
            {
                // Rotation waits for the move to finish, so total setup time is move time plus
                // rotate time.
                sourceMovablePhysics.MoveRigidbody.DORotate(
                    targetRotation,
                    Context_RotateTime)
                    .SetUpdate(ContextStrategyController.Me.UseUnscaledTime)
                    .OnComplete(() =>
                    {
                        InfiniteProduct.SetStartAddingByAngleEnabled(true);
                        InfiniteProduct?.StartAdd();
                    });
            });

        return this;
    }

    protected override void Update()
    {
        if (InfiniteProduct == null)
        {
            // The product can be destroyed while the context runs; closing here avoids acting on a
            // missing object.
            ContextStrategyController.Me.CloseCurrentContext();
            return;
        }

        Vector3 targetPos = GetInfiniteProductTargetPosition();
        // Pins the product over the destination every frame, overriding the DOMove once it has
        // finished.
        InfiniteProduct.PhysicsController.MoveRigidbody.MovePosition(targetPos);

        // IsClosingContext makes sure only one delayed close is scheduled once the quantity
        // reaches zero.
        if (Mathf.Approximately(InfiniteProduct.Quantity, 0) && !IsClosingContext)
        {
            IsClosingContext = true;
            Game.Coroutines.StartWaitForSeconds(
                () => { ContextStrategyController.Me.CloseCurrentContext(); },
                Context_EndFillingSecondsDelay);
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        InfiniteProduct = null;
        IsClosingContext = false;
    }

    /// <summary>
    /// Caches properties of the context, and multiplies these times by <see cref="ContextStrategyController.ContextsSpeedMutlipier"/> value.
    /// </summary>
    /// <param name="strategy">Strategy that was used to execute it.</param>
    private void CacheContextProperties(ContextStrategies strategy)
    {
        // Durations are scaled by the speed multiplier; rotation offsets are not. For example, a 2
        // second rotate with a multiplier of 0.5 takes 1 second.
        Context_RotateTime = GetFloatPropertyValue(strategy, nameof(Context_RotateTime)) * ContextStrategyController.Me.ContextsSpeedMutlipier;
        Context_AddRotationX = GetFloatPropertyValue(strategy, nameof(Context_AddRotationX));
        Context_AddRotationY = GetFloatPropertyValue(strategy, nameof(Context_AddRotationY));
        Context_AddRotationZ = GetFloatPropertyValue(strategy, nameof(Context_AddRotationZ));
        Context_MoveToTargetPositionTime = GetFloatPropertyValue(strategy, nameof(Context_MoveToTargetPositionTime)) * ContextStrategyController.Me.ContextsSpeedMutlipier;
        Context_EndFillingSecondsDelay = GetFloatPropertyValue(strategy, nameof(Context_EndFillingSecondsDelay)) * ContextStrategyController.Me.ContextsSpeedMutlipier;
    }

    /// <summary>
    /// Calculates the target position for an infinite product, using the destination position's Y value and the source's current position.
    /// </summary>
    /// <returns>The target position for the infinite product.</returns>
    private Vector3 GetInfiniteProductTargetPosition()
    {
        Vector3 infiniteProductPosition = InfiniteProduct.partSpawnPoint.position;
        // Offset that puts the part spawn point over the destination horizontally while keeping
        // its height. Spawn point (1,5,1), destination (3,0,4) gives offset (2,0,3).
        Vector3 positionOffset = DestData.transform.position.With(y: infiniteProductPosition.y) - infiniteProductPosition;
        return InfiniteProduct.transform.position + positionOffset;
    }
}
