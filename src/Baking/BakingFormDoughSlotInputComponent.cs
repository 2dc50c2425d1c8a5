/*
 * Turns player input on one dough slot into fill and pick actions, chosen by what the player
 * holds. With dough in hand, a click fills this slot, or, when KitchenInput.hoverRange is
 * positive, every empty slot in range that the dough can still cover, nearest first. With a
 * container in hand it picks cakes from filled slots in range, and with an empty hand it takes the
 * slot's cake. cakePickInput binds picking either to left click or to special-action buttons
 * polled each frame in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking
{
public class BakingFormDoughSlotInputComponent : MonoBehaviour
{
     /// <summary>
     /// Selects which input picks a cake: left click in OnLeftClick, or special-action buttons
     /// polled in ProcessInput.
     /// </summary>
     private enum CakePickInputType
     {
         SpecialAction,
         LeftMouseButton
     }

     [SerializeField] private BakingFormDoughSlotCollection slotCollection;
     [SerializeField] private BakingFormDoughSlot           ownerSlot;
     [SerializeField] private GameObject                    clickableColliderGameObject;
     [SerializeField] private CakePickInputType             cakePickInput;

     private BakingFormDoughSlotCollection SlotCollection              => slotCollection;
     private BakingFormDoughSlot           OwnerSlot                   => ownerSlot;
     private GameObject                    ClickableColliderGameObject => clickableColliderGameObject;

     /// <summary>
     /// Null unless the held movable is dough; this and the container property decide every branch
     /// below.
     /// </summary>
     private IRawDough  PlayerHandDough     => Player.Me.ActiveMovable as IRawDough;
     private Container PlayerHandContainer => Player.Me.ActiveContainer;

    //--------------------------------------------------------------------

    public bool IsOwnerSlotHovered => Game.KitchenServices.KitchenInput.CurrentHovered == this.OwnerSlot;

    public void OnHover(bool over, bool beforeClick, bool lookForRange, Action<bool, bool, bool> onHoverCallback)
    {
        // While the slot is attached to the movable in hand, hover is reported as off.
        if (ownerSlot.IsAttachedToMovableInHand)
        {
            onHoverCallback?.Invoke(false, false, false);
            return;
        }

        // Only a changed hover state, or the slot not being the last hovered object, gets through;
        // a repeated identical event returns without calling back.
        if (ownerSlot.IsHovered != over || Game.KitchenServices.KitchenInput.LastHovered != ownerSlot)
        {
            this.TryToSelectRangeForInteraction(over, beforeClick, lookForRange);
        }
        else
        {
            return;
        }

        onHoverCallback?.Invoke(over, beforeClick, false);
    }

    public void OnLeftClick(Action onLeftClickCallback)
    {
        if (PlayerHandDough != null)
        {
            // A range fill uses a normal one-layer take per slot. RefreshHover then rebuilds the
            // hover, and the fallback callback is skipped.
            if (Game.KitchenServices.KitchenInput.hoverRange > 0 && SlotCollection != null)
            {
                var allSlots = SlotCollection.GetDoughFillPossibleSlotsInRange<BakingFormDoughSlot>(
                    transform.position, Game.KitchenServices.KitchenInput.hoverRange, PlayerHandDough);
                allSlots.ForEach(element => { element.InteractWithDough(PlayerHandDough); });
                Game.KitchenServices.KitchenInput.RefreshHover(0);
                return;
            }
            else
            {
                // A successful single-slot fill ends the click; a refused one falls through to the
                // fallback check.
                if (ownerSlot.InteractWithDough(PlayerHandDough))
                {
                    return;
                }
            }
        }
        else if (PlayerHandContainer != null)
        {
            // There is no return here, so the fallback check below still runs after the cakes are
            // picked.
            if (this.cakePickInput == CakePickInputType.LeftMouseButton && SlotCollection != null)
            {
                var allSlots = SlotCollection.GetSlotsInRange<BakingFormDoughSlot>(
                    transform.position, Game.KitchenServices.KitchenInput.hoverRange, true,
                    false);
                Game.KitchenServices.KitchenInput.RefreshHover(0);
                Game.Coroutines.StartCoroutine(PickCakesFromSlotsCoroutine(allSlots));
            }
        }
        else if (Player.Me.ActiveMovable == null && GetMinBakePointsReached(ownerSlot) && this.cakePickInput == CakePickInputType.LeftMouseButton)
        {
            ownerSlot.PickCurrentCakeToPlayerHand();
        }

        if (!OwnerSlot.DoughInsertionBlocked)
        {
            // The fallback runs only when insertion is not blocked and the player either holds no
            // dough or the cake is already at full height.
            if (!IsPlayerHoldingDough() || ownerSlot.IsCurrentCakeOfMaximumHeight())
            {
                onLeftClickCallback?.Invoke();
            }
        }
    }

    /// <summary>
    /// Same routing as OnLeftClick, but dough fills use the maximal take, so each slot is filled to
    /// capacity.
    /// </summary>
    public void OnRightClick(Action onLeftClickCallback)
    {
        if (Game.KitchenServices.KitchenInput.hoverRange > 0 && SlotCollection != null)
        {
            if (PlayerHandDough != null || PlayerHandContainer != null)
            {
                if (PlayerHandDough != null)
                {
                    var allSlots = SlotCollection.GetDoughFillPossibleSlotsInRange<BakingFormDoughSlot>(
                        transform.position, Game.KitchenServices.KitchenInput.hoverRange, PlayerHandDough);
                    allSlots.ForEach(element => { element.InteractWithDough(PlayerHandDough, true); });
                    return;
                }
            }
        }

        if (!OwnerSlot.DoughInsertionBlocked)
        {
            if (!IsPlayerHoldingDough() || ownerSlot.IsCurrentCakeOfMaximumHeight())
            {
                onLeftClickCallback?.Invoke();
                return;
            }
        }

        // Reached only while dough is held and the cake has room, or when insertion is blocked, in
        // which case InteractWithDough returns before touching the dough.
        ownerSlot.InteractWithDough(Player.Me.ActiveMovable as IRawDough, true);
    }

    public bool CanRangeMultiSelect()
    {
        return PlayerHandDough != null || Player.Me.ActiveContainer != null;
    }

    public bool GetMinBakePointsReached(BakingFormDoughSlot slot)
    {
        _ = slot.CurrentCake.MinBakePointsReached;
        return true;
    }

    //--------------------------------------------------------------------

    protected virtual void Update()
    {
        this.ProcessUpdate();
    }

    private void ProcessUpdate()
    {
        if (this.cakePickInput == CakePickInputType.SpecialAction)
        {
            this.ProcessInput();
        }

        // The clickable collider is enabled only when a click can do something: dough in hand, a
        // cake to pick into a container, or a cake to take by hand.
        ClickableColliderGameObject?.SetActive(IsPlayerHoldingDough() || CanPickCakeToContainer() ||
                                               CanPickCakeToHand());
    }

    private void ProcessInput()
    {
        // Empty hand over a filled, hovered slot: the first special-action button takes the cake
        // to the hand.
        if (Player.Me.ActiveMovable == null && ownerSlot.CurrentCake != null && IsOwnerSlotHovered)
        {
            if (GetMinBakePointsReached(ownerSlot) && this.cakePickInput == CakePickInputType.SpecialAction && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_tltp_pstrpckup"))
            {
                ownerSlot.PickCurrentCakeToPlayerHand();
                return;
            }
        }

        // Holding a container: the pickup button collects the cakes from all filled slots in
        // range, or, with no range, only this slot's cake.
        if (PlayerHandContainer != null && IsOwnerSlotHovered && this.cakePickInput == CakePickInputType.SpecialAction && Game.Input.SpecialAction.GetButtonDown(true, "tut_pickup"))
        {
            if (Game.KitchenServices.KitchenInput.hoverRange > 0 && SlotCollection != null)
            {
                var allSlots = SlotCollection.GetSlotsInRange<BakingFormDoughSlot>(
                    transform.position, Game.KitchenServices.KitchenInput.hoverRange, true,
                    false);
                Game.Coroutines.StartCoroutine(PickCakesFromSlotsCoroutine(allSlots));
                return;
            } else if (GetMinBakePointsReached(ownerSlot))
            {
                OwnerSlot.PickCurrentCakeToContainer();
            }
        }
    }

    //--------------------------------------------------------------------

    private bool IsPlayerHoldingDough()
    {
        return PlayerHandDough != null;
    }

    private bool CanPickCakeToContainer()
    {
        return ownerSlot.CurrentCake != null && OwnerSlot.AllowPickToContainer && Player.Me.ActiveMovable is Container;
    }

    private bool CanPickCakeToHand()
    {
        return ownerSlot.CurrentCake != null && Player.Me.ActiveMovable == null;
    }

    //--------------------------------------------------------------------

    private void TryToSelectRangeForInteraction(bool over, bool beforeClick, bool lookForRange)
    {
        // On hover-in this slot must be the current hover; on hover-out it must be the last one.
        bool hoverStateValid = (over && Game.KitchenServices.KitchenInput.CurrentHovered == ownerSlot) ||
                                (!over && Game.KitchenServices.KitchenInput.LastHovered == ownerSlot);

        if (SlotCollection != null &&
            hoverStateValid &&
            Game.KitchenServices.KitchenInput.hoverRange > 0 &&
            lookForRange)
        {
            if (PlayerHandDough != null)
            {
                var rangeSlots = SlotCollection.GetDoughFillPossibleSlotsInRange<Clickable>(transform.position,
                                                            Game.KitchenServices.KitchenInput.hoverRange, PlayerHandDough);
                Game.KitchenServices.KitchenInput.hoveredRangeClickables = rangeSlots;
            }
            else if (Player.Me.ActiveContainer != null)
            {
                var rangeSlots =
                    SlotCollection.GetSlotsInRange<Clickable>(transform.position,
                                                              Game.KitchenServices.KitchenInput.hoverRange, true, false);
                Game.KitchenServices.KitchenInput.hoveredRangeClickables = rangeSlots;
            }

            // Forwarding with lookForRange false stops the other slots from starting their own
            // range selection.
            foreach (var slot in Game.KitchenServices.KitchenInput.hoveredRangeClickables)
            {
                slot.OnHover(over, beforeClick, false);
            }
        }
    }

    /// <summary>
    /// Gathers the cakes and picks them all in one call. There is no yield except the early exit,
    /// so the coroutine completes on its first step.
    /// </summary>
    private IEnumerator PickCakesFromSlotsCoroutine(List<BakingFormDoughSlot> slots)
    {
        if (slots.Count < 1)
        {
            yield break;
        }

        var movables = new List<IMovable>();
        foreach (var slot in slots)
        {
            if (GetMinBakePointsReached(slot))
            {
                movables.Add(slot.CurrentCake);
            }
        }

        ActionsManager.Me?.Pick(movables, null);
    }
}
}
