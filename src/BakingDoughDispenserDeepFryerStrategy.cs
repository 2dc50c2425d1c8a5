/*
 * Drives the dough dispenser over a deep-fryer basket's dough slots. Each frame Update runs three
 * steps in order: slot switch, cake production, then the exit check. Slot switch tweens the
 * dispenser above the basket's next empty slot, and a left click produces a cake that is moved
 * into that slot. The context closes when the dispenser can't produce, no slot is chosen, the
 * cover is closed or the basket is down. IsMovingBetweenSlots and IsFillingDoughSlot keep moves
 * and productions from overlapping.
 */
using UnityEngine;
using DG.Tweening;
using Baking;
using LanleTix;
using System;
using Spawnpoints;

#pragma warning disable 0618
#pragma warning disable 0109

/// <summary>
/// 
///     Allow to handle deepfryer basket with dough dispenser.
/// 
///     Can go between basket dough slots and fill them with cakes.
/// 
///     -> Cake produced by BakingDoughDispenser is moved to the current dough slot.
/// 
/// </summary>
public class BakingDoughDispenserDeepFryerStrategy : BaseContextStrategy
{

    public float Context_ChangeTime { get; set; }
    public float Context_DispenserUpwardPositionOffset { get; set; }
    public float Context_DispenseMovementSpeed { get; set; }

    private BakingDoughDispenser DoughDispenser { get; set; }
    private BakingDeepFryerBasket DeepFryerBasket { get; set; }

    private BakingFormDoughSlot CurrentDoughSlot { get; set; } = null;
    private bool IsFillingDoughSlot { get; set; } = false;
    private bool IsMovingBetweenSlots { get; set; } = false;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, 
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Read from the "Context_LockTime" key and scaled by the speed multiplier. The two values
        // below are read by their own names and are not scaled.
        Context_ChangeTime = GetFloatPropertyValue(strategy, "Context_LockTime") * Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
        Context_DispenserUpwardPositionOffset = GetFloatPropertyValue(strategy, nameof(Context_DispenserUpwardPositionOffset));
        Context_DispenseMovementSpeed = GetFloatPropertyValue(strategy, nameof(Context_DispenseMovementSpeed));

        DoughDispenser = SrcData.GetComponent<BakingDoughDispenser>();
        DeepFryerBasket = DestData.GetComponent<BakingDeepFryerBasket>();

        // Initializes immediately; all later work is driven by Update.
        IsInitialized = true;
        callback?.Invoke();

        return this;
    }

    protected override void Update()
    {
        // Update does nothing until CanExecuteContext returns true.
        if (!CanExecuteContext())
        {
            return;
        }

        HandleStrategyDoughSlotSwitch();
        HandleStrategyCakeProduce();
        // Exit runs after the switch in the same frame. When no empty slot remains, the switch
        // sets CurrentDoughSlot to null and this check then closes the context.
        HandleStrategyExit();
    }

    private void HandleStrategyExit()
    {
        if (!DoughDispenser.CanProduceCake() || CurrentDoughSlot == null 
            || !DeepFryerBasket.IsCoverOpened || !DeepFryerBasket.IsBasketUp)
        {
            LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
        }
    }

    private void HandleStrategyDoughSlotSwitch()
    {
        if (!DoughDispenser.CanProduceCake() || IsMovingBetweenSlots 
            || !DeepFryerBasket.IsCoverOpened || !DeepFryerBasket.IsBasketUp)
        {
            return;
        }

        // The basket is asked for its slot again whenever the current one may be stale. Once a
        // cake fills a slot, that slot is no longer returned, so the dispenser moves on to the
        // next.
        if (CurrentDoughSlot == null || CurrentDoughSlot != DeepFryerBasket.GetEmptyFillAvailableDoughSlot())
        {
            CurrentDoughSlot = DeepFryerBasket.GetEmptyFillAvailableDoughSlot();
            // A null slot makes MoveDispenserToDoughSlot return at once, leaving the exit check to
            // close the context.
            MoveDispenserToDoughSlot(CurrentDoughSlot);
        }
    }

    private void HandleStrategyCakeProduce()
    {
        if (IsMovingBetweenSlots)
        {
            return;
        }

        // A click starts production only while no cake is on its way and a slot is chosen.
        // IsFillingDoughSlot clears only after the cake is set into its slot.
        if (!IsFillingDoughSlot && CurrentDoughSlot != null && Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_dispensedgh"))
        {
            IsFillingDoughSlot = true;
            DoughDispenser.ProduceCake(producedCake =>
            {
                // The slot is captured when the cake is produced. The cake then lands in that slot
                // even if the switch step changes CurrentDoughSlot during the move.
                var lastDoughSlot = CurrentDoughSlot;

                var newSpawnPoint = CreateSpawnPoint(lastDoughSlot.CakeSpawnPosition);

                LanleTix.Singleton<ActionsManager>.Me.Move(producedCake, newSpawnPoint, () =>
                {
                    lastDoughSlot.SetCake(producedCake);
                    IsFillingDoughSlot = false;
                });
            });
        }
    }

    private void MoveDispenserToDoughSlot(BakingFormDoughSlot doughSlot)
    {
        if (IsMovingBetweenSlots || doughSlot == null 
            || !DeepFryerBasket.IsCoverOpened || !DeepFryerBasket.IsBasketUp)
        {
            return;
        }

        IsMovingBetweenSlots = true;

        // The target is above the slot by the upward offset, and the duration scales with
        // distance. For example, 0.3 m at 0.6 m/s gives a 0.5 s move.
        Vector3 toTargetPosition = doughSlot.transform.position + Vector3.up * Context_DispenserUpwardPositionOffset;

        var calculatedDuration = Vector3.Distance(toTargetPosition, DoughDispenser.transform.position) / Context_DispenseMovementSpeed;

        // Uses the currently locked stand, so a stand must be locked while this strategy runs.
        Stand.LockedStand.LerpDof(doughSlot.transform, 32f, 0.25f);

        // Slot switches and clicks stay blocked until this tween completes.
        DoughDispenser.transform.DOMove(toTargetPosition, calculatedDuration).OnComplete(() =>
        {
            IsMovingBetweenSlots = false;
        });
    }

    private SpawnPoint CreateSpawnPoint(Transform positionSetup)
    {
        return CreateSpawnPoint(positionSetup.position, positionSetup.rotation);
    }

    /// <summary>
    /// Creates a new GameObject per call carrying a TemporarySpawnpoint at the given pose that
    /// accepts any destination.
    /// </summary>
    private SpawnPoint CreateSpawnPoint(Vector3 position, Quaternion rotation)
    {
        var go = new GameObject
        {
            transform =
            {
                position = position,
                rotation = rotation,
            }
        };

        var spawnPoint = go.AddComponent<TemporarySpawnpoint>();
        spawnPoint.movableDestinations = new System.Collections.Generic.List<MovableDestination> { MovableDestination.Any };

        return spawnPoint;
    }
}
