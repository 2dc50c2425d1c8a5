/*
 * Applies configured gravity and kinematic settings to the source and destination rigidbodies. It
 * prefers each side's IPhysicsObject setters when that component exists. FetchData reads the four
 * properties and caches the components. SetOptions then writes the values, and the strategy
 * finishes in the same call.
 */
using System;
using UnityEngine;

public class SetRigidbodyOptionsStrategy : BaseContextStrategy
{
	public float Context_SrcUseGravity { get; set; }

	public float Context_SrcIsKinematic { get; set; }

	public float Context_DestUseGravity { get; set; }

	public float Context_DestIsKinematic { get; set; }

	private Rigidbody srcRigidbody;
	private Rigidbody destRigidbody;

	private IPhysicsObject srcPhysicsObject;
	private IPhysicsObject destPhysicsObject;

	/// <summary>
	/// The callback has no default here, unlike most strategies, and it is invoked between setting
	/// IsInitialized and calling Initialize(true).
	/// </summary>
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		FetchData(srcData, destData, strategy);

		SetOptions();

		IsInitialized = true;

		if (callback != null)
		{
			callback();
		}

		Initialize(true);

		return this;
	}

	private void FetchData(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
	{
		Context_SrcUseGravity = GetFloatPropertyValue(strategy, "Context_SrcUseGravity");
		Context_SrcIsKinematic = GetFloatPropertyValue(strategy, "Context_SrcIsKinematic");
		Context_DestUseGravity = GetFloatPropertyValue(strategy, "Context_DestUseGravity");
		Context_DestIsKinematic = GetFloatPropertyValue(strategy, "Context_DestIsKinematic");

		// Both rigidbodies are searched in children. The source IPhysicsObject is looked up on the
		// source object itself, while the destination one is searched in children.
		srcRigidbody = srcData.gameObject.GetComponentInChildren<Rigidbody>();
		srcPhysicsObject = SrcData.GetComponent<IPhysicsObject>();
		destRigidbody = destData.gameObject.GetComponentInChildren<Rigidbody>();
		destPhysicsObject = destData.gameObject.GetComponentInChildren<IPhysicsObject>();
	}

	private void SetOptions()
	{
		// If either rigidbody is missing, nothing is applied to either side, including settings
		// that only concern the other side.
		if (srcRigidbody == null || destRigidbody == null)
		{
			Debug.LogError("Context object doesn't have attached rigidbody");
			return;
		}

		// A value of -1 leaves the setting alone. Convert.ToBoolean treats 0 as false and any
		// other value, such as 0.5, as true.
		if (Context_SrcUseGravity != -1)
		{
			// When an IPhysicsObject is present, the raw rigidbody is not touched.
			if (srcPhysicsObject != null)
			{
				srcPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_SrcUseGravity));
			}
			else
			{
				srcRigidbody.useGravity = Convert.ToBoolean(Context_SrcUseGravity);
			}
		}
		if (Context_SrcIsKinematic != -1)
		{
			if (srcPhysicsObject != null)
			{
				srcPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_SrcIsKinematic));
			}
			else
			{
				srcRigidbody.isKinematic = Convert.ToBoolean(Context_SrcIsKinematic);
			}
		}
		if (Context_DestUseGravity != -1)
		{
			if (destPhysicsObject != null)
			{
				destPhysicsObject.SetUseGravity(Convert.ToBoolean(Context_DestUseGravity));
			}
			else
			{
				destRigidbody.useGravity = Convert.ToBoolean(Context_DestUseGravity);
			}
		}
		if (Context_DestIsKinematic != -1)
		{
			if (destPhysicsObject != null)
			{
				destPhysicsObject.SetIsKinematic(Convert.ToBoolean(Context_DestIsKinematic));
			}
			else
			{
				destRigidbody.isKinematic = Convert.ToBoolean(Context_DestIsKinematic);
			}
		}
	}
}
