/*
 * Picks the destination's movable through ActionsManager when the player's hands are empty or a
 * container is held. When a container is held, the hover range is positive and the target is
 * Clickable, it picks every movable in range at once and refreshes the hover. Products are
 * ignored.
 */
using UnityEngine;
using LanleTix;
using System;

public class PickStrategy : BaseContextStrategy
{
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy = null, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Pick(destData);

        return this;
    }

    void Pick(ContextObjectData objData)
    {
        if (objData == null)
        {
            return;
        }

        if (objData.GetComponent<Product>() != null)
        {
            return;
        }

        IMovable movable = objData.gameObject.GetComponent<IMovable>();

        if (movable == null)
        {
            Debug.Log("Object to pick is null or not a movable object.", objData.gameObject);
            return;
        }

        IMovable activeMovable = Player.Me.ActiveMovable;
        Container activeContainer = Player.Me.ActiveContainer;

        var hoverProperties = Game.KitchenServices.KitchenInput;

        // The outer and inner conditions check the same cases, because activeMovable was read from
        // Player.Me.ActiveMovable.
        if (ActionsManager.Me != null && (Player.Me.ActiveMovable == null || activeContainer != null))
        {
            if (activeMovable == null || activeContainer != null)
            {
                // With empty hands, a single pick happens whatever the hover range is.
                if (hoverProperties.hoverRange <= 0 || activeContainer == null)
                {
                    ActionsManager.Me.Pick(movable);
                    return;
                }

                if (hoverProperties.hoverRange > 0)
                {
                    Clickable movableClickable = movable as Clickable;
                    if (movableClickable != null)
                    {
                        var movablesInRange = movableClickable.GetMovablesInRange(movable, hoverProperties.hoverRange, hoverProperties.HoverAllTypes);

                        ActionsManager.Me.Pick(movablesInRange, null);
                        Game.KitchenServices.KitchenInput.RefreshHover();
                        return;
                    }
                }

                // A target that is not Clickable, with a container held and a positive range,
                // falls through to a single pick.
                if (hoverProperties.hoverRange > 0)
                {
                    ActionsManager.Me.Pick(movable);
                }
            }
        }
    }
}
