/*
 * Leaves hologram placement using the state HologramObjectStrategy stored on HologramManager. It
 * restores the product's material, destroys the trigger detector, returns the product and its
 * bones to the Ingredient layer with solid colliders, and resets the camera point's local pose.
 * The product is then picked back up through ActionsManager, or, when ExitViaSetProduct is set,
 * attached to the destination Container with its bones kinematic. The callback runs and the
 * strategy completes.
 */
using UnityEngine;

public class ExitHologramObjectStrategy : BaseContextStrategy
{
	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy = null, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		LanleTix.TemporalSingleton<HologramManager>.Me.ProductRenderer.material = LanleTix.TemporalSingleton<HologramManager>.Me.ProductMaterial;

		srcData.gameObject.GetComponentInChildren<Collider>().isTrigger = false;
		Object.Destroy(LanleTix.TemporalSingleton<HologramManager>.Me.ProductTrigger);

		HologramObjectStrategy.SetLayerRecursively(srcData.transform, LayerMask.NameToLayer("Ingredient"));

		var corrections = srcData.GetComponent<JointCorrections>();

		Player.Me.CameraPoint.transform.localPosition = LanleTix.TemporalSingleton<HologramManager>.Me.StartCameraPosition;
		Player.Me.CameraPoint.transform.localRotation = LanleTix.TemporalSingleton<HologramManager>.Me.StartCameraRotation;

		srcData.gameObject.transform.SetParent(destData.transform);
		if (corrections != null)
		{
			foreach (var bone in corrections.Bones)
			{
				bone.GetComponentInChildren<Collider>().isTrigger = false;
				HologramObjectStrategy.SetLayerRecursively(bone.transform, LayerMask.NameToLayer("Ingredient"));
				// Moves each bone to the scene root, undoing the parenting under the root
				// rigidbody done on entry.
				bone.transform.SetParent(null);
			}
		}

		if (!LanleTix.TemporalSingleton<HologramManager>.Me.ExitViaSetProduct)
		{
			LanleTix.Singleton<ActionsManager>.Me.Pick(srcData.GetComponent<IMovable>(), null, null);

			try
			{
				srcData.gameObject.GetComponent<Rigidbody>().isKinematic = false;
			}
			catch {}
		}
		else
		{
			if (corrections != null)
			{
				foreach (var bone in corrections.BonesRigidbodies)
				{
					bone.isKinematic = true;
				}
			}

			destData.GetComponent<Container>().MovableAttached(srcData.GetComponent<IMovable>());

			// The flag is cleared so that the next exit picks the product up unless it is set
			// again.
			LanleTix.TemporalSingleton<HologramManager>.Me.ExitViaSetProduct = false;
		}

		callback?.Invoke();

		IsInitialized = true;
		strategy.Complete();

		return this;
	}
}
