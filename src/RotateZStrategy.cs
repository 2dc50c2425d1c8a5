/*
 * Rolls the source rigidbody about its local forward axis, or about its local right axis when
 * Context_RotateX is set, from mouse or joystick input. The angle accumulates across frames and is
 * smoothed each frame. While it runs, Update blocks the first queued circle or square control
 * strategy and the queued RotateYStrategy when their inputs would overlap. It hands control back
 * to the default strategy once the configured exit input fires.
 */
using System;
using UnityEngine;

public class RotateZStrategy : BaseContextStrategy
{
	public float Context_KeyRotationSpeed { get; set; }
	public string Context_LeftClickLocId { get; set; }
	public float Context_RotateX { get; set; }

	/// <summary>
	/// Any positive Context_RotateX switches the axis to the body's local right.
	/// </summary>
	private bool IsRotatingX
	{
		get
		{
			return Context_RotateX > 0;
		}
	}

	private Vector2 _mousePosRotate;

	private MovablePhysics _movablePhysics;

	private float _rotZTarget;
	private float _rotZ;
	private float _rotVelZ;

	private StrategyData _strategy;
	private StrategyData _strategyY;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_KeyRotationSpeed = GetFloatPropertyValue(strategy, "Context_KeyRotationSpeed");
		Context_LeftClickLocId = GetStringPropertyValue(strategy, "Context_LeftClickLocId");
		Context_RotateX = GetFloatPropertyValue(strategy, "Context_RotateX");

		_movablePhysics = SrcData.GetComponent<MovablePhysics>();

		// Both lookups happen once at setup and may be null; SetStrategiesBlocked ignores a null
		// entry.
		_strategy = ContextStrategyController.Me.StrategiesToExecute.Find(x => x.Context is ControlCircleStrategy || x.Context is ControlSquareStrategy);
		_strategyY = ContextStrategyController.Me.StrategiesToExecute.Find(x => x.Context is RotateYStrategy);

		Initialize(false);

		return this;
	}

	protected override void Update()
	{
		if (!CanExecuteContext())
		{
			return;
		}

		// An empty or missing loc id falls back to "context_4".
		string locID = string.IsNullOrEmpty(Context_LeftClickLocId) ? "context_4" : Context_LeftClickLocId;
		// Joystick control always counts as left control, whether or not the button is held.
		bool isLeftControl = Game.Input.JoystickControl || Game.Input.LeftClick.GetButton(true, locID);

		// The control strategy is blocked only while left control is active under keyboard
		// control, and it is unblocked again in any other frame.
		SetStrategiesBlocked(_strategy, isLeftControl && Game.Input.KeyboardControl);

		Vector2 mouseDelta = GetInput(isLeftControl);

		// RotateY is blocked in every frame with nonzero input here, so the two rotations do not
		// both respond to the same input.
		SetStrategiesBlocked(_strategyY, mouseDelta.x != 0);

		// A speed of 0 falls back to 0.005, so an input of 1 moves _mousePosRotate.x by 0.005 and
		// the target by 1.8 degrees.
		mouseDelta *= Context_KeyRotationSpeed == 0 ? 0.005f : Context_KeyRotationSpeed;

		_mousePosRotate += mouseDelta;

		_rotZTarget = _mousePosRotate.x * 360f;

		float smoothedRotZ = Mathf.SmoothDampAngle(_rotZ, _rotZTarget, ref _rotVelZ, 0.01f);
		// The delta is the old angle minus the smoothed one, the reverse order of RotateYStrategy.
		// A rising target therefore turns the body by a negative angle about the chosen axis.
		float deltaZ = _rotZ - smoothedRotZ;

		_rotZ = smoothedRotZ;

		Rigidbody chopParent = _movablePhysics.MoveRigidbody;

		// The axis is read from the body's current transform every frame, so it follows the body
		// as it turns.
		Vector3 axis = IsRotatingX ? chopParent.transform.right : chopParent.transform.forward;

		Quaternion quaternion = Quaternion.AngleAxis(deltaZ, axis);

		chopParent.MoveRotation(quaternion * chopParent.rotation);

		// The exit check runs after this frame's rotation has been applied.
		if (ContextStrategyController.Me.IsStrategyExited((InputType)Strategy.ExitInput))
		{
			ContextStrategyController.Me.ReturnToDefaultStrategy();
		}
	}

	private void SetStrategiesBlocked(StrategyData strategy, bool value)
	{
		if (strategy != null)
		{
			strategy.Context.IsBlocked = value;
		}
	}

	/// <summary>
	/// Joystick and non-left-click input both read the vertical rotate axis. Only keyboard
	/// left-click mode uses the horizontal strategy axis.
	/// </summary>
	private Vector2 GetInput(bool leftClick)
	{
		if (Game.Input.JoystickControl)
		{
			return new Vector2(Game.Input.StrategyRotateVertical.GetAxis(true, "context_4"), 0);
		}
		if (leftClick)
		{
			return new Vector2(Game.Input.StrategyHorizontal.GetAxis(false, ""), 0);
		}
		return new Vector2(Game.Input.StrategyRotateVertical.GetAxis(true, "context_4"), 0);
	}
}
