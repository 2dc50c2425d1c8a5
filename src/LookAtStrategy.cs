/*
 * Turns the source to face the main camera over a time scaled by the controller's speed
 * multiplier. AxisConstraint.Y limits the turn to the Y axis. When the tween ends, the callback
 * runs and the strategy completes.
 */
using System;
using DG.Tweening;

public class LookAtStrategy : BaseContextStrategy {
	public float Context_Time { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_Time = GetFloatPropertyValue(strategy, "Context_Time") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		// IsInitialized is set before the tween starts, unlike strategies that wait for their
		// motion to finish.
		IsInitialized = true;
		srcData.transform.DOLookAt(UnityEngine.Camera.main.transform.position, Context_Time, AxisConstraint.Y).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime).OnComplete(delegate
		{
			callback?.Invoke();
			strategy.Complete();
		});
		return this;
	}
}
