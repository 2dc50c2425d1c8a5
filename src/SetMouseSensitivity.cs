/*
 * Multiplies the kitchen input's mouse sensitivity by a configured factor and completes
 * immediately.
 */
using System;
using UnityEngine;

public class SetMouseSensitivity : BaseContextStrategy
{
	public float Context_SensitivityMultipler { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
		ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_SensitivityMultipler = GetFloatPropertyValue(strategy, "Context_SensitivityMultipler");

		if (callback != null)
		{
			callback();
		}

		IsInitialized = true;

		// The factor compounds with each run: 0.5 applied twice leaves a quarter of the
		// sensitivity, and 0 leaves a value that no later multiplication can raise.
		Game.KitchenServices.KitchenInput.mouseSensitivity *= Context_SensitivityMultipler;

		strategy.Complete();

		return this;
	}
}
