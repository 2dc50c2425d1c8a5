/*
 * Moves the source to the point the player is looking at. A ray goes from the centre of the main
 * camera's screen, limited by Context_Range and a layer mask, and a Sponge replaces the range with
 * its own. On a hit, the source's rigidbody tweens to the hit point raised by Context_Ypivot, and
 * then the context completes. A miss completes the context at once. Unlike other move strategies,
 * the move time is not scaled by the speed multiplier.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MoveToPointOfLookStrategy : BaseContextStrategy {
	private IMovable _movable;

	private RaycastHit _hit;

	public float Context_LayerMaskID { get; set; }

	public float Context_MoveTime { get; set; }

	public float Context_Ypivot { get; set; }

	public float Context_Range { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_LayerMaskID = GetFloatPropertyValue(strategy, "Context_LayerMaskID");
		Context_MoveTime = GetFloatPropertyValue(strategy, "Context_MoveTime");
		Context_Ypivot = GetFloatPropertyValue(strategy, "Context_Ypivot");
		Context_Range = GetFloatPropertyValue(strategy, "Context_Range");
		IsInitialized = true;
		bool hasHit = false;
		_movable = srcData.GetComponent<IMovable>();
		if (_movable != null && _movable is Sponge) {
			Context_Range = (_movable as Sponge).SpongeContextRange;
		}
		// Integer division picks the centre pixel; for example, a width of 1921 gives x 960. The
		// float mask is cast to int and used as a layer bitmask, so a value of 256 tests only
		// layer 8.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2)), out _hit, Context_Range, (int)Context_LayerMaskID)) {
			hasHit = true;
		}
		if (hasHit) {
			_movable.PhysicsController.MoveRigidbody.DOMove(_hit.point + new Vector3(0f, Context_Ypivot, 0f), Context_MoveTime).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime).OnComplete(delegate {
				_movable.IsMoving = false;
				callback?.Invoke();
				IsInitialized = true;
				strategy.Complete();
			});
		}
		else {
			// A miss still invokes the callback and completes, so the source simply stays where it
			// is.
			callback?.Invoke();
			IsInitialized = true;
			strategy.Complete();
		}
		return this;
	}
}
