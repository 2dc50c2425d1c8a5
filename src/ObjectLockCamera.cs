/*
 * Moves and turns one of two context objects to face along the player's horizontal view, then
 * either locks the camera onto it through a temporary stand or waits a fixed time before
 * initializing. ExecuteContext reads the offsets and timings, picks the source or the destination
 * as the main movable, records its start pose, and starts the move and rotate tweens in parallel.
 * When locking is requested, a coroutine waits for both tweens to finish and then calls
 * LockCamera. On destruction the helper objects are removed and the object is tweened back to its
 * recorded pose.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class ObjectLockCamera : BaseContextStrategy
{

	/// CONTEXT STRATEGY VARS ///
	public float Context_MoveTime { get; set; }
	public float Context_RotateSpeed { get; set; }
	public float Context_ShouldLock { get; set; }
	public float Context_LockTime { get; set; }
	public float Context_SrcZeroDestOne { get; set; }
	public float Context_PositionOffsetX { get; set; }
	public float Context_PositionOffsetY { get; set; }
	public float Context_PositionOffsetZ { get; set; }
	public float Context_RotationOffsetX { get; set; }
	public float Context_RotationOffsetY { get; set; }
	public float Context_RotationOffsetZ { get; set; }
	////////////////////////////

	private IMovable srcMovable;
	private IMovable destMovable;

	private IMovable mainMovable;
	/// <summary>
	/// Resolved through the chosen IMovable, so it can be read only after ExecuteContext has set
	/// mainMovable.
	/// </summary>
	public Transform MainMovableTransform { get => this.mainMovable.gameObject.transform; }

	private Stand temporaryStand;
	private ContextObjectData mainMovableData;

	private Vector3 startPosition;
	private Quaternion startRotation;

	private GameObject cameraPoint;
	private GameObject dofTarget;

	public override BaseContextStrategy ExecuteContext (ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		// The move time, rotate speed and lock time are scaled by the controller's shared speed
		// multiplier; the offsets and flags are used as read.
		this.Context_MoveTime = GetFloatPropertyValue(Strategy, "Context_MoveTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		this.Context_RotateSpeed = GetFloatPropertyValue(Strategy, "Context_RotateSpeed") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		this.Context_ShouldLock = GetFloatPropertyValue(Strategy, "Context_ShouldLock");
		this.Context_LockTime = GetFloatPropertyValue(Strategy, "Context_LockTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		this.Context_SrcZeroDestOne = GetFloatPropertyValue(Strategy, "Context_SrcZeroDestOne");
		this.Context_PositionOffsetX = GetFloatPropertyValue(Strategy, "Context_PositionOffsetX");
		this.Context_PositionOffsetY = GetFloatPropertyValue(Strategy, "Context_PositionOffsetY");
		this.Context_PositionOffsetZ = GetFloatPropertyValue(Strategy, "Context_PositionOffsetZ");
		this.Context_RotationOffsetX = GetFloatPropertyValue(Strategy, "Context_RotationOffsetX");
		this.Context_RotationOffsetY = GetFloatPropertyValue(Strategy, "Context_RotationOffsetY");
		this.Context_RotationOffsetZ = GetFloatPropertyValue(Strategy, "Context_RotationOffsetZ");


		this.srcMovable  	 		 = this.SrcData.GetComponent<IMovable>();
		this.destMovable			 = this.DestData.GetComponent<IMovable>();

		// Exactly 0 selects the source; any other value, not only 1, selects the destination.
		this.mainMovable = this.Context_SrcZeroDestOne == 0f ? srcMovable : destMovable;
		this.mainMovableData         = this.Context_SrcZeroDestOne == 0f ? SrcData : DestData;

		// Captured before any tween starts, so OnDestroy can restore this exact pose.
		this.startPosition    = this.MainMovableTransform.position;
		this.startRotation    = this.MainMovableTransform.rotation;

		bool isMoveTweenComplete 	= false;
		bool isRotateTweenComplete  = false;

		MoveMainMovable(() => isMoveTweenComplete = true);
		RotateMainMovable(() => isRotateTweenComplete = true);

		// Only an exact value of 1 locks the camera. Any other value runs Initialize(true) after
		// LockTime seconds without waiting for the tweens.
		if (this.Context_ShouldLock == 1f)
		{

			// The flags are set by the tween callbacks, and the predicate is polled until both are
			// true.
			Game.Coroutines.StartWaitForPredicate(() => isMoveTweenComplete && isRotateTweenComplete, () =>
			{
				LockCamera();
			}, 0f);
		}
		else
		{

			Game.Coroutines.StartWaitForSeconds(() =>
			{
				this.Initialize(true);
			}, this.Context_LockTime);
		}

		return this;
	}

	private void MoveMainMovable(System.Action callback = null)
	{
		Vector3 positionOffset 	  			  = new Vector3(this.Context_PositionOffsetX, this.Context_PositionOffsetY, this.Context_PositionOffsetZ);
		// The offset is added in world space, not relative to the object's rotation.
		Vector3 movePosition  	  			  = this.MainMovableTransform.position + positionOffset;


		// The tween follows the controller's UseUnscaledTime setting; when that setting is true,
		// the tween ignores Time.timeScale.
		this.MainMovableTransform.DOMove(movePosition, this.Context_MoveTime)
			.SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
			.OnComplete(() => callback?.Invoke());
	}

	private void RotateMainMovable(System.Action callback = null)
	{
		var crossProduct			  		  = Vector3.Cross(Player.Me.transform.forward, Vector3.up);
		// The double cross product projects the player's forward onto the horizontal plane, so the
		// target faces the player's horizontal looking direction with its up axis kept vertical.
		Quaternion target			  		  = Quaternion.LookRotation(Vector3.Cross(Vector3.up, crossProduct), Vector3.up);

		Vector3 rotationOffset           	  = new Vector3(this.Context_RotationOffsetX, this.Context_RotationOffsetY, this.Context_RotationOffsetZ);

		// Multiplying on the right applies the offset in the target's own local axes.
		target			 			  		 *= Quaternion.Euler(rotationOffset);

		// This value is the tween duration in seconds: the angle divided by a speed in degrees per
		// second. For example, 90 degrees at a speed of 180 gives 0.5 s.
		float degreesToRotate = Quaternion.Angle(this.MainMovableTransform.rotation, target) / this.Context_RotateSpeed;

		this.MainMovableTransform.DORotate(target.eulerAngles, degreesToRotate)
			.SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
			.OnComplete(() => callback?.Invoke());
	}

		private void LockCamera()
		{
			// Camera target built from the main object's default camera settings; OnDestroy
			// destroys it.
			this.cameraPoint = new GameObject();
			this.cameraPoint.transform.position = mainMovableData.DefaultCameraSettings.position;
			this.cameraPoint.transform.rotation = mainMovableData.DefaultCameraSettings.rotation;

			// Focus point for the depth-of-field blend, placed at the main object's position.
			this.dofTarget = new GameObject();
			this.dofTarget.transform.position = this.mainMovableData.transform.position;

			this.temporaryStand = Game.KitchenServices.Stands.CreateTemporaryStand();
			this.temporaryStand.transform.position = this.mainMovableData.transform.position;
			this.temporaryStand.transform.rotation = this.mainMovableData.transform.rotation;

			this.temporaryStand.LerpDof(this.dofTarget.transform, 32f, this.Context_LockTime);
			// Initialize(true) waits until the stand finishes locking over LockTime.
			this.temporaryStand.Lock(this.cameraPoint.transform, () => this.Initialize(true), this.Context_LockTime);
		}


	protected override void OnDestroy()
	{
		base.OnDestroy();

        // Each helper exists only if LockCamera ran, hence the null checks.
        if (this.cameraPoint != null)
        {
			Object.Destroy(this.cameraPoint);
        }
		
		if(this.dofTarget != null)
        {
			Object.Destroy(this.dofTarget);
        }

		if(this.temporaryStand != null)
        {
			Object.Destroy(this.temporaryStand.gameObject);
        }

		ApplyStartTransform();
	}

    private void ApplyStartTransform()
    {
		// Reverse tweens back to the start position and rotation, over the same MoveTime as the
		// outward move.
		DOTween.To(() => this.MainMovableTransform.position, 
					value => this.MainMovableTransform.position = value,
					this.startPosition,
					this.Context_MoveTime);

		DOTween.To(() => this.MainMovableTransform.rotation, 
					value => this.MainMovableTransform.rotation = value,
					this.startRotation.eulerAngles,
					this.Context_MoveTime)
			.SetOptions(false);

    }


}
