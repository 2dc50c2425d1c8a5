/*
 * Waits a configured time, scaled by the controller's speed multiplier, and then sets
 * IsInitialized, runs the callback and completes the strategy, all inside the delayed action.
 */
using UnityEngine;
using LanleTix;
using System;

public class DelayStrategy : BaseContextStrategy
{
    public float Context_Delay { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Example: a Context_Delay of 2 with a multiplier of 1.5 gives 3.
        Context_Delay = GetFloatPropertyValue(strategy, "Context_Delay") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
        // With unscaled time, the wait is multiplied by the current timeScale, so 3 at a timeScale
        // of 0.5 becomes 1.5.
        float delay = ContextStrategyController.Me.UseUnscaledTime ? Context_Delay * Time.timeScale : Context_Delay;

        Game.Coroutines.StartWaitForSeconds(
            () =>
            {
                IsInitialized = true;

                callback?.Invoke();

                strategy.Complete();
            },
            delay
        );

        return this;
    }
}
