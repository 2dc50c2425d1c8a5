/*
 * Pours batter from the source container into the destination dough dispenser. It initializes at
 * once and opens the dispenser cover. Each physics step it pulls the container horizontally toward
 * the dispenser's pour position. Each frame it closes the context once the dispenser is full or
 * the container is empty, and completion closes the cover one second later.
 */
using UnityEngine;
using DG.Tweening;
using Baking;
using LanleTix;

/// <summary>
/// 
///     Alow filling doughdispenser with batter.
/// 
/// </summary>
public class BakingDoughDispenserContainerBatterStrategy : BaseContextStrategy
{
    public float Context_TrackPourPositionSpeed { get; set; }

    private BakingDoughDispenser DoughDispenser { get; set; }
    private Container TargetContainer { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, 
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_TrackPourPositionSpeed = GetFloatPropertyValue(strategy, "Context_TrackPourPositionSpeed") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;

        TargetContainer = SrcData.GetComponent<Container>();
        DoughDispenser = DestData.GetComponent<BakingDoughDispenser>();

        IsInitialized = true;
        callback?.Invoke();

        DoughDispenser.OpenCover();
        return this;
    }
    
    protected override void Update()
    {
        // The float quantity is compared with Mathf.Approximately, so near-zero fluid counts as
        // empty.
        if(DoughDispenser.IsFull || Mathf.Approximately(TargetContainer.FluidsQuantity, 0))
        {
            LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
    }

    protected override void FixedUpdate()
    {
        var stickyWaterPosition = TargetContainer.water.LeakController.transform.position;
        // Setting the pour position's y to the leak point's y keeps the offset horizontal. For
        // example, leak (0, 1, 0) and pour (0.2, 0.5, 0.1) give an offset of (0.2, 0, 0.1).
        var dispenserPositionOffset = DoughDispenser.BatterPourPosition.position.With(y: stickyWaterPosition.y) - stickyWaterPosition;
        // In FixedUpdate, Time.deltaTime is the fixed step. With 0.02 s and speed 5, the container
        // covers 10% of the remaining offset per step.
        var newPosition = Vector3.Lerp(TargetContainer.transform.position, TargetContainer.transform.position + dispenserPositionOffset, Time.deltaTime * Context_TrackPourPositionSpeed);

        TargetContainer.PhysicsController.MoveRigidbody.MovePosition(newPosition);
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        Game.Coroutines.StartWaitForSeconds(DoughDispenser.CloseCover, 1f);
    }
}
