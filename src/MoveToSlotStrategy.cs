/*
 * Moves a movable into a slot in one step and completes at once. One float property picks which
 * side holds the slot, and another asks for kinematic placement.
 */
using UnityEngine;

public class MoveToSlotStrategy : BaseContextStrategy
{
    public float Context_SlotIsSource { get; set; }
    public float Context_SetIsKinematic { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_SlotIsSource = GetFloatPropertyValue(strategy, "Context_SlotIsSource");
        Context_SetIsKinematic = GetFloatPropertyValue(strategy, "Context_SetIsKinematic");

        ISlot slot;
        IMovable movable;
        // Any non-zero value makes the source the slot. The kinematic flag needs a value
        // approximately equal to 1, so 2 leaves it off.
        if (Context_SlotIsSource != 0)
        {
            slot = srcData.gameObject.GetComponent<ISlot>();
            movable = destData.gameObject.GetComponent<IMovable>();
        }
        else
        {
            slot = destData.gameObject.GetComponent<ISlot>();
            movable = srcData.gameObject.GetComponent<IMovable>();
        }

        slot.TryMoveToSlot(movable, Mathf.Approximately(Context_SetIsKinematic, 1));

        strategy.Complete();
        return this;
    }
}
