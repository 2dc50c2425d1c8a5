/*
 * Sets the layer of the source and destination game objects to the configured ids, then completes
 * immediately. The callback runs before the layers change.
 */
using System;
using UnityEngine;

public class SetLayerStrategy : BaseContextStrategy
{
	public float Context_srcIDlayer { get; set; }

	public float Context_destIDlayer { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_srcIDlayer = GetFloatPropertyValue(strategy, "Context_srcIDlayer");
		Context_destIDlayer = GetFloatPropertyValue(strategy, "Context_destIDlayer");

		if (callback != null)
		{
			callback();
		}

		IsInitialized = true;

		// A value of -1 leaves that side's layer as it is. Any other value is truncated to an int,
		// so 8.0 sets layer 8. Only the root object changes, not its children.
		if (Context_srcIDlayer != -1)
		{
            srcData.gameObject.layer = (int)Context_srcIDlayer;
		}
		if (Context_destIDlayer != -1)
		{
            destData.gameObject.layer = (int)Context_destIDlayer;
		}

		strategy.Complete();

		return this;
	}
}
