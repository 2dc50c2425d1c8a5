/*
 * Turns the source object's rigidbody to an upright starting orientation with a DOTween rotation,
 * and finishes the strategy only when the tween ends. ExecuteContext reads the configured
 * properties, picks a base orientation, adds the per-axis offsets and starts the tween.
 * RotateBySrc writes the shared _startRotation field that the tween later targets.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class RotateToStartStrategy : BaseContextStrategy
{
	public float Context_RotateTime { get; set; }
	public float Context_AddRotationX { get; set; }
	public float Context_AddRotationY { get; set; }
	public float Context_AddRotationZ { get; set; }
	public float Context_ShouldResetRotation { get; set; }

	private MovablePhysics _movablePhysics;

	private Vector3 _startRotation;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		_movablePhysics = SrcData.GetComponent<MovablePhysics>();

		// The configured time is multiplied by the controller's global speed multiplier, so a
		// value of 0.5 with a multiplier of 2 gives a one-second tween.
		Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime") * ContextStrategyController.Me.ContextsSpeedMutlipier;
		Context_AddRotationX = GetFloatPropertyValue(strategy, "Context_AddRotationX");
		Context_AddRotationY = GetFloatPropertyValue(strategy, "Context_AddRotationY");
		Context_AddRotationZ = GetFloatPropertyValue(strategy, "Context_AddRotationZ");
		Context_ShouldResetRotation = GetFloatPropertyValue(strategy, "Context_ShouldResetRotation");

		// A slice container keeps the source's yaw and gets a roll of 0 when its top is above its
		// bottom and 180 otherwise. This flips an upside-down container back over, and it takes
		// priority over Context_ShouldResetRotation.
		if (this._movablePhysics.Movable is SliceContainer)
		{
			SliceContainer sliceContainer = this._movablePhysics.Movable as SliceContainer;
			if (sliceContainer.top.transform.position.y > sliceContainer.bottom.transform.position.y)
			{
				RotateBySrc(0);
			}
			else
			{
				RotateBySrc(180);
			}
		}
		else if (Context_ShouldResetRotation > 0)
		{
			// Any positive reset flag keeps the source's current yaw and clears pitch and roll.
			RotateBySrc(0);
		}
		else
		{
			// Otherwise only the yaw of the destination's start pose for the source's type is
			// kept; its pitch and roll are dropped.
			Vector3 rotation = destData.GetStartPosition(SrcData.Type).rotation.eulerAngles;
			_startRotation = new Vector3(0, rotation.y, 0);
		}

		// Offsets are added after the base is chosen, so a base yaw of 30 with
		// Context_AddRotationY of 90 makes the tween target a yaw of 120.
		_startRotation.x += Context_AddRotationX;
		_startRotation.y += Context_AddRotationY;
		_startRotation.z += Context_AddRotationZ;

		// The tween runs on the movable's rigidbody and follows the controller's unscaled-time
		// setting. Initialize(true) is called from the completion callback, not right away.
		_movablePhysics.MoveRigidbody.DORotate(_startRotation, Context_RotateTime).SetUpdate(ContextStrategyController.Me.UseUnscaledTime).OnComplete(() =>
		{
			Initialize(true);
		});

		return this;
	}

	private void RotateBySrc(float zValue)
	{
		Vector3 angles = SrcData.transform.rotation.eulerAngles;
		_startRotation = new Vector3(0, angles.y, zValue);
	}
}
