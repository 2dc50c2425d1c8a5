/*
 * Changes the layers of the source and destination through their MovableBackup components, with an
 * option to also force every mesh renderer's object back to layer 0. ExecuteContext fetches all
 * properties, runs the callback, applies both sides through SetLayer and completes the strategy in
 * one call.
 */
using System;
using UnityEngine;

public class SetLayerViaMovableBackupStrategy : BaseContextStrategy
{
	public float Context_srcIDlayer { get; set; }

	public float Context_srcRevertChildren { get; set; }

	public float Context_destIDlayer { get; set; }

	public float Context_destRevertChildren { get; set; }

	public float Context_setDefaultLayerToRenderers { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		FetchVariables(strategy);

		if (callback != null)
		{
			callback();
		}

		IsInitialized = true;

		// A layer id of -1 skips that side. The children flag is true only when the value
		// truncates to exactly 1, so 1.7 counts and 2 does not.
		SetLayer(Context_srcIDlayer != -1, (int)Context_srcRevertChildren == 1, srcData, Context_destIDlayer != -1, (int)Context_destRevertChildren == 1, destData);

		strategy.Complete();

		return this;
	}

	private void FetchVariables(ContextStrategies strategy)
	{
		Context_srcIDlayer = GetFloatPropertyValue(strategy, "Context_srcIDlayer");
		Context_destIDlayer = GetFloatPropertyValue(strategy, "Context_destIDlayer");
		Context_srcRevertChildren = GetFloatPropertyValue(strategy, "Context_srcRevertChildren");
		Context_destRevertChildren = GetFloatPropertyValue(strategy, "Context_destRevertChildren");
		Context_setDefaultLayerToRenderers = GetFloatPropertyValue(strategy, "Context_setDefaultLayerToRenderers");
	}

	/// <summary>
	/// Each side is handled only when its flag is set and its data is non-null, and it expects a
	/// MovableBackup component on that object.
	/// </summary>
	private void SetLayer(bool src, bool srcChildren, ContextObjectData srcCOD, bool dest, bool destChildren, ContextObjectData destCOD)
	{
		if (src && srcCOD != null)
		{
			srcCOD.GetComponent<MovableBackup>().SetLayer((int)Context_srcIDlayer, null, srcChildren);
			// Renderers are reset only for values above 1, so a setting of 1 does nothing here.
			// The reset runs after MovableBackup.SetLayer, so layer 0 overrides it on every mesh
			// renderer's object in the hierarchy.
			if (Context_setDefaultLayerToRenderers > 1)
			{
				MeshRenderer[] components = srcCOD.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < components.Length; i++)
				{
					components[i].gameObject.layer = 0;
				}
			}
		}

		if (dest && destCOD != null)
		{
			destCOD.GetComponent<MovableBackup>().SetLayer((int)Context_destIDlayer, null, destChildren);
			if (Context_setDefaultLayerToRenderers > 1)
			{
				MeshRenderer[] components = destCOD.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < components.Length; i++)
				{
					components[i].gameObject.layer = 0;
				}
			}
		}
	}
}
