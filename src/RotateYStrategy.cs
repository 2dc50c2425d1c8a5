/*
 * Lets the player spin the source rigidbody about the world up axis from a rotation axis input,
 * smoothing toward an accumulated target angle each frame. ExecuteContext caches the movable
 * physics and any CutStrategy that is queued for execution. Update skips all work while that cut
 * strategy has blockRotate set.
 */
using System;
using UnityEngine;

public class RotateYStrategy : BaseContextStrategy
{
	public float Context_KeyRotationSpeed { get; set; }

	/// <summary>
	/// CantExecute is true only when a CutStrategy was found at setup and currently blocks
	/// rotation.
	/// </summary>
	public bool CantExecute
	{
		get
		{
			return cutStrategy != null && cutStrategy.blockRotate;
		}
	}

	private MovablePhysics _movablePhysics;
	private float _rotY;
	private float _rotYTarget;
	private float _rotVelY;
	private CutStrategy cutStrategy;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_KeyRotationSpeed = GetFloatPropertyValue(strategy, "Context_KeyRotationSpeed");

		_movablePhysics = srcData.GetComponent<MovablePhysics>();

		// Only the first queued CutStrategy is taken, and only at setup; one queued later is not
		// seen.
		var data = ContextStrategyController.Me.StrategiesToExecute.Find(x => x.Context is CutStrategy);
		if (data != null)
		{
			cutStrategy = (CutStrategy)data.Context;
		}

		Initialize(false);

		return this;
	}

	protected override void Update()
	{
		if (!CanExecuteContext() || _movablePhysics == null || CantExecute)
		{
			return;
		}

		// The body is forced kinematic every frame that rotation runs, so physics does not push
		// against the MoveRotation calls below.
		_movablePhysics.MoveRigidbody.isKinematic = true;

		float h = Game.Input.KnifeRotation.GetAxis(true, "context_3");

		Vector2 mouseDelta = new Vector2(h, 0);

		if (mouseDelta.x != 0)
		{
			mouseDelta *= Context_KeyRotationSpeed;

			// Input adds to the target instead of replacing it. An axis value of 0.5 with a speed
			// of 0.01 adds 0.5 × 0.01 × 360 = 1.8 degrees.
			_rotYTarget += mouseDelta.x * 360f;
		}

		if (_rotY != _rotYTarget)
		{
			float previousRotY = _rotY;
			// Only the change in the smoothed angle since the last frame is applied as an extra
			// turn about world up. Any rotation the body already has about other axes is kept.
			_rotY = Mathf.SmoothDampAngle(_rotY, _rotYTarget, ref _rotVelY, 0.01f);
			float deltaY = _rotY - previousRotY;

			Rigidbody chopParent = _movablePhysics.MoveRigidbody;
			Quaternion quaternion = Quaternion.AngleAxis(deltaY, Vector3.up);
			chopParent.MoveRotation(quaternion * chopParent.rotation);
		}
	}
}
