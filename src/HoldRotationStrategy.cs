/*
 * Holds the source at a fixed world rotation. ExecuteContext reads Euler X, Y and Z from the
 * strategy and initializes at once, and Update rewrites the rotation every frame while the context
 * can execute, overriding other rotation.
 */
using UnityEngine;

public class HoldRotationStrategy : BaseContextStrategy
{
	public float Context_X { get; set; }
	public float Context_Y { get; set; }
	public float Context_Z { get; set; }

	private GameObject gb;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_X = GetFloatPropertyValue(strategy, "Context_X");
		Context_Y = GetFloatPropertyValue(strategy, "Context_Y");
		Context_Z = GetFloatPropertyValue(strategy, "Context_Z");
		callback?.Invoke();
		gb = srcData.gameObject;
		IsInitialized = true;
		return this;
	}

	protected override void Update()
	{
		if (!CanExecuteContext())
		{
			return;
		}
		gb.transform.rotation = Quaternion.Euler(Context_X, Context_Y, Context_Z);
	}
}
