/*
 * Turns the sight indicator on a SightController in the source's hierarchy on or off and sets
 * whether it ignores its angle check. It then runs the callback and completes. With no controller
 * found, only the callback and completion happen.
 */
using System;
using LanleTix;

public class SightIndicatorStrategy : BaseContextStrategy
{
	public float Context_ShowIndicator { get; set; }
	public float Context_IgnoreAngleCheck { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy,
		Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_ShowIndicator = GetFloatPropertyValue(strategy, "Context_ShowIndicator");
		Context_IgnoreAngleCheck = GetFloatPropertyValue(strategy, "Context_IgnoreAngleCheck");

		SightController compoenent = srcData.gameObject.GetComponentInChildren<SightController>();

		if (!compoenent.IsNull())
		{
			// Only a value of exactly 1 enables the sight; any other value, including -1, disables
			// it.
			if (Context_ShowIndicator == 1)
			{
				compoenent.EnableSight();
			}
			else
			{
				compoenent.DisableSight();
			}

            // The angle check is ignored only when the value is exactly 1.
            compoenent.SetIgnoreAngleCheck(Context_IgnoreAngleCheck == 1);
		}

		if (callback != null)
		{
			callback();
		}

		strategy.Complete();

		return this;
	}
}
