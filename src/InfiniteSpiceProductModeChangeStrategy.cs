/*
 * Cycles the seasoning mode of an InfiniteSpiceProduct on the source. On entry, it can advance to
 * the next mode once when Context_OnEnterSwitchToNextMode is positive. After that, each press of
 * the special action advances it again while seasoning modes are enabled. Initialization and the
 * callback happen immediately, without waiting for any tween.
 */
using System;

public class InfiniteSpiceProductModeChangeStrategy : BaseContextStrategy {
	public float Context_OnEnterSwitchToNextMode { get; set; }

	public float Context_OnExitSwitchToDefaultMode { get; set; }

	private InfiniteSpiceProduct InfiniteSpiceProduct { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_OnExitSwitchToDefaultMode = GetFloatPropertyValue(strategy, "Context_OnExitSwitchToDefaultMode");
		Context_OnEnterSwitchToNextMode = GetFloatPropertyValue(strategy, "Context_OnEnterSwitchToNextMode");
		// A null source gives a null product. Every later use is guarded, so the context then does
		// nothing.
		InfiniteSpiceProduct infiniteSpiceProduct = SrcData?.GetComponent<InfiniteSpiceProduct>();
		InfiniteSpiceProduct = infiniteSpiceProduct;
		if (Context_OnEnterSwitchToNextMode > 0f) {
			InfiniteSpiceProduct?.SwitchToNextSeasoningMode();
		}
		IsInitialized = true;
		callback?.Invoke();
		return this;
	}

	protected override void Update() {
		// The hint key comes from the product itself, so the prompt follows the current mode.
		if (CanExecuteContext() && !(InfiniteSpiceProduct == null) && InfiniteSpiceProduct.IsSeasoningModesEnabled && Game.Input.SpecialAction.GetButtonDown(true, InfiniteSpiceProduct.GetNextSeasoningModeHintLocalizationKey())) {
			InfiniteSpiceProduct.SwitchToNextSeasoningMode();
		}
	}

	protected override void OnComplete() {
		base.OnComplete();
		// The reference is cleared after base completion, so Update finds no product afterwards.
		InfiniteSpiceProduct = null;
	}
}
