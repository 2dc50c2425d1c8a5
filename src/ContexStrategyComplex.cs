/*
 * Implements the trash actions for kitchen tools: each strategy takes a TrashSpawnPoint from the
 * source object and a tool component from the destination object. If either component is missing,
 * the strategy invokes the callback right away and asks ContextStrategyController to go back to
 * the default strategy, without completing. Otherwise it empties, releases or destroys what the
 * tool holds, or moves the tool to the trash, and then completes the Strategy. The container, fork
 * and frosting variants also close the current context and pass it the callback. The cake covering
 * and dummy baking form variants only complete.
 */
using UnityEngine;
using CS.GUI;
using Baking;

/// <summary>
/// Empties a Container into the trash and reports breakable containers to the plate counter.
/// </summary>
public class ContainerTrashStrategy : BaseContextStrategy
{
    /// <summary>
    /// Both references are reassigned on every ExecuteContext call, so they describe only the
    /// latest execution.
    /// </summary>
    private Container Container { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        // The base call runs first, before any component lookup or early return.
        base.ExecuteContext(srcData, destData, strategy, callback);

        Container = destData.GetComponent<Container>();
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        // A missing component on either side ends the execution here, and Strategy.Complete is not
        // called on this path.
        if (Container == null || TrashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        // The container is emptied before the breakability check, so a breakable container is
        // still cleared before it is reported.
        TrashSpawnPoint.ClearContainer(Container);

        // Only containers whose physics controller reports CanBreak are passed to
        // PlateCounter.ReportDestroy; other containers are just emptied.
        if (Container.PhysicsController.CanBreak)
        {
            LanleTix.TemporalSingleton<PlateCounter>.Me.ReportDestroy(Container);
        }

        Strategy.Complete();
        // On success the callback goes to CloseCurrentContext instead of being invoked here.
        LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);

        return this;
    }
}

/// <summary>
/// Sends a fork to the trash, or only the item it holds if it holds one.
/// </summary>
public class ForkTrashStrategy : BaseContextStrategy
{
    private Fork Fork { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Fork = destData.GetComponent<Fork>();
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        if (Fork == null || TrashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        if (Fork.HoldsItem())
        {
            // The held part is kept in a local so that the Move below does not read partAttached
            // after ReleaseProduct.
            IMovable attachedGraphicalObject = Fork.partAttached;

            // The held part's rigidbodies are made kinematic before the jaws open and the product
            // is released.
            Fork.partAttached.SetRigidbodiesKinematic(true, null);
            Fork.OpenJawsWithoutRotation();
            Fork.ReleaseProduct();

            LanleTix.Singleton<ActionsManager>.Me.Move(attachedGraphicalObject, TrashSpawnPoint);
        }
        else
        {
            // With nothing held, the fork itself is moved to the trash point.
            LanleTix.Singleton<ActionsManager>.Me.Move(Fork, TrashSpawnPoint);
        }

        Strategy.Complete();
        LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);

        return this;
    }
}

/// <summary>
/// Clears a cake covering tool, or trashes the player's active movable when no covering is set.
/// </summary>
public class TrashCakeCoveringStrategy : BaseContextStrategy
{
    private CakeCoveringDecorationTool CakeCoveringDecorationTool { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        CakeCoveringDecorationTool = destData.GetComponent<CakeCoveringDecorationTool>();
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        if (CakeCoveringDecorationTool == null || TrashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        // When a covering definition is present, it is cleared and nothing is moved; the trash
        // move happens only when the tool has no covering.
        if (CakeCoveringDecorationTool.CurrentCoveringDefinitionInstance != null)
        {
            CakeCoveringDecorationTool.ClearCurrentCakeCoveringDefinition();
        }
        else
        {
            LanleTix.Singleton<ActionsManager>.Me.Move(Player.Me.ActiveMovable, TrashSpawnPoint);
        }

        // This success path neither closes the context nor invokes the callback.
        Strategy.Complete();

        return this;
    }
}

public class FrostingContainerTrashStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        FrostingContainer frostingContainer = destData.GetComponent<FrostingContainer>();
        TrashSpawnPoint trashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();

        if (frostingContainer == null || trashSpawnPoint == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        // The return value of TryTrashContainer is not used, so the strategy completes whether or
        // not the container was trashed.
        frostingContainer?.TryTrashContainer(trashSpawnPoint);

        Strategy.Complete();
        LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);

        return this;
    }
}

/// <summary>
/// Destroys the cakes in a dummy baking form, or trashes the player's active movable when the form
/// has no cakes.
/// </summary>
public class TrashDummyBakingFormStartegy : BaseContextStrategy
{
    private float Context_Duration { get; set; }
    private TrashSpawnPoint TrashSpawnPoint { get; set; }
    private DummyBakingForm DummyBakingForm { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Read from the strategy's float properties on each execution.
        Context_Duration = GetFloatPropertyValue(strategy, "Context_Duration");
        TrashSpawnPoint = srcData.GetComponent<TrashSpawnPoint>();
        DummyBakingForm = destData.GetComponent<DummyBakingForm>();

        if (TrashSpawnPoint == null || DummyBakingForm == null)
        {
            callback?.Invoke();
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
            return this;
        }

        // FindCakeFilledSlot serves only as a check that at least one slot holds a cake; when one
        // does, the loop visits every slot.
        if (DummyBakingForm.BakingFormDoughSlotCollection.FindCakeFilledSlot() != null)
        {
            foreach (BakingFormDoughSlot slot in DummyBakingForm.BakingFormDoughSlotCollection.SlotCollection)
            {
                if (slot.CurrentCake != null)
                {
                    // PickCurrentCake can still return null, so the result is checked before its
                    // GameObject is destroyed.
                    Cake cake = slot.PickCurrentCake();
                    if (cake != null)
                    {
                        GameObject.Destroy(cake.gameObject);
                    }
                }
            }
        }
        else
        {
            // An empty form is not emptied; the player's active movable goes to the trash instead.
            LanleTix.Singleton<ActionsManager>.Me.Move(Player.Me.ActiveMovable, TrashSpawnPoint);
        }

        // Like the cake covering variant, this completes without closing the context or invoking
        // the callback.
        Strategy.Complete();

        return this;
    }
}
