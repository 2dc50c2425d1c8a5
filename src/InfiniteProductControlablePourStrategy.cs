/*
 * Runs a controllable pour for an InfiniteProduct on the source object. On entry, the source tilts
 * to its original angles, and the context is then initialized. While the context is open, Update
 * handles input. Right click closes it. The special action switches between two pour variants.
 * Holding left click starts a pour. A pour tilts the source to the pour angle, adds a
 * variant-specific amount, and then tilts it back after a delay. All rotations are applied
 * relative to the local rotation captured at entry. The per-sphere quantity can be overridden per
 * variant and is restored in OnComplete.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class InfiniteProductControlablePourStrategy : BaseContextStrategy {
	private Tweener _rotateTween;

	public float Context_OriginalAngleX { get; set; }

	public float Context_OriginalAngleY { get; set; }

	public float Context_OriginalAngleZ { get; set; }

	public float Context_PourAngleX { get; set; }

	public float Context_RotateTime { get; set; }

	public float Context_FirstVariantPourQuantity { get; set; }

	public float Context_SecondVariantPourQuantity { get; set; }

	public float Context_OverrideQuantityPerSphere { get; set; }

	public float Context_FirstVariantOverriddenQuantityPerSphere { get; set; }

	public float Context_SecondVariantOverriddenQuantityPerSphere { get; set; }

	public float Context_PourEndSecondsDelay { get; set; }

	protected bool IsPerformingAction { get; set; }

	protected InfiniteProduct InfiniteProduct { get; set; }

	private bool IsUsingFirstVariant { get; set; } = true;

	/// <summary>
	/// Holds the product's own per-sphere quantity. It is captured only when the override is
	/// enabled, and OnComplete writes it back under the same condition.
	/// </summary>
	private float CachedQuantityPerSphere { get; set; }

	/// <summary>
	/// Local rotation of the source at entry. RequestRotate multiplies every target angle set onto
	/// this rotation, so the configured angles act as offsets in the source's starting frame.
	/// </summary>
	private Quaternion CachedStartRotation { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_OriginalAngleX = GetFloatPropertyValue(strategy, "Context_OriginalAngleX");
		Context_OriginalAngleY = GetFloatPropertyValue(strategy, "Context_OriginalAngleY");
		Context_OriginalAngleZ = GetFloatPropertyValue(strategy, "Context_OriginalAngleZ");
		Context_PourAngleX = GetFloatPropertyValue(strategy, "Context_PourAngleX");
		Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime");
		Context_FirstVariantPourQuantity = GetFloatPropertyValue(strategy, "Context_FirstVariantPourQuantity");
		Context_SecondVariantPourQuantity = GetFloatPropertyValue(strategy, "Context_SecondVariantPourQuantity");
		Context_OverrideQuantityPerSphere = GetFloatPropertyValue(strategy, "Context_OverrideQuantityPerSphere");
		Context_FirstVariantOverriddenQuantityPerSphere = GetFloatPropertyValue(strategy, "Context_FirstVariantOverriddenQuantityPerSphere");
		Context_SecondVariantOverriddenQuantityPerSphere = GetFloatPropertyValue(strategy, "Context_SecondVariantOverriddenQuantityPerSphere");
		Context_PourEndSecondsDelay = GetFloatPropertyValue(strategy, "Context_PourEndSecondsDelay");
		InfiniteProduct = srcData.GetComponent<InfiniteProduct>();
		if (InfiniteProduct != null) {
			CachedStartRotation = SrcData.transform.localRotation;
		}
		if (InfiniteProduct != null && Context_OverrideQuantityPerSphere > 0f) {
			CachedQuantityPerSphere = InfiniteProduct.quantityPerSphere;
		}
		// The first rotation has no delay. Initialize(false) runs only when that tween finishes,
		// so input is not handled before then.
		RequestRotateToOriginalSetup(addDelay: false, delegate {
			Initialize(false);
		});
		return this;
	}

	protected override void Update() {
		// An empty or missing product closes the context once no pour is running. It returns
		// either way, so no input is read in that state.
		if (InfiniteProduct == null || InfiniteProduct.Quantity < 1) {
			if (!IsPerformingAction) {
				LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
			}
			return;
		}
		// Right click closes the context only while idle, so a pour in progress always finishes
		// its rotation first.
		if (!IsPerformingAction && Game.Input.RightClick.GetButtonDown(true, "tut_back")) {
			LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
			return;
		}
		if (!CanExecuteContext()) {
			return;
		}
		// The mode hint key depends on the current variant. It is read before the toggle, so the
		// hint and the switch stay in step for this frame.
		string modeLocalizationKey = (IsUsingFirstVariant ? "DLC_Pizza_cookProcPourMode_250" : "DLC_Pizza_cookProcPourMode_25");
		if (Game.Input.SpecialAction.GetButtonDown(true, modeLocalizationKey)) {
			IsUsingFirstVariant = !IsUsingFirstVariant;
		}
		string infiniteProductLocalizationKey = (IsUsingFirstVariant ? "DLC_Pizza_cookProcPourHint_25" : "DLC_Pizza_cookProcPourHint_250");
		// A product that overrides the hint supplies its own key in place of the variant hint.
		string localizationKey = ((InfiniteProduct != null && InfiniteProduct.OverrideContextUseHint()) ? InfiniteProduct.GetContextUseHintLocalizationKey() : infiniteProductLocalizationKey);
		// GetButton is true while the button is held. Holding left click therefore starts a new
		// pour each time the previous one clears IsPerformingAction.
		if (!IsPerformingAction && Game.Input.LeftClick.GetButton(true, localizationKey)) {
			TryPour();
		}
	}

	protected override void OnComplete() {
		base.OnComplete();
		if (InfiniteProduct != null && Context_OverrideQuantityPerSphere > 0f) {
			InfiniteProduct.quantityPerSphere = CachedQuantityPerSphere;
		}
	}

	protected virtual void TryPour() {
		IsPerformingAction = true;
		RequestRotateToPourSetup(delegate {
			// If the product is already adding, no new amount is started. The source tilts
			// straight back without the end delay.
			if (!InfiniteProduct.AddingStart) {
				float pourQuantity = GetPourQuantity();
				UpdateQuantityPerSphere();
				// The completion callback from StartAddAmount starts the return tilt, which waits
				// Context_PourEndSecondsDelay before rotating.
				InfiniteProduct.StartAddAmount(InfiniteProduct.quantityPerSphere, pourQuantity, delegate {
					RequestRotateToOriginalSetup(addDelay: true, delegate {
						IsPerformingAction = false;
					});
				});
			}
			else {
				RequestRotateToOriginalSetup(addDelay: false, delegate {
					IsPerformingAction = false;
				});
			}
		});
	}

	protected float GetPourQuantity() {
		float result = (IsUsingFirstVariant ? Context_FirstVariantPourQuantity : Context_SecondVariantPourQuantity);
		// The amount is clamped to the product's stats quantity. For example, a variant amount of
		// 250 with a stats quantity of 100 yields 100, and a negative amount yields 0.
		return Mathf.Clamp(result, 0f, InfiniteProduct.stats.quantity);
	}

	protected void UpdateQuantityPerSphere() {
		// This has an effect only when the override flag is positive. Otherwise, the product's
		// current quantityPerSphere is used unchanged.
		if (Context_OverrideQuantityPerSphere > 0f && IsUsingFirstVariant) {
			InfiniteProduct.quantityPerSphere = Context_FirstVariantOverriddenQuantityPerSphere;
		}
		else if (Context_OverrideQuantityPerSphere > 0f && !IsUsingFirstVariant) {
			InfiniteProduct.quantityPerSphere = Context_SecondVariantOverriddenQuantityPerSphere;
		}
	}

	protected void RequestRotateToPourSetup(Action finishedCallback) {
		if (_rotateTween == null) {
			Vector3 endRotationValue = new Vector3(Context_PourAngleX, Context_OriginalAngleY, Context_OriginalAngleZ);
			RequestRotate(endRotationValue, 0f, finishedCallback);
		}
	}

	protected void RequestRotateToOriginalSetup(bool addDelay, Action finishedCallback) {
		if (_rotateTween == null) {
			Vector3 endRotationValue = new Vector3(Context_OriginalAngleX, Context_OriginalAngleY, Context_OriginalAngleZ);
			RequestRotate(endRotationValue, (!addDelay) ? 0f : Context_PourEndSecondsDelay, finishedCallback);
		}
	}

	protected void RequestRotate(Vector3 endRotationValue, float secondsDelay, Action finishedCallback) {
		if (_rotateTween == null) {
			// The Euler offset is applied after the cached start rotation. When UseUnscaledTime is
			// set on the controller, the tween ignores Time.timeScale.
			Quaternion endValue = CachedStartRotation * Quaternion.Euler(endRotationValue);
			SrcData.transform.DOLocalRotateQuaternion(endValue, Context_RotateTime).SetDelay(secondsDelay).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
				.OnComplete(delegate {
					_rotateTween = null;
					finishedCallback?.Invoke();
				});
		}
	}
}
