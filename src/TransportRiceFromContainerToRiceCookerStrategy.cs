/*
 * While active, catches loose product parts detached from the source container. Each one is
 * stopped and placed above the rice cooker. Successive parts use the next offset from
 * PositionMultipliers, so the drops spread out. ExecuteContext subscribes to the container's
 * detach event and OnDestroy removes that subscription.
 */
using System;
using UnityEngine;
using Sushi;
using LanleTix;

public class TransportRiceFromContainerToRiceCookerStrategy : BaseContextStrategy {

    /// <summary>
    /// Each entry scales the cooker's bounds extents, giving a center, edge and diagonal pattern. A
    /// y of 2 puts a part twice the half-height above the cooker's position. Extents (0.4, 0.3,
    /// 0.4) with (0.25, 2, -0.25) give an offset of (0.1, 0.6, -0.1).
    /// </summary>
    private static readonly Vector3[] PositionMultipliers = new Vector3[]
    {
        new Vector3(0f, 2f, .00f),
        new Vector3(0f, 2f, .25f),
        new Vector3(0f, 2f, -.25f),
        new Vector3(.25f, 2f, .00f),
        new Vector3(-.25f, 2f, .00f),
        new Vector3(.25f, 2f, .25f),
        new Vector3(-.25f, 2f, .25f),
        new Vector3(.25f, 2f, -.25f),
        new Vector3(-.25f, 2f, -.25f),
        new Vector3(1f/3f, 2f, 1f/3f),
        new Vector3(-1f/3f, 2f, 1f/3f),
        new Vector3(1f/3f, 2f, -1f/3f),
        new Vector3(-1f/3f, 2f, -1f/3f)
    };

    RiceCooker RiceCooker { get; set; }
    Container Container { get; set; }
    private Vector3 DropdownPoint { get; set; }
    /// <summary>
    /// Index of the next offset. It is reset on each execution.
    /// </summary>
    private int currentMultiplierIndex = 0;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        RiceCooker = DestData.GetComponent<RiceCooker>();
        Container = SrcData.GetComponent<Container>();
        DropdownPoint = RiceCooker.GetComponent<Transform>().position;
        currentMultiplierIndex = 0;

        Initialize();
        Container.MovableDetachedEvent += OnMovableDetachedEvent;

        // The callback is invoked at once, while the detach handler stays subscribed.
        callback?.Invoke();
        return this;
    }

    private void OnMovableDetachedEvent(IMovable detachedMovable)
    {
        // Detached items without the loose-part component are left alone.
        if ( detachedMovable.gameObject.GetComponent<ProductPartLooseComponent>() == null )
            return;

        // Clearing the velocity makes the part fall from rest at its new spot.
        detachedMovable.PhysicsController.MoveRigidbody.velocity = Vector3.zero;

        var ricecookerSize = RiceCooker.Renderer.bounds.extents;
        var positionMultiplier = PositionMultipliers[currentMultiplierIndex];
        ricecookerSize = Vector3.Scale(ricecookerSize, positionMultiplier);
        detachedMovable.gameObject.transform.position = DropdownPoint + ricecookerSize;

        // Advances the index with IncrementIndexLooped so the next part uses the next offset.
        PositionMultipliers.IncrementIndexLooped(ref currentMultiplierIndex);
    }

    protected override void OnDestroy()
    {
        // Unsubscribes so the container stops calling into this destroyed strategy.
        Container.MovableDetachedEvent -= OnMovableDetachedEvent;
        base.OnDestroy();
    }
}
