/*
 * Holds the item the player carries and moves it with the hand. RegisterMovable parents the item
 * here and attaches it with either a configurable joint or a KeepTransformOnObject. It also adds a
 * PlayerHandCollision and resets all offsets, and UnregisterMovable removes each of these. Each
 * physics step, FixedUpdate asks MovaHand for an offset and a rotation built from the
 * advanced-control input, then moves the hand rigidbody toward followThis plus that offset; the
 * joint drags the item along. Update carries out a throw requested during input handling, and it
 * unregisters a hot product unless heat-proof gloves are unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Shelter;
using UnityEngine;
using LanleTix;

public class PlayerHandSpawnPoint : SpawnPoint
{
	/// <summary>
	/// The joint last set by AddJoint; unregistering does not clear it.
	/// </summary>
	public ConfigurableJoint HandJoint
	{
		get
		{
			return this.joint;
		}
	}

	/// <summary>
	/// FixedUpdate, TurnOnTransformInternal and the throw below all rely on these two cached
	/// components.
	/// </summary>
	public override void Start()
	{
		base.Start();
		this.playerHandRigidbody = base.GetComponent<Rigidbody>();
		this.sightController = base.GetComponentInChildren<SightController>();
	}

	public override void Update()
	{
		base.Update();
		// The throw is requested from FixedUpdate through MoveInternal and carried out here on the
		// next Update. Afterwards movement and clicking go back to the player and the sight is
		// turned off. The request is cleared even if nothing is held.
		if (this.throwInUpdate)
		{
			if (this.spawn != null)
			{
				ActionsManager.Me.Throw(this.spawn, false, 1f, false);
				Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
				Game.KitchenServices.KitchenInput.EnableClick();
				this.transformEnabled = false;
				this.sightController.DisableSight();
			}
			this.throwInUpdate = false;
		}
		if (this.spawn != null && !GUIGenericWindow.AnyWindowActive && !Game.KitchenServices.KitchenInput.IsLocked && !(this.spawn is Rifle))
		{
			// The results of these button queries are discarded; only the label keys passed with
			// them are used here.
			Game.Input.AdvancedControls.GetButton(true, "tut_operate");
			// A hot product stays in the hand only when the HeatProofGloves perk exists and is
			// unlocked. Otherwise the item is unregistered and the rest of Update is skipped.
			if (this.spawn is ProductPart && ((ProductPart)this.spawn).TemperatureRange == TemperatureRange.Hot)
			{
				HeatProofGloves gloves;
				if (!SkillSystem.TryGetPerkStatic<HeatProofGloves>(out gloves) || !gloves.IsUnlock)
				{
					this.UnregisterMovable();
					return;
				}
			}
			if (this.move && !Game.Input.RightClick.GetButton(true, "tut_rotate"))
			{
				Game.Input.LeftClick.GetButton(true, "tut_move_vertically");
				Game.Input.Throw.GetButton(true, "tut_drop");
			}
		}
	}

	/// <summary>
	/// The reverse flag from the last physics step. It is true while the offset is easing back to
	/// zero after advanced control has been released.
	/// </summary>
	public bool ShiftReverse
	{
		get
		{
			return this.reverse;
		}
	}

	/// <summary>
	/// Advanced control needs a held item that does not block hand rotation.
	/// </summary>
	private bool AdvancedControlPossible
	{
		get
		{
			return !Extensions.IsNull(this.spawn) && !this.spawn.BlockHandRotation;
		}
	}

	private void FixedUpdate()
	{
		// These flags are reset each physics step and only MovaHand sets them again. So the undo
		// check below uses the move value from the previous step.
		bool wasMoving = this.move;
		this.move = false;
		this.reverse = false;
		this.forward = false;
		// The base frame is the player's look rotation when nothing is held or the item uses
		// player rotation; otherwise it is the camera's orientation.
		Quaternion turn = Quaternion.identity;
		if (Extensions.IsNull(this.spawn))
		{
			turn = Player.Me.LookRotation;
		}
		else if (this.spawn.PhysicsController.usePlayerRotation)
		{
			turn = Player.Me.LookRotation;
		}
		else
		{
			turn = Quaternion.LookRotation(Camera.main.transform.forward, Camera.main.transform.up);
		}
		if (this.AdvancedControlPossible)
		{
			// When the collision helper marks the last move as blocked, the hand goes back to the
			// pose saved before that move, and this step reads no new input.
			if (wasMoving && this.handCollision != null && this.handCollision.undoMove)
			{
				this.handPosition = this.lastPos;
				this.handRotate = this.lastRot;
				this.handCollision.undoMove = false;
			}
			else
			{
				// The pose is saved before new input is applied, so the next step can undo it.
				this.lastPos = this.handPosition;
				this.lastRot = this.handRotate;
				this.MovaHand(out this.handPosition, out this.handRotate, out this.move, out this.reverse, out this.forward);
				// The item's own in-hand rotation is added after the input rotation. The offset is
				// then turned into the base frame, so a forward move follows the view.
				this.handRotate *= Quaternion.Euler(this.spawn.RotateInHand);
				this.handPosition = turn * this.handPosition;
			}
		}
		if (this.followThis != null && this.shouldFollow)
		{
			// The pivot eases toward the item's pivot target over about 0.1 s and is converted
			// from hand space to world space.
			this.currentItemPivot = Vector3.SmoothDamp(this.currentItemPivot, this.itemPivotTarget, ref this.itemPivotSpeed, 0.1f);
			Vector3 b = this.playerHandRigidbody.transform.TransformVector(this.currentItemPivot);
			// The target position is followThis plus the offset plus the pivot. The rotation moves
			// lerpT of the way toward its target each step, by default half of it.
			Vector3 targetPosition = this.followThis.position + this.handPosition + b;
			Quaternion b2 = Quaternion.Slerp(this.playerHandRigidbody.rotation, turn * this.handRotate, this.lerpT);
			this.playerHandRigidbody.MovePosition(targetPosition);
			this.playerHandRigidbody.MoveRotation(b2);
			// When the item's moving rigidbody sits on a different object, the item's root is
			// snapped to followThis and the base rotation each step.
			if (!Extensions.IsNull(this.spawn) && this.spawn.gameObject != this.spawn.PhysicsController.MoveRigidbody.gameObject)
			{
				this.spawn.gameObject.transform.position = this.followThis.position;
				this.spawn.gameObject.transform.rotation = turn;
			}
		}
	}

	/// <summary>
	/// Places the hand the same way FixedUpdate does, but it sets the transform at once, jumps the
	/// pivot straight to its target and reads no input.
	/// </summary>
	public void ResetSetupImmediate()
	{
		Quaternion identity = Quaternion.identity;
		if (Extensions.IsNull(this.spawn))
		{
			identity = Player.Me.LookRotation;
		}
		else if (this.spawn.PhysicsController.usePlayerRotation)
		{
			identity = Player.Me.LookRotation;
		}
		else
		{
			identity = Quaternion.LookRotation(Camera.main.transform.forward, Camera.main.transform.up);
		}
		if (this.followThis != null && this.shouldFollow)
		{
			this.currentItemPivot = this.itemPivotTarget;
			Vector3 position = this.followThis.position + this.handPosition + base.transform.TransformVector(this.currentItemPivot);
			Quaternion rotation = identity * this.handRotate;
			base.transform.position = position;
			base.transform.rotation = rotation;
			if (!Extensions.IsNull(this.spawn) && this.spawn.gameObject != this.spawn.PhysicsController.MoveRigidbody.gameObject)
			{
				this.spawn.gameObject.transform.position = this.followThis.position;
				this.spawn.gameObject.transform.rotation = identity;
			}
		}
	}

	/// <summary>
	/// Builds the hand's local offset and rotation for this step from values held in fields. With
	/// nothing held it returns zeros and false flags. move ends up true only while advanced control
	/// is active, and reverse mirrors reverseTransformEnabled.
	/// </summary>
	private void MovaHand(out Vector3 position, out Quaternion rotation, out bool move, out bool reverse, out bool forward)
	{
		position = Vector3.zero;
		rotation = Quaternion.identity;
		move = false;
		reverse = false;
		forward = false;
		if (this.spawn == null)
		{
			return;
		}
		move = true;
		// Advanced control runs only when no window is open, the player is standing still, input
		// is not locked, the item is not a Rifle and the advanced control button is held.
		if (!GUIGenericWindow.AnyWindowActive && !Player.Me.IsMoving && !Game.KitchenServices.KitchenInput.IsLocked && !(this.spawn is Rifle) && Game.Input.AdvancedControls.GetButton(false, string.Empty))
		{
			float strategyX = Game.Input.StrategyHorizontal.GetAxis(false, string.Empty);
			float strategyY = Game.Input.StrategyVertical.GetAxis(false, string.Empty);
			float cameraX = Game.Input.CameraHorizontal.GetAxis(false, string.Empty);
			float cameraY = Game.Input.CameraVertical.GetAxis(false, string.Empty);
			Vector2 strategyDelta = new Vector2(strategyX, strategyY);
			Vector2 cameraDelta = new Vector2(cameraX, cameraY);
			// A joystick rotates with one stick and moves with the other. With a mouse, holding
			// right click turns the one strategyX pair into rotation, and otherwise it moves.
			if (Game.Input.JoystickControl)
			{
				this.RotateInternal(cameraDelta);
				this.MoveInternal(strategyDelta, out forward);
			}
			else if (Game.Input.RightClick.GetButton(false, string.Empty))
			{
				this.RotateInternal(strategyDelta);
			}
			else
			{
				this.MoveInternal(strategyDelta, out forward);
			}
		}
		else
		{
			move = false;
			reverse = true;
			// On the first step after advanced control ends, player movement returns and items
			// inside a held container are checked for detaching. The item moves to the InMove
			// layer, except for the listed layers, and MovableLidPhysics gets SetLid(true, 0).
			// Clearing transformEnabled makes this block run once.
			if (this.transformEnabled)
			{
				Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
				if (this.spawn is Container)
				{
					foreach (IMovable movable in (this.spawn as Container).movables.ToList<IMovable>())
					{
						if (!Extensions.IsNull(movable.PhysicsController))
						{
							movable.PhysicsController.CheckDetach();
						}
					}
				}
				MovableBackup.SetLayer(this.spawn, LayerMask.NameToLayer("InMove"), new int[]
				{
					LayerMask.NameToLayer("Stains"),
					LayerMask.NameToLayer("ShadowMovable"),
					LayerMask.NameToLayer("Water"),
					LayerMask.NameToLayer("WaterSurface"),
					LayerMask.NameToLayer("IngredientAreaTrigger")
				});
				this.transformEnabled = false;
				this.reverseTransformEnabled = true;
				if (!Extensions.IsNull(this.spawn.PhysicsController) && this.spawn.PhysicsController is MovableLidPhysics)
				{
					(this.spawn.PhysicsController as MovableLidPhysics).SetLid(true, 0f);
				}
			}
			// The offset shrinks by 10% each step, for example 0.2, then 0.18, then 0.162. While
			// it is more than 0.01 from zero, the active item's bones are made kinematic against
			// the hand, and the original parent is saved once.
			this.mousePosTranslate = Vector3.Lerp(this.mousePosTranslate, Vector3.zero, 0.1f);
			if (this.reverseTransformEnabled && Vector3.Distance(this.mousePosTranslate, Vector3.zero) > 0.01f)
			{
				if (!Extensions.IsNull(this.spawn.PhysicsController))
				{
					if (!this._canSetPreviousTransform)
					{
						this._previousTransform = Player.Me.ActiveMovable.PhysicsController.MoveRigidbody.transform.parent;
						this._canSetPreviousTransform = true;
					}
					if (Player.Me.ActiveMovable != null)
					{
						Player.Me.ActiveMovable.PhysicsController.SetKinematicBonesWhenMove(true, Player.Me.HandSpawnPoint.transform);
					}
				}
			}
			else if (this.reverseTransformEnabled && Vector3.Distance(this.mousePosTranslate, Vector3.zero) <= 0.01f)
			{
				// Within 0.01 the offset snaps to zero and the saved parent is restored. Clicks
				// and layers then return, the lid gets SetLid(false, 0.1) and the reverse phase
				// ends.
				this.mousePosTranslate = Vector3.zero;
				if (!Extensions.IsNull(this.spawn.PhysicsController))
				{
					if (Player.Me.ActiveMovable != null && this._canSetPreviousTransform)
					{
						Player.Me.ActiveMovable.PhysicsController.SetKinematicBonesWhenMove(false, this._previousTransform);
						this._canSetPreviousTransform = false;
					}
					Game.KitchenServices.KitchenInput.EnableClick();
					MovableBackup.RevertLayer(this.spawn);
					if (this.spawn.PhysicsController is MovableLidPhysics)
					{
						(this.spawn.PhysicsController as MovableLidPhysics).SetLid(false, 0.1f);
					}
				}
				this.reverseTransformEnabled = false;
			}
			reverse = this.reverseTransformEnabled;
		}
		// One unit of accumulated rotation input is a full turn: y drives pitch around X, and x
		// drives roll around Z with the sign flipped, so mousePosRotate.x of 0.25 gives -90
		// degrees. With unscaled delta time the smoothing time is 0, so the angle effectively
		// reaches its target at once.
		this.rotXTarget = this.mousePosRotate.y * 360f;
		this.rotZTarget = this.mousePosRotate.x * -360f;
		this.rotX = Mathf.SmoothDampAngle(this.rotX, this.rotXTarget, ref this.rotVelX, (!Player.Me.UseUnscaledDeltaTime) ? 0.1f : 0f);
		this.rotZ = Mathf.SmoothDampAngle(this.rotZ, this.rotZTarget, ref this.rotVelZ, (!Player.Me.UseUnscaledDeltaTime) ? 0.1f : 0f);
		rotation = Quaternion.Euler(this.rotX, 0f, this.rotZ);
		// Each axis is clamped to its inspector range, using x as the minimum and y as the
		// maximum, and the clamped value is kept for the next step.
		this.mousePosTranslate.x = Mathf.Clamp(this.mousePosTranslate.x, this.shiftMoveClampX.x, this.shiftMoveClampX.y);
		this.mousePosTranslate.y = Mathf.Clamp(this.mousePosTranslate.y, this.shiftMoveClampY.x, this.shiftMoveClampY.y);
		this.mousePosTranslate.z = Mathf.Clamp(this.mousePosTranslate.z, this.shiftMoveClampZ.x, this.shiftMoveClampZ.y);
		position = new Vector3(this.mousePosTranslate.x, this.mousePosTranslate.y, this.mousePosTranslate.z);
	}

	/// <summary>
	/// Each unit of input adds 0.005 to the rotation accumulator. Dividing by timeScale keeps the
	/// turning rate steady in slow motion: at a timeScale of 0.5, one unit adds 0.01.
	/// </summary>
	private void RotateInternal(Vector2 delta)
	{
		this.TurnOnTransformInternal();
		if (!Player.Me.UseUnscaledDeltaTime)
		{
			this.mousePosRotate += delta * 0.005f / Time.timeScale;
		}
		else
		{
			this.mousePosRotate += delta * 0.005f;
		}
	}

	/// <summary>
	/// Horizontal input moves along x. Vertical input moves along z (depth), or along y while left
	/// click is held, which is reported through moveVertically. Input is scaled by 0.005, so a
	/// delta of 10 moves 0.05 before clamping. A throw press only sets throwInUpdate, and only if
	/// the player has the Throw ability.
	/// </summary>
	private void MoveInternal(Vector2 delta, out bool moveVertically)
	{
		if (Player.Me.HasAbilityForSchool(PlayerActionAbility.Throw) && Game.Input.Throw.GetButtonDown(false, string.Empty))
		{
			this.throwInUpdate = true;
		}
		this.TurnOnTransformInternal();
		moveVertically = Game.Input.LeftClick.GetButton(false, string.Empty);
		delta *= 0.005f;
		this.mousePosTranslateV2 = delta;
		if (!moveVertically)
		{
			this.mousePosTranslate.z = this.mousePosTranslate.z + delta.y;
		}
		else
		{
			this.mousePosTranslate.y = this.mousePosTranslate.y + delta.y;
		}
		this.mousePosTranslate.x = this.mousePosTranslate.x + delta.x;
		if (this.spawn is ProductPart)
		{
			this.PlatingNavigation();
		}
	}

	/// <summary>
	/// Marks advanced control as active and takes movement, clicking and the sight away from the
	/// player; MovaHand gives them back when control ends.
	/// </summary>
	private void TurnOnTransformInternal()
	{
		this.transformEnabled = true;
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
		Game.KitchenServices.KitchenInput.DisableClick();
		this.sightController.DisableSight();
	}

	/// <summary>
	/// Shows the sight pointing straight down only while a downward ray from the hand hits the
	/// IngredientArea layer, at any distance.
	/// </summary>
	private void PlatingNavigation()
	{
		if (this.sightController == null)
		{
			return;
		}
		int layerMask = LayerMask.GetMask(new string[]
		{
			"IngredientArea"
		});
		RaycastHit raycastHit;
		if (Physics.Raycast(base.transform.position, Vector3.down, out raycastHit, float.PositiveInfinity, layerMask))
		{
			this.sightController.transform.LookAt(this.sightController.transform.position + Vector3.down, Vector3.back);
			this.sightController.EnableSight();
		}
		else
		{
			this.sightController.DisableSight();
		}
	}

	/// <summary>
	/// The item is parented to the hand before the base registration. After that, every per-item
	/// offset and flag is reset, except mouse rotation when dontClearMouseRot is set; that flag is
	/// used up once.
	/// </summary>
	public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
	{
		toRegister.gameObject.transform.SetParent(base.gameObject.transform);
		base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
		this.itemPivotTarget = toRegister.PivotInHand;
		this.handRotate = Quaternion.identity;
		this.handPosition = Vector3.zero;
		if (!this.dontClearMouseRot)
		{
			this.mousePosRotate = default(Vector2);
		}
		else
		{
			this.dontClearMouseRot = false;
		}
		this.mousePosTranslate = default(Vector3);
		this.transformEnabled = false;
		this.reverseTransformEnabled = false;
		this.throwInUpdate = false;
		this.rotX = 0f;
		this.rotZ = 0f;
		// The animation controller pauses when the item contains an IDLE animation at index 0;
		// otherwise it resumes and crossfades to IDLE.
		if (this.ac != null)
		{
			if (toRegister.AnimationController != null && toRegister.AnimationController.Contains(MovableAnimationType.IDLE, 0))
			{
				this.ac.Pause();
			}
			else
			{
				this.ac.Resume();
				this.ac.CrossFade(MovableAnimationType.IDLE, 0);
			}
		}
		// The flag chooses between a physics joint and direct transform following.
		// UnregisterMovable removes whichever component the flag names at that moment, so the flag
		// must not change while an item is held.
		if (!this.AddKeepTransformInsteadJoint)
		{
			this.AddJoint(toRegister);
		}
		else
		{
			this.AddKeepTransform(toRegister);
		}
		// A new collision helper is added for each item, and FixedUpdate reads its undoMove flag.
		this.handCollision = toRegister.gameObject.AddComponent<PlayerHandCollision>();
		if (this.OnChangePlayerHandMovable != null)
		{
			this.OnChangePlayerHandMovable(toRegister, false);
		}
	}

	/// <summary>
	/// Detaches the item and destroys movableAsTrigger, the joint or follow component, and the
	/// collision helper. If advanced control was active, movement and clicks go back to the player.
	/// All offsets are reset before the base call, which always receives false for stayInHand.
	/// </summary>
	public override IMovable UnregisterMovable(IMovable toUnregister, bool stayInHand = false)
	{
		toUnregister.gameObject.transform.SetParent(null);
		if (this.ac != null)
		{
			this.ac.CrossFade(MovableAnimationType.IDLE, 0);
		}
		UnityEngine.Object.Destroy(this.movableAsTrigger);
		if (!this.AddKeepTransformInsteadJoint)
		{
			UnityEngine.Object.Destroy(toUnregister.PhysicsController.MoveRigidbody.GetComponent<Joint>());
		}
		else
		{
			UnityEngine.Object.Destroy(toUnregister.PhysicsController.MoveRigidbody.GetComponent<KeepTransformOnObject>());
		}
		if (this.transformEnabled)
		{
			Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
			Game.KitchenServices.KitchenInput.EnableClick();
		}
		this.handRotate = Quaternion.identity;
		this.handPosition = Vector3.zero;
		this.mousePosRotate = default(Vector2);
		this.mousePosTranslate = default(Vector3);
		this.transformEnabled = false;
		this.reverseTransformEnabled = false;
		this.throwInUpdate = false;
		this.rotX = 0f;
		this.rotZ = 0f;
		this.itemPivotTarget = Vector3.zero;
		this.handCollision = null;
		UnityEngine.Object.Destroy(toUnregister.gameObject.GetComponent<PlayerHandCollision>());
		if (this.OnChangePlayerHandMovable != null)
		{
			this.OnChangePlayerHandMovable(toUnregister, true);
		}
		return base.UnregisterMovable(toUnregister, false);
	}

	/// <summary>
	/// Reuses a ConfigurableJoint on the item's moving rigidbody or adds one, and connects it to
	/// the hand at a zero anchor. All six axes are limited using limits, springs and drives from
	/// the item's physics controller. The X angular range runs from -angularLimit to +angularLimit.
	/// Linear drives are capped at noHandMoveMaximumForce, and the break force is 1e6.
	/// </summary>
	private void AddJoint(IMovable movable)
	{
		this.joint = movable.PhysicsController.MoveRigidbody.gameObject.GetComponent<ConfigurableJoint>();
		if (this.joint == null)
		{
			this.joint = movable.PhysicsController.MoveRigidbody.gameObject.AddComponent<ConfigurableJoint>();
		}
		// When the moving rigidbody is on a different object from the physics controller, a
		// PlayerHandJoint placed there keeps a link back to the item.
		if (movable.PhysicsController.gameObject != movable.PhysicsController.MoveRigidbody.gameObject)
		{
			movable.PhysicsController.MoveRigidbody.gameObject.AddComponent<PlayerHandJoint>().movable = movable;
		}
		this.joint.autoConfigureConnectedAnchor = false;
		this.joint.connectedBody = this.playerHandRigidbody;
		this.joint.connectedAnchor = Vector3.zero;
		this.joint.anchor = movable.RotateOffset;
		this.joint.xMotion = ConfigurableJointMotion.Limited;
		this.joint.yMotion = ConfigurableJointMotion.Limited;
		this.joint.zMotion = ConfigurableJointMotion.Limited;
		this.joint.angularXMotion = ConfigurableJointMotion.Limited;
		this.joint.angularYMotion = ConfigurableJointMotion.Limited;
		this.joint.angularZMotion = ConfigurableJointMotion.Limited;
		SoftJointLimit linearLimit = this.joint.linearLimit;
		linearLimit.limit = movable.PhysicsController.linearLimit;
		linearLimit.bounciness = 1f;
		this.joint.linearLimit = linearLimit;
		SoftJointLimitSpring linearLimitSpring = this.joint.linearLimitSpring;
		linearLimitSpring.spring = movable.PhysicsController.linearSpring;
		linearLimitSpring.damper = movable.PhysicsController.linearDamper;
		this.joint.linearLimitSpring = linearLimitSpring;
		SoftJointLimit lowAngularXLimit = this.joint.lowAngularXLimit;
		lowAngularXLimit.limit = -movable.PhysicsController.angularLimit;
		this.joint.lowAngularXLimit = lowAngularXLimit;
		SoftJointLimit highAngularXLimit = this.joint.highAngularXLimit;
		highAngularXLimit.limit = movable.PhysicsController.angularLimit;
		this.joint.highAngularXLimit = highAngularXLimit;
		SoftJointLimit angularYLimit = this.joint.angularYLimit;
		angularYLimit.limit = movable.PhysicsController.angularLimit;
		this.joint.angularYLimit = angularYLimit;
		SoftJointLimit angularZLimit = this.joint.angularZLimit;
		angularZLimit.limit = movable.PhysicsController.angularLimit;
		this.joint.angularZLimit = angularZLimit;
		SoftJointLimitSpring angularXLimitSpring = this.joint.angularXLimitSpring;
		angularXLimitSpring.spring = movable.PhysicsController.angularSpring;
		angularXLimitSpring.damper = movable.PhysicsController.angularDamper;
		this.joint.angularXLimitSpring = angularXLimitSpring;
		SoftJointLimitSpring angularYZLimitSpring = this.joint.angularYZLimitSpring;
		angularYZLimitSpring.spring = movable.PhysicsController.angularSpring;
		angularYZLimitSpring.damper = movable.PhysicsController.angularDamper;
		this.joint.angularYZLimitSpring = angularYZLimitSpring;
		JointDrive xDrive = this.joint.xDrive;
		xDrive.positionSpring = movable.PhysicsController.linearDriveSpring;
		xDrive.positionDamper = movable.PhysicsController.linearDriveDamper;
		xDrive.maximumForce = this.noHandMoveMaximumForce;
		this.joint.xDrive = xDrive;
		JointDrive yDrive = this.joint.yDrive;
		yDrive.positionSpring = movable.PhysicsController.linearDriveSpring;
		yDrive.positionDamper = movable.PhysicsController.linearDriveDamper;
		yDrive.maximumForce = this.noHandMoveMaximumForce;
		this.joint.yDrive = yDrive;
		JointDrive zDrive = this.joint.zDrive;
		zDrive.positionSpring = movable.PhysicsController.linearDriveSpring;
		zDrive.positionDamper = movable.PhysicsController.linearDriveDamper;
		zDrive.maximumForce = this.noHandMoveMaximumForce;
		this.joint.zDrive = zDrive;
		this.joint.rotationDriveMode = RotationDriveMode.Slerp;
		JointDrive slerpDrive = this.joint.slerpDrive;
		slerpDrive.positionSpring = movable.PhysicsController.angularDriveSpring;
		slerpDrive.positionDamper = movable.PhysicsController.angularDriveDamper;
		this.joint.slerpDrive = slerpDrive;
		this.joint.massScale = movable.PhysicsController.massScale;
		this.joint.breakForce = 1000000f;
	}

	private void AddKeepTransform(IMovable movable)
	{
		KeepTransformOnObject keepTransformOnObject = movable.PhysicsController.MoveRigidbody.gameObject.AddComponent<KeepTransformOnObject>();
		// The offset is the negated RotateOffset, the value the joint path uses as its anchor.
		keepTransformOnObject.SetAdditionalOffset(-1f * movable.RotateOffset);
		keepTransformOnObject.SetTarget(base.transform);
	}

	/// <summary>
	/// Coroutine that raises the joint's Y position spring from 0 by deltaTime times speed each
	/// frame, and stops early if the joint is destroyed. For example, a speed of 100 at 60 fps
	/// raises it by about 1.67 per frame.
	/// </summary>
	private IEnumerator SetYDriveSpring(ConfigurableJoint joint, float targetSpring, float speed)
	{
		for (float s = 0f; s < targetSpring; s += Time.deltaTime * speed)
		{
			if (joint == null)
			{
				yield break;
			}
			JointDrive yDrive = joint.yDrive;
			yDrive.positionSpring = s;
			joint.yDrive = yDrive;
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Snaps the follow target to the hand's pose and moves the rigidbody there, so the next
	/// FixedUpdate starts with no gap between them.
	/// </summary>
	public void ResetFollowObjectTransform()
	{
		this.followThis.position = base.transform.position;
		this.followThis.rotation = base.transform.rotation;
		this.playerHandRigidbody.MovePosition(this.followThis.position);
		this.playerHandRigidbody.MoveRotation(this.followThis.rotation);
	}

	/// <summary>
	/// Invoked with the item, passing false after registering and true after unregistering.
	/// </summary>
	public Action<IMovable, bool> OnChangePlayerHandMovable;

	/// <summary>
	/// The anchor the hand follows; FixedUpdate skips placement when it is null or shouldFollow is
	/// false.
	/// </summary>
	public Transform followThis;

	public float followTime;

	public MovableAnimationController ac;

	public GameObject movableAsTrigger;

	/// <summary>
	/// Minimum (x) and maximum (y) of the hand's offset on each axis.
	/// </summary>
	public Vector2 shiftMoveClampX;

	public Vector2 shiftMoveClampY;

	public Vector2 shiftMoveClampZ;

	private Rigidbody playerHandRigidbody;

	private SightController sightController;

	/// <summary>
	/// Offset from followThis in the base frame, produced by MovaHand.
	/// </summary>
	private Vector3 handPosition;

	/// <summary>
	/// Pivot of the current item in hand space, set on register and cleared on unregister.
	/// </summary>
	[NonSerialized]
	public Vector3 itemPivotTarget;

	private Vector3 currentItemPivot;

	private Vector3 itemPivotSpeed;

	/// <summary>
	/// Accumulated rotation input, where one unit is a full turn.
	/// </summary>
	[HideInInspector]
	public Vector2 mousePosRotate;

	/// <summary>
	/// The last scaled move input, overwritten on each MoveInternal call.
	/// </summary>
	[HideInInspector]
	public Vector2 mousePosTranslateV2;

	private float rotVelX;

	private float rotVelZ;

	private float rotX;

	private float rotXTarget;

	private float rotZ;

	private float rotZTarget;

	private Vector3 velTrans;

	private Vector3 transVec;

	private Vector3 transVecTarget;

	/// <summary>
	/// Accumulated local offset, clamped every step and shrunk to zero after control ends.
	/// </summary>
	private Vector3 mousePosTranslate;

	/// <summary>
	/// True while advanced control is applying input.
	/// </summary>
	private bool transformEnabled;

	/// <summary>
	/// True from the end of advanced control until the offset falls within 0.01.
	/// </summary>
	private bool reverseTransformEnabled;

	private bool throwInUpdate;

	/// <summary>
	/// When set, the next RegisterMovable keeps mousePosRotate and clears this flag.
	/// </summary>
	public bool dontClearMouseRot;

	private ConfigurableJoint joint;

	/// <summary>
	/// Cap on each linear drive of the joints made by AddJoint.
	/// </summary>
	public float noHandMoveMaximumForce;

	private Quaternion handRotate = Quaternion.identity;

	private PlayerHandCollision handCollision;

	/// <summary>
	/// Pose before the latest move, restored when the collision helper asks for an undo.
	/// </summary>
	private Vector3 lastPos;

	private Quaternion lastRot;

	[SerializeField]
	private List<Renderer> tableShadowRenderers = new List<Renderer>();

	/// <summary>
	/// Parent of the active item's moving rigidbody, saved when kinematic bones are first set and
	/// passed back when they are cleared.
	/// </summary>
	private bool _canSetPreviousTransform;

	private Transform _previousTransform;

	/// <summary>
	/// Chooses KeepTransformOnObject over a joint for attaching items.
	/// </summary>
	public bool AddKeepTransformInsteadJoint;

	public float maxVelocityMagnitude = 3.6f;

	/// <summary>
	/// Fraction of the way toward its target rotation that the hand turns each physics step.
	/// </summary>
	public float lerpT = 0.5f;

	public bool shouldFollow = true;

	/// <summary>
	/// Outputs of MovaHand, cleared at the start of each FixedUpdate.
	/// </summary>
	private bool move;

	private bool reverse;

	private bool forward;
}
