/*
 * Hands the destination's movable to the source's launcher controller and finishes at once,
 * initializing and invoking the callback in the same call.
 */
using UnityEngine;
using LanleTix;

public class ObjectsLauncherInsertStrategy : BaseContextStrategy
{
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		var movable = this.DestData.GetComponent<IMovable>();
		this.SrcData.GetComponent<ObjectsLauncherController>().InsertMovable(movable);

		this.Initialize(true);

		callback?.Invoke();

		return this;
	}
}
