/*
 * Tilts a fluid source for pouring and lets the player adjust the tilt. Angles and duration come
 * from CustomFluidStrategySettings on the source when present, or else from the strategy
 * properties. ExecuteContext records the start rotation and tweens to it plus the Y and Z offsets,
 * initializing when the tween ends. Update then turns vertical input into a smoothed Z rotation of
 * the rigidbody and blocks the ControlCircleStrategy while input moves. On the back button it
 * tweens back and returns to the default strategy.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class FluidStrategy : BaseContextStrategy
{
	public float Context_AngleY { get; set; }
	public float Context_AngleZ { get; set; }
	public float Context_RotateTime { get; set; }

	private ITiltableProduct _infiniteProduct;
	private Tweener _rotateTween;

	private Vector2 _mouseDelta, _mouseDeltaMultiplied, _mouseRotTranslate;
	private Vector3 _startRotation;
	private Quaternion _rotation;

	private float _rotationZ, _rotationTarget, _rotationZVelocity;
	private bool _isRotated;

	private StrategyData _strategy;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		var settings = srcData.GetComponent<CustomFluidStrategySettings>();
		if (!settings.IsNull())
		{
			Context_AngleY = settings.ContextAngleY;
			Context_AngleZ = settings.ContextAngleZ;
			Context_RotateTime = settings.ContextRotateTime;
		}
		else
		{
			Context_AngleY = GetFloatPropertyValue(strategy, "Context_AngleY");
			Context_AngleZ = GetFloatPropertyValue(strategy, "Context_AngleZ");
			Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime");
		}
		_infiniteProduct = SrcData.GetComponent<ITiltableProduct>();
		// The start pose is captured only when no tilt tween exists and the source is not tilted,
		// so a repeated call mid-tilt keeps the pose to return to.
		if (_rotateTween == null && !_isRotated) _startRotation = SrcData.transform.localEulerAngles;
		// This is the queued ControlCircleStrategy entry, and Update and OnComplete dereference
		// it.
		_strategy = LanleTix.Singleton<ContextStrategyController>.Me.StrategiesToExecute.Find(x => x.Context is ControlCircleStrategy);

		if (_rotateTween == null && !_isRotated)
		{
			var setup = new Vector3(_startRotation.x, _startRotation.y + Context_AngleY, _startRotation.z + Context_AngleZ);
			_rotateTween = DOTween.To(() => SrcData.transform.localRotation, value => SrcData.transform.localRotation = value, setup, Context_RotateTime)
				.SetOptions(false)
				.OnComplete(() =>
				{
					_isRotated = true;
					IsInitialized = true;
					callback?.Invoke();
				});


			_mouseRotTranslate = Vector2.zero;
			_rotationZ = 0f;
			_rotation = Quaternion.identity;
		}

		return this;
	}

	protected override void Update()
	{
		if (!CanExecuteContext())
		{
			return;
		}

		var useJoystickControl = Game.Input.JoystickControl;
		var leftClick = Game.Input.LeftClick.GetButton(!useJoystickControl, _infiniteProduct.FluidStrategyHintKey);

		if (_rotateTween != null && _isRotated && (useJoystickControl || leftClick))
		{
			var horizontalMove = Game.Input.StrategyHorizontal.GetAxis();
			var verticalMove = Game.Input.StrategyVertical.GetAxis();

			var joystickHorizontal = Game.Input.StrategyHorizontal.GetAxis() * 2;
			var joystickVertical = Game.Input.StrategyRotateVertical.GetAxis(useJoystickControl, _infiniteProduct.FluidStrategyHintKey) * 2;

			var mousePositionX = useJoystickControl ? joystickHorizontal : horizontalMove;
			var mousePositionY = useJoystickControl ? joystickVertical : verticalMove;

			_mouseDelta = new Vector2(mousePositionX, mousePositionY) * 0.005f;
			// Input is scaled by 0.005 and then 0.25 and accumulated, and the Y total is clamped
			// to ±0.125, which is ±45 degrees after ×360. An axis value of 1 adds 0.00125, or 0.45
			// degrees, per frame.
			_mouseDeltaMultiplied = _mouseDelta * 0.25f;
			_mouseRotTranslate += _mouseDeltaMultiplied;
			_mouseRotTranslate.y = Mathf.Clamp(_mouseRotTranslate.y, -0.125f, 0.125f);
			_rotationTarget = _mouseRotTranslate.y * 360;

			_rotationZ = Mathf.SmoothDampAngle(_rotationZ, _rotationTarget, ref _rotationZVelocity, 0.01f);

			var rotation = SrcData.transform.eulerAngles;

			// With Context_AngleZ 30 and _rotationZ 0, -30 is clamped into [-75, -45] to give -45,
			// so Z becomes 45.
			_rotation = Quaternion.Euler(rotation.x, rotation.y, -Mathf.Clamp(_rotationZ - Context_AngleZ, -45 - Context_AngleZ, -45));
			_infiniteProduct.PhysicsController.MoveRigidbody.MoveRotation(_rotation);

			if (_mouseDelta.magnitude != 0f)
			{
				_strategy.Context.IsBlocked = true;
			}
		}

		// Releasing the button, or a frame without input, unblocks the control circle.
		if (!leftClick || _mouseDelta.magnitude == 0f)
		{
			_strategy.Context.IsBlocked = false;
		}

		if (_rotateTween != null && _isRotated && Game.Input.RightClick.GetButtonDown(true, "tut_back"))
		{
			// Marks the control circle initialized, then tweens back to the start pose;
			// ResetTweens clears the flags so the next ExecuteContext tilts again.
			_strategy.Context.IsInitialized = true;

			_rotateTween = DOTween.To(() => SrcData.transform.localRotation, value => SrcData.transform.localRotation = value, _startRotation, Context_RotateTime)
				.SetOptions(false)
				.OnComplete(() =>
				{
					ResetTweens();
					LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
				});
		}
	}

	protected override void OnComplete()
	{
		base.OnComplete();

		// On completion the control circle input is switched back to the stick/mouse axes, which
		// need no button (InputType.Always).
		_strategy.Strategy.Input = (int)InputType.Always;
	}

	private void ResetTweens()
	{
		_rotateTween = null;
		_isRotated = false;
	}
}
