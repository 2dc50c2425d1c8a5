/*
 * Starts or ends the action on the destination's IDyeable, chosen by a float flag from the
 * strategy, and initializes this strategy only from that action's completion callback.
 */
using System;
using Baking;
using UnityEngine;

public class BakingDyeableObjectAnimationStrategy : BaseContextStrategy
{
    public float Context_IsBeginingAction { get; set; }

    private IDyeable DyeableObject { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_IsBeginingAction = GetFloatPropertyValue(strategy, "Context_IsBeginingAction");

        DyeableObject = DestData.GetComponent<IDyeable>();

        // The flag is compared exactly, so only a value of 1 runs the beginning action; 0 or any
        // other value runs the terminating action.
        if (Context_IsBeginingAction == 1f)
        {
            DyeableObject.BeginingAction(() => { Initialize(true); });
        }
        else
        {
            DyeableObject.TerminatingAction(() => { Initialize(true); });
        }

        return this;
    }
}
