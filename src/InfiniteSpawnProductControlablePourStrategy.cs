/*
 * Extends the controllable pour for products that also carry an InfiniteSpawnProduct. While the
 * context is open, partial-quantity spawning is allowed, and OnComplete turns it off again. A pour
 * passes no completion callback to StartAddAmount. Instead, a coroutine polls AddingStart each
 * frame and starts the delayed return tilt once adding ends.
 */
using System;
using System.Collections;

public class InfiniteSpawnProductControlablePourStrategy : InfiniteProductControlablePourStrategy {
	private InfiniteSpawnProduct InfiniteSpawnProduct { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		// This runs after the base setup, so the parent has already started its initial rotation.
		InfiniteSpawnProduct = SrcData.GetComponent<InfiniteSpawnProduct>();
		if (InfiniteSpawnProduct != null) {
			InfiniteSpawnProduct.AllowSpawnPartialQuantityProduct = true;
		}
		return this;
	}

	/// <summary>
	/// base.OnComplete is called here, so the per-sphere quantity restore in the parent also
	/// runs for this variant.
	/// </summary>
	protected override void OnComplete() {
		if (InfiniteSpawnProduct != null) {
			InfiniteSpawnProduct.AllowSpawnPartialQuantityProduct = false;
		}
		InfiniteSpawnProduct = null;
		base.OnComplete();
	}

	protected override void TryPour() {
		IsPerformingAction = true;
		RequestRotateToPourSetup(delegate {
			if (!InfiniteProduct.AddingStart) {
				float pourQuantity = GetPourQuantity();
				UpdateQuantityPerSphere();
				// The null callback means the return tilt depends only on WaitForSpawnEndRoutine
				// seeing AddingStart become false.
				InfiniteProduct.StartAddAmount(InfiniteProduct.quantityPerSphere, pourQuantity, null);
				StartCoroutine(WaitForSpawnEndRoutine(delegate {
					RequestRotateToOriginalSetup(addDelay: true, delegate {
						IsPerformingAction = false;
					});
				}));
			} else {
				RequestRotateToOriginalSetup(addDelay: false, delegate {
					IsPerformingAction = false;
				});
			}
		});
	}

	private IEnumerator WaitForSpawnEndRoutine(Action finishedCallback) {
		// The loop also ends if the product reference becomes null, so the return tilt still runs
		// in that case.
		while (InfiniteProduct != null && InfiniteProduct.AddingStart) {
			yield return null;
		}
		finishedCallback?.Invoke();
	}
}
