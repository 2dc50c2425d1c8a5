/*
 * Turns the source InfiniteProduct's start-adding-by-angle behaviour on or off from
 * Context_Enabled. A positive value enables it, and zero or less disables it. The context is then
 * initialized immediately.
 */
using System;
using UnityEngine;

public class InfiniteProductStartAddingByAngleStrategy : BaseContextStrategy {
	private InfiniteProduct _fluidProduct;

	public float Context_Enabled { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_Enabled = GetFloatPropertyValue(strategy, "Context_Enabled");
		// With no source object, there is nothing to configure, so the context only initializes.
		if (SrcData == null) {
			Initialize(true);
			return this;
		}
		_fluidProduct = SrcData.GetComponent<InfiniteProduct>();
		if (Context_Enabled <= 0f) {
			_fluidProduct.SetStartAddingByAngleEnabled(enabled: false);
		}
		else {
			_fluidProduct.SetStartAddingByAngleEnabled(enabled: true);
		}
		Initialize(true);
		return this;
	}
}
