/*
 * Watches a rice cooker on the destination and closes the current context as soon as the cooker
 * reports full; it marks itself initialized straight away.
 */
using System;

using UnityEngine;

using Sushi;
using LanleTix;

[Serializable]
public class SushiRiceCookerQuantityCheckStrategy : BaseContextStrategy
{
    private RiceCooker RiceCooker { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        RiceCooker = DestData.GetComponent<RiceCooker>();

        IsInitialized = true;
        callback?.Invoke();

        return this;
    }

    /// <summary>
    /// If the destination has no RiceCooker, this check never closes the context.
    /// </summary>
    protected override void Update()
    {
        if (RiceCooker != null && RiceCooker.IsFull)
            Singleton<ContextStrategyController>.Me.CloseCurrentContext();
    }
}
