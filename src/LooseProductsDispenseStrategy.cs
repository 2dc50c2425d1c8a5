/*
 * Dispenses loose products from a LooseProductsDispenser on the destination into the source. The
 * source can be a Container or a ToppingDecorationTool, and the Container is used when both are
 * present. Each dispense starts one frame later in a coroutine. Its completion callback completes
 * the strategy and closes the current context with the caller's callback. OnComplete stops both
 * kinds of dispensing on the dispenser.
 */
using System;
using System.Collections;
using Baking;

public class LooseProductsDispenseStrategy : BaseContextStrategy {
	private float Context_ProductSuccessiveDispenseDelay { get; set; }

	private ToppingDecorationTool ToppingDecorationTool { get; set; }

	private Container Container { get; set; }

	private LooseProductsDispenser LooseProductsDispenser { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_ProductSuccessiveDispenseDelay = GetFloatPropertyValue(strategy, "Context_ProductSuccessiveDispenseDelay");
		ToppingDecorationTool = SrcData.GetComponent<ToppingDecorationTool>();
		Container = SrcData.GetComponent<Container>();
		LooseProductsDispenser = destData.GetComponent<LooseProductsDispenser>();
		// When the dispenser, or both source components, are missing the controller returns to its
		// default strategy.
		if ((ToppingDecorationTool == null && Container == null) || LooseProductsDispenser == null) {
			// On this early path, IsInitialized stays false and no coroutine starts. The callback
			// runs before the controller switches strategies.
			callback?.Invoke();
			LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
			return this;
		}
		IsInitialized = true;
		if (Container != null) {
			// Only one coroutine starts. The else branch means a topping tool is ignored whenever
			// a container exists.
			StartCoroutine(DispenseToContainer(strategy, callback));
		}
		else if (ToppingDecorationTool != null) {
			StartCoroutine(DispenseToToppingTool(strategy, callback));
		}
		return this;
	}

	protected override void OnComplete() {
		base.OnComplete();
		// Both stop calls run whichever dispense was started.
		LooseProductsDispenser.StopDispenseToToppingTool();
		LooseProductsDispenser.StopDispenseProductInstances();
	}

	private void CompleteStrategy(ContextStrategies strategy, Action callback) {
		Strategy.Complete();
		LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(callback);
	}

	private IEnumerator DispenseToToppingTool(ContextStrategies strategy, Action callback) {
		// Yielding once delays the dispenser start to the next frame, after ExecuteContext has
		// returned.
		yield return null;
		LooseProductsDispenser.StartDispenseToToppingTool(ToppingDecorationTool, delegate {
			CompleteStrategy(strategy, callback);
		});
	}

	private IEnumerator DispenseToContainer(ContextStrategies strategy, Action callback) {
		yield return null;
		// Context_ProductSuccessiveDispenseDelay is used only on this container path.
		LooseProductsDispenser.StartDispenseProductInstances(Context_ProductSuccessiveDispenseDelay, delegate {
			CompleteStrategy(strategy, callback);
		});
	}
}
