/*
 * Skewers product parts onto a stick, stacking each one along the attach point's up axis.
 * AttachProductPart animates a part in two moves with input locked, while InstantAttachProductPart
 * and the load queue place parts at once. Every attach pushes an attach-point snapshot, a mask box
 * collider and a collision-prediction copy onto per-skewer collections. DetachProductPart pops
 * these in reverse order, so attach and detach must stay strictly last-in, first-out. CanBeAttach
 * gates attaching on product rules, skewer tilt and how high the attach point has climbed, and
 * Update lets the player take the last part off onto a table or container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanleTix;


public class Skewer : MovableTool
{
	/// <summary>
	/// Upper limit for the attach point's local y; once it rises past this, IsAttachPointInRange
	/// rejects further parts.
	/// </summary>
	[SerializeField]
	protected float maximalAttachPoint = 0.08f;

	/// <summary>
	/// Largest allowed world-height difference of point over handle in CanPipetteBeUsed.
	/// </summary>
	[SerializeField]
	private float maxDeltaY = 0.15f;

	/// <summary>
	/// Euler presets chosen by GetTargetRotation according to which unrotated bounds axis of a part
	/// is thinnest.
	/// </summary>
	[SerializeField]
	private Vector3 smallestXRotation = new Vector3(0f, 0f, 90f);

	[SerializeField]
	private Vector3 smallestYRotation = new Vector3(0f, 90f, 0f);

	[SerializeField]
	private Vector3 smallestZRotation = new Vector3(90f, 0f, 0f);

	[SerializeField]
	[Header("Skewer")]
	private skewerType currentType;

	[SerializeField]
	private BoxCollider stickCollider;

	[SerializeField]
	private BoxCollider baseCollider;

	[SerializeField]
	protected Transform attachPoint;

	[SerializeField]
	private SkewerAttachSpawnPoint spawnPoint;

	[SerializeField]
	private SpawnPoint productGlidePoint;

	[SerializeField]
	private Vector3 baseAttachmentPosition;

	[SerializeField]
	private Transform handleTransform;

	[SerializeField]
	private Transform pointTransform;

	public enum skewerType
	{
		wooden,
		grill
	}

	private class AttachData
	{
		public ProductPart productPart;

		public Quaternion rotation;
	}

	[SerializeField]
	protected List<ProductPart> attachedProducts = new List<ProductPart>();

	[SerializeField]
	protected List<int> uniqueProducts = new List<int>();

	[SerializeField]
	protected List<int> blockedProducts = new List<int>();

	[SerializeField]
	protected List<int> blockedWholeProducts = new List<int>();

	/// <summary>
	/// One mask collider per attached part, popped in DetachProductPart, so its order mirrors
	/// attachedProducts.
	/// </summary>
	protected Stack<BoxCollider> createdMaskCollider = new Stack<BoxCollider>();

	protected List<GameObject> copiedPredictionMeshColliders = new List<GameObject>();

	protected List<GameObject> copiedMeshColliders = new List<GameObject>();

	/// <summary>
	/// Local attach-point positions saved before each attach; DetachProductPart restores and
	/// removes the last entry.
	/// </summary>
	protected List<Vector3> attachPointHistory = new List<Vector3>();

	private Coroutine loadCoroutine;

	private const int attachedObjectLayerID = 27;

	private const int thermalCheckerAreaLayerID = 10;

	private const int createdMaskColliderID = 9;

	private const int ingredientLayerID = 10;

	private ConfigurableJoint configurableJoint;

	private Rigidbody rigidbody;

	private const float executeThresholdAngle = 3f;

	/// <summary>
	/// Shrinks each stacking offset to 97% of the part thickness, so neighbouring parts sit
	/// slightly into each other.
	/// </summary>
	protected const float attachPointScale = 0.97f;

	protected string baseTag;

	public ProductPart GizmosObject;

	private bool isAttaching;

	/// <summary>
	/// Load-time parts keyed by their saved index; AttachProductFromQueue walks the keys from 0
	/// upward.
	/// </summary>
	private Dictionary<int, AttachData> toAttach = new Dictionary<int, AttachData>();

	public skewerType Type
	{
		get
		{
			return currentType;
		}
	}

	public SkewerAttachSpawnPoint AttachSpawnPoint
	{
		get
		{
			return spawnPoint;
		}
	}

	public List<int> BlockedProducts
	{
		get
		{
			return blockedProducts;
		}
	}

	public List<int> BlockedWholeProducts
	{
		get
		{
			return blockedWholeProducts;
		}
	}

	public List<ProductPart> AttachedProducts
	{
		get
		{
			return attachedProducts;
		}
	}

	[ContextMenu("MoveProductPartToGizmosPoint")]
	public void MoveProductPartToGizmosPoint()
	{
		// Editor helper that previews where GizmosObject would end up as the next part.
		GizmosObject.transform.position = GetAttachPoint(GizmosObject, true);
	}

	public void OnDrawGizmos()
	{
		if (!(GizmosObject == null))
		{
			// Draws a cyan line and a green box the size of GizmosObject's bounds at its end
			// point, for tuning in the scene view.
			Debug.DrawLine(attachPoint.transform.position, GetAttachPoint(GizmosObject, true), Color.cyan);
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(GetAttachPoint(GizmosObject, true), GizmosObject.myRenderer.bounds.size);
		}
	}

	public override void Awake()
	{
		base.Awake();
		// baseTag is captured here so Update and DetachProductPart can restore the skewer's
		// original tag after swapping it.
		Game.SaveLoadManager.RegisterToSave(this);
		rigidbody = GetComponent<Rigidbody>();
		baseTag = gameObject.tag;
	}

	public Vector3 GetLocalAttachPoint(ProductPart productPart)
	{
		// Reports the full-thickness point once more than one part is attached, and the
		// half-thickness point otherwise.
		return base.transform.InverseTransformPoint(GetAttachPoint(productPart, attachedProducts.Count > 1));
	}

	/// <summary>
	/// Computes the point one part's thickness above the current attach point along its up axis.
	/// Thickness is the smallest renderer bounds size, measured with the part briefly at identity
	/// rotation so the result does not depend on its current tilt. For an uncut part with a
	/// non-zero CustomSize, CustomSize.z is used instead. Example: thickness 0.04, endPoint false
	/// gives 0.04 * 0.5 * 0.97 = 0.0194 above; endPoint true gives 0.0388.
	/// </summary>
	public virtual Vector3 GetAttachPoint(ProductPart productPart, bool endPoint = true)
	{
		CustomSkewerSettings customSkewerSettings = null;
		if (productPart.Sliceable.CutCount == 0)
		{
			customSkewerSettings = productPart.GetComponent<CustomSkewerSettings>();
		}
		Quaternion rotation = productPart.transform.rotation;
		productPart.transform.rotation = Quaternion.identity;
		float partThickness = Mathf.Min(productPart.myRenderer.bounds.size.x, productPart.myRenderer.bounds.size.y, productPart.myRenderer.bounds.size.z);
		// Both paths restore the saved rotation before returning.
		if (customSkewerSettings != null && customSkewerSettings.CustomSize != Vector3.zero)
		{
			productPart.transform.rotation = rotation;
			return attachPoint.position + attachPoint.up * (customSkewerSettings.CustomSize.z * (endPoint ? 1f : 0.5f) * attachPointScale);
		}
		productPart.transform.rotation = rotation;
		return attachPoint.position + attachPoint.up * (partThickness * (endPoint ? 1f : 0.5f) * attachPointScale);
	}

	/// <summary>
	/// Attaches parts one after another, each starting in the previous part's completion callback.
	/// The list passed in is consumed, with items removed from its front. onComplete runs once,
	/// when the list is empty or CanBeAttach (called with no part) refuses.
	/// </summary>
	public virtual void AttachProductParts(List<ProductPart> productParts, Action onComplete = null)
	{
		if (productParts.Count == 0 || !CanBeAttach())
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		ProductPart productPart = productParts[0];
		productParts.RemoveAt(0);
		AttachProductPart(productPart, delegate
		{
			AttachProductParts(productParts, onComplete);
		});
	}

	/// <summary>
	/// Returns early, without calling onComplete, if the part is already attached or blocked from
	/// the skewer.
	/// </summary>
	public void AttachProductPart(ProductPart productPart, Action onComplete = null)
	{
		if (AttachedProducts.Contains(productPart))
		{
			return;
		}
		if (productPart.BlockSpearOnSkewer)
		{
			return;
		}
		// Input, photo mode and the skewer's own rigidbody stay locked until the inner callback
		// calls Unlock.
		Lock();
		productPart.PhysicsController.MoveRigidbody.isKinematic = true;
		// Snapshot taken before the attach point moves, so a later detach can put it back.
		attachPointHistory.Add(attachPoint.transform.localPosition);
		// The waits and moves below are all asynchronous; the collision ignore and kinematic setup
		// run a frame later. The part first glides to productGlidePoint, then moves to a temporary
		// spawn point at its half-thickness attach point, parented to the skewer.
		Game.Coroutines.StartWaitForNextFrame(delegate
		{
			SetIgnoreCollisionWithStickCollider(productPart.gameObject);
			PhysicsController.MoveRigidbody.isKinematic = true;
			productGlidePoint.transform.rotation = GetTargetRotation(productPart);
			Singleton<ActionsManager>.Me.Move(productPart, productGlidePoint, delegate
			{
				Vector3 attachPoint = GetAttachPoint(productPart, false);
				SpawnPoint attachSpawnPoint = SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(attachPoint);
				attachSpawnPoint.transform.SetParent(transform);
				attachSpawnPoint.transform.position = attachPoint;
				attachSpawnPoint.transform.rotation = GetTargetRotation(productPart);
				Singleton<ActionsManager>.Me.Move(productPart, attachSpawnPoint, delegate
				{
					// Finalization order matters: rotation is reset before bones are processed and
					// then set to the target. Parenting happens before the collider copies, and
					// SetAttachPointAfterAddProductPart moves the attach point only after the mask
					// collider was sized from the part.
					ResetRotation(productPart);
					DetachFromContainer(productPart);
					SetThermalCheckerLayer(productPart);
					ChangeRigidbodyStateFromAttachedPart(productPart, true);
					AttachedProducts.Add(productPart);
					ProcessAttachingProductWithBones(productPart);
					RotateObject(productPart);
					productPart.gameObject.transform.SetParent(transform);
					CopyColliders(productPart, attachPoint, GetTargetRotation(productPart));
					AddMaskBoxCollider(productPart);
					SetAttachPointAfterAddProductPart(productPart);
					productPart.OwnerSkewer = this;
					RefreshCustomOutline(productPart);
					SetLayer(productPart);
					AddVirtualSphereHandler(productPart);
					// Unlock runs before onComplete, so a chained attach from AttachProductParts
					// locks again cleanly.
					Unlock();
					if (onComplete != null)
					{
						onComplete();
					}
					productPart.ShowOutline(false);
					// The attached layer set by SetLayer lasts only until the next frame, when
					// RevertLayer restores it.
					Game.Coroutines.StartWaitForNextFrame(delegate
					{
						RevertLayer(productPart);
					});
				});
			});
		});
	}

	/// <summary>
	/// Only parts with JointCorrections are processed. Paint data is looked for on direct children
	/// and taken from the first child that has it. After TransformSkinnedIfNeeded, that data is
	/// copied onto the root with the root's MeshFilter mesh.
	/// </summary>
	private void ProcessAttachingProductWithBones(ProductPart productPart)
	{
		if (!(productPart.GetComponent<JointCorrections>() == null))
		{
			PaintData paintData = null;
			foreach (Transform item in productPart.transform)
			{
				paintData = item.GetComponent<PaintData>();
				if (paintData != null)
				{
					break;
				}
			}
			productPart.TransformSkinnedIfNeeded();
			if (paintData != null)
			{
				PaintData copiedPaintData = productPart.gameObject.AddComponent<PaintData>();
				copiedPaintData.Resolution = paintData.Resolution;
				copiedPaintData.Multiplier = paintData.Multiplier;
				copiedPaintData.Id = paintData.Id;
				copiedPaintData.ShouldDisableCollider = false;
				copiedPaintData.StainMask = paintData.StainMask;
				copiedPaintData.Mesh = productPart.GetComponent<MeshFilter>().mesh;
			}
			productPart.TransformProductPartAfterCut(1);
		}
	}

	/// <summary>
	/// Same bookkeeping as AttachProductPart, but done in one frame with no move, input lock,
	/// outline or layer change, as the load queue needs. A customRotation equal to
	/// default(Quaternion), all zeros rather than identity, means the computed target rotation is
	/// used.
	/// </summary>
	public void InstantAttachProductPart(ProductPart productPart, Quaternion customRotation = default(Quaternion))
	{
		if (AttachedProducts.Contains(productPart))
		{
			return;
		}
		if (productPart.BlockSpearOnSkewer)
		{
			return;
		}
		attachPointHistory.Add(attachPoint.transform.localPosition);
		// Taken before SetAttachPointAfterAddProductPart moves the attach point; the part is
		// placed here at the end.
		Vector3 attachPosition = GetAttachPoint(productPart, false);
		productGlidePoint.transform.rotation = GetTargetRotation(productPart);
		SetIgnoreCollisionWithStickCollider(productPart.gameObject);
		ResetRotation(productPart);
		DetachFromContainer(productPart);
		SetThermalCheckerLayer(productPart);
		ChangeRigidbodyStateFromAttachedPart(productPart, true);
		AttachedProducts.Add(productPart);
		ProcessAttachingProductWithBones(productPart);
		if (customRotation != default(Quaternion))
		{
			productPart.transform.rotation = customRotation;
		}
		else
		{
			RotateObject(productPart);
		}
		productPart.gameObject.transform.SetParent(base.transform);
		CopyColliders(productPart, attachPosition, GetTargetRotation(productPart));
		AddMaskBoxCollider(productPart);
		SetAttachPointAfterAddProductPart(productPart);
		productPart.OwnerSkewer = this;
		productPart.transform.position = attachPosition;
		AddVirtualSphereHandler(productPart);
	}

	/// <summary>
	/// Undoes the most recent attach: the mask collider, prediction copy and attach-point snapshot
	/// are taken from the ends of their collections. It therefore expects productPart to be the
	/// last attached part, as Update passes. Mesh collider copies may be absent, so LastOrDefault
	/// yields null and that destroy is skipped.
	/// </summary>
	public virtual void DetachProductPart(ProductPart productPart, SpawnPoint detatchPosition)
	{
		AttachedProducts.Remove(productPart);
		BoxCollider maskCollider = createdMaskCollider.Pop();
		GameObject predictionMeshCollider = copiedPredictionMeshColliders.Last();
		GameObject meshCollider = copiedMeshColliders.LastOrDefault();
		copiedPredictionMeshColliders.Remove(predictionMeshCollider);
		copiedMeshColliders.Remove(meshCollider);
		UnityEngine.Object.Destroy(maskCollider);
		UnityEngine.Object.Destroy(predictionMeshCollider);
		if (meshCollider != null)
		{
			UnityEngine.Object.Destroy(meshCollider);
		}
		SkewerProductPartVirtualSphereHandler sphereHandler = productPart.gameObject.GetComponent<SkewerProductPartVirtualSphereHandler>();
		if (sphereHandler != null)
		{
			sphereHandler.Deinitialize();
			UnityEngine.Object.Destroy(sphereHandler);
		}
		if (customOutline.Contains(productPart.myRenderer))
		{
			customOutline.Remove(productPart.myRenderer);
		}
		attachPoint.transform.localPosition = attachPointHistory.Last();
		attachPointHistory.RemoveAt(attachPointHistory.Count - 1);
		productPart.transform.SetParent(null);
		// The part takes the skewer's own original tag here.
		productPart.gameObject.tag = baseTag;
		// These transforms are unparented before the move begins.
		foreach (Transform item in productPart.NullParentWhenInHand)
		{
			item.transform.SetParent(null);
		}
		// Physics and colliders return only after the move finishes, so the part does not collide
		// while travelling.
		Singleton<ActionsManager>.Me.Move(productPart, detatchPosition, delegate
		{
			ChangeRigidbodyStateFromAttachedPart(productPart);
			Collider[] colliders = productPart.GetComponentsInChildren<Collider>();
			productPart.OwnerSkewer = null;
			for (int i = 0; i < colliders.Count(); i++)
			{
				colliders.ElementAt(i).enabled = true;
			}
		});
	}

	/// <summary>
	/// Each setting here is undone by Unlock; the two must stay paired.
	/// </summary>
	private void Lock()
	{
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
		Game.KitchenServices.KitchenInput.IsLocked = true;
		Game.KitchenServices.KitchenInput.DisableClick();
		Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
		Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;
		Player.Me.HandSpawnPoint.shouldFollow = false;
		rigidbody.isKinematic = true;
	}

	private void Unlock()
	{
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
		Game.KitchenServices.KitchenInput.IsLocked = false;
		Game.KitchenServices.KitchenInput.EnableClick();
		Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
		Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;
		Player.Me.HandSpawnPoint.shouldFollow = true;
		rigidbody.isKinematic = false;
	}

	private void RefreshCustomOutline(ProductPart productPart)
	{
		customOutline.Add(productPart.myRenderer);
	}

	public override void Update()
	{
		if (GameManager.Paused)
		{
			return;
		}
		// Swaps the skewer and its direct children to the input ignore tag while the player is
		// using the container that owns it, and restores baseTag otherwise.
		if (Game.KitchenServices.KitchenInput.CurrentHovered == this && Player.Me.ActiveMovable == null)
		{
			Game.Input.LeftClick.ShowUIHint("tut_pickup");
		}
		if (Owner != null && Player.Me.ActiveContainer != null && Player.Me.ActiveContainer == Owner)
		{
			gameObject.tag = KitchenInputService.IgnoreTag;
			foreach (Transform item in base.transform)
			{
				item.gameObject.tag = KitchenInputService.IgnoreTag;
			}
		}
		else
		{
			gameObject.tag = baseTag;
			foreach (Transform child in base.transform)
			{
				child.gameObject.tag = baseTag;
			}
		}
		// Take-off applies only to the last attached part, and only when no GUI window is open and
		// the skewer holds at least one part.
		if (CS.GUI.GUIGenericWindow.AnyWindowActive || AttachedProducts.Count <= 0)
		{
			return;
		}
		CannedProductPart cannedProductPart = AttachedProducts.Last() as CannedProductPart;
		// The skewer must be in hand, something must be hovered, and the top part must not be a
		// canned part with detaching blocked.
		if (Player.Me.ActiveMovable == this && Game.KitchenServices.KitchenInput.CurrentHovered != null && (cannedProductPart == null || !cannedProductPart.IsDetachingBlocked))
		{
			TableSpawnPoint tableSpawnPoint = Game.KitchenServices.KitchenInput.CurrentHovered as TableSpawnPoint;
			if (tableSpawnPoint != null)
			{
				if (Game.Input.SpecialAction.GetButtonDown(true, "tut_take_off"))
				{
					DetachProductPart(AttachedProducts.Last(), tableSpawnPoint);
				}
			}
			else if (Game.KitchenServices.KitchenInput.CurrentHovered is Container && Game.Input.SpecialAction.GetButtonDown(true, "tut_take_off"))
			{
				DetachProductPart(AttachedProducts.Last(), ((Container)Game.KitchenServices.KitchenInput.CurrentHovered).MainSpawnPoint);
			}
		}
	}

	/// <summary>
	/// Only Regular and WithBones products can be attached; other types return false. A canned part
	/// needs an empty skewer and no cuts, and nothing else can join once a canned part is on. A
	/// unique ID only attaches to an empty skewer and then blocks every later part. Blocked IDs are
	/// always refused, and blocked-whole IDs only while uncut. With a null part only the
	/// skewer-wide checks run.
	/// </summary>
	public virtual bool CanBeAttach(ProductPart productPart = null, ProductType productType = ProductType.Regular)
	{
		switch (productType)
		{
		case ProductType.Regular:
		case ProductType.WithBones:
			if (productPart != null)
			{
				if (productPart as CannedProductPart != null && (AttachedProducts.Count > 0 || productPart.Sliceable.CutCount != 0) || AttachedProducts.Any((ProductPart attachedProduct) => attachedProduct as CannedProductPart != null))
				{
					return false;
				}
				if (attachedProducts.Count > 0 && uniqueProducts.Contains(productPart.ID))
				{
					return false;
				}
				if (blockedProducts.Contains(productPart.ID))
				{
					return false;
				}
				if (blockedWholeProducts.Contains(productPart.ID) && productPart.Sliceable.CutCount == 0)
				{
					return false;
				}
			}
			// Also locks the joint's angular X motion as a side effect of checking.
			CheckJointConfiguration();
			if (!IsCorrectRotation())
			{
				return false;
			}
			if (attachedProducts.Any((ProductPart x) => uniqueProducts.Contains(x.ID)))
			{
				return false;
			}
			return IsAttachPointInRange();
		default:
			return false;
		}
	}

	/// <summary>
	/// Example: with the default limit 0.08, a local y of 0.08 still passes and 0.081 fails.
	/// </summary>
	protected virtual bool IsAttachPointInRange()
	{
		return !(attachPoint.transform.localPosition.y > maximalAttachPoint);
	}

	private void CheckJointConfiguration()
	{
		if (configurableJoint == null)
		{
			configurableJoint = GetComponent<ConfigurableJoint>();
		}
		if (configurableJoint != null && configurableJoint.angularXMotion != ConfigurableJointMotion.Locked)
		{
			configurableJoint.angularXMotion = ConfigurableJointMotion.Locked;
		}
	}

	public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		base.OnMoveEnd(to, offset);
		StartCoroutine(ResetContainsTrigger());
	}

	/// <summary>
	/// The contains trigger is off from the end of a move until the end of that frame, then on
	/// again.
	/// </summary>
	private IEnumerator ResetContainsTrigger()
	{
		PhysicsController.myContainsTrigger.enabled = false;
		yield return new WaitForEndOfFrame();
		PhysicsController.myContainsTrigger.enabled = true;
	}

	public override void OnLeftClick()
	{
		if (!CanBeClicked)
		{
			return;
		}
		if (!Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpTools))
		{
			return;
		}
		ContextObjectData skewerContextData = gameObject.GetComponent<ContextObjectData>();
		// Empty hands, or an active container, run the skewer's context alone after releasing it
		// from its spawn point. Otherwise the held object's context is paired with the skewer's.
		if (Player.Me.ActiveMovable == null || Player.Me.ActiveContainer != null)
		{
			if (OwnerSpawnPoint != null)
			{
				OwnerSpawnPoint.UnregisterMovable(this, false);
			}
			Singleton<ContextStrategyController>.Me.Execute(null, skewerContextData);
		}
		else
		{
			ContextObjectData heldContextData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
			Singleton<ContextStrategyController>.Me.Execute(heldContextData, skewerContextData);
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		// While holding something, the skewer highlights only if a context action is available or
		// the held item is a Container.
		if (Player.Me.ActiveMovable != null)
		{
			if (Singleton<ContextStrategyController>.Me.IsAvailableContext() || Player.Me.ActiveMovable is Container)
			{
				ShowOnHover(over, beforeClick);
			}
			else
			{
				ShowOnHover(false, false);
			}
		}
		else
		{
			ShowOnHover(over, beforeClick);
		}
	}

	/// <summary>
	/// Local Euler angles come in 0..360, so values over 180 are folded to their distance from 360.
	/// Example: x = 358 becomes 2, which is under the 3 degree threshold. Both x and z must be
	/// within it.
	/// </summary>
	public virtual bool IsCorrectRotation()
	{
		float tiltX = Mathf.Abs(base.transform.localEulerAngles.x);
		if (tiltX > 180f)
		{
			tiltX = 360f - tiltX;
		}
		float tiltZ = Mathf.Abs(base.transform.localEulerAngles.z);
		if (tiltZ > 180f)
		{
			tiltZ = 360f - tiltZ;
		}
		if (Mathf.Abs(tiltX) < executeThresholdAngle && Mathf.Abs(tiltZ) < executeThresholdAngle)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs at least one attached part; when both transforms are set, the point must also be less
	/// than maxDeltaY above the handle. Example: point y 1.2, handle y 1.0 gives 0.2, which is not
	/// below 0.15, so false.
	/// </summary>
	public bool CanPipetteBeUsed()
	{
		bool pointLowEnough = true;
		if (pointTransform != null && handleTransform != null)
		{
			pointLowEnough = pointTransform.position.y - handleTransform.position.y < maxDeltaY;
		}
		return AttachedProducts.Any() && pointLowEnough;
	}

	private void ResetRotation(ProductPart productPart)
	{
		productPart.transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Releases the part from the contains trigger of a Container it sits in, if any.
	/// </summary>
	private void DetachFromContainer(ProductPart productPart)
	{
		Container container = productPart.AttachedMovable as Container;
		if (container != null)
		{
			container.ContainsTrigger.Detach(productPart.PhysicsController, productPart.PhysicsController.MovableBackup);
		}
	}

	/// <summary>
	/// Adds a box at the part's pose on its own child object, sized from CustomClickableBoxSize
	/// when non-zero or else from the world renderer bounds. Pushed so DetachProductPart pops it in
	/// reverse order.
	/// </summary>
	private void AddMaskBoxCollider(ProductPart productPart)
	{
		GameObject maskObject = new GameObject
		{
			transform = 
			{
				position = productPart.transform.position,
				rotation = productPart.transform.rotation
			}
		};
		maskObject.transform.SetParent(base.transform);
		maskObject.layer = createdMaskColliderID;
		BoxCollider boxCollider = maskObject.AddComponent<BoxCollider>();
		CustomSkewerSettings customSettings = productPart.GetComponent<CustomSkewerSettings>();
		if (customSettings != null && customSettings.CustomClickableBoxSize != Vector3.zero)
		{
			boxCollider.size = customSettings.CustomClickableBoxSize;
		}
		else
		{
			boxCollider.size = productPart.myRenderer.bounds.size;
		}
		createdMaskCollider.Push(boxCollider);
	}

	/// <summary>
	/// Clones the part's collision-prediction object, keeping world pose, and sets it at the given
	/// pose under the skewer as solid colliders. All non-Collider, non-Transform components are
	/// removed from it, and it is recorded for detach. The part's own colliders, except its
	/// contains trigger, are then disabled until DetachProductPart re-enables them.
	/// </summary>
	private void CopyColliders(ProductPart productPart, Vector3 copiedColliderPosition, Quaternion copiedColliderRotation)
	{
		CollisionPredictionController collisionPredictionController = productPart?.PhysicsController?.CPController;
		Collider[] colliders = productPart.GetComponentsInChildren<Collider>();
		if (collisionPredictionController != null)
		{
			GameObject predictionCollider = UnityEngine.Object.Instantiate(collisionPredictionController, productPart.transform, true).gameObject;
			Component[] components = predictionCollider.GetComponents<Component>();
			predictionCollider.transform.position = copiedColliderPosition;
			predictionCollider.transform.rotation = copiedColliderRotation;
			predictionCollider.layer = ingredientLayerID;
			predictionCollider.transform.SetParent(base.transform, true);
			Collider[] copiedColliders = predictionCollider.GetComponents<Collider>();
			foreach (Collider copiedCollider in copiedColliders)
			{
				copiedCollider.enabled = true;
				copiedCollider.isTrigger = false;
			}
			copiedPredictionMeshColliders.Add(predictionCollider);
			// Components were listed before this loop; Destroy takes effect at the end of the
			// frame.
			for (int i = 0; i < components.Length; i++)
			{
				Component component = components[i];
				if (!(component is Collider) && !(component is Transform))
				{
					UnityEngine.Object.Destroy(component);
				}
			}
			Rigidbody copyRigidbody = predictionCollider.GetComponent<Rigidbody>();
			if (copyRigidbody != null)
			{
				UnityEngine.Object.Destroy(copyRigidbody);
			}
		}
		for (int k = 0; k < colliders.Count(); k++)
		{
			if (colliders.ElementAt(k) != productPart.PhysicsController.myContainsTrigger)
			{
				colliders.ElementAt(k).enabled = false;
			}
		}
	}

	/// <summary>
	/// Adds a standalone mesh collider copy matching the part's pose and local scale under the
	/// skewer; it is recorded in copiedMeshColliders for DetachProductPart.
	/// </summary>
	private void CopyMainMeshCollider(ProductPart productPart)
	{
		MeshCollider mainMeshCollider = productPart.GetComponent<MeshCollider>();
		if (mainMeshCollider != null)
		{
			GameObject meshColliderCopy = new GameObject();
			meshColliderCopy.transform.SetParent(base.transform);
			meshColliderCopy.AddComponent<MeshCollider>().sharedMesh = mainMeshCollider.sharedMesh;
			meshColliderCopy.transform.position = productPart.transform.position;
			meshColliderCopy.transform.rotation = productPart.transform.rotation;
			meshColliderCopy.transform.localScale = productPart.transform.localScale;
			copiedMeshColliders.Add(meshColliderCopy);
		}
	}

	/// <summary>
	/// state true means attached: kinematic, no gravity and no new rigidbody creation. The default
	/// false releases the part back to physics.
	/// </summary>
	protected void ChangeRigidbodyStateFromAttachedPart(ProductPart productPart, bool state = false)
	{
		MovablePhysics physicsController = productPart.PhysicsController;
		bool rigidbodyStateSet = false;
		if (physicsController != null && physicsController.MoveRigidbody != null)
		{
			physicsController.MoveRigidbody.isKinematic = state;
			physicsController.MoveRigidbody.useGravity = !state;
			physicsController.BlockRigidbodyCreation = state;
			rigidbodyStateSet = true;
		}
		if (!rigidbodyStateSet && productPart.GetComponentInChildren<Rigidbody>() != null)
		{
			physicsController.MoveRigidbody.isKinematic = state;
			physicsController.MoveRigidbody.useGravity = !state;
			physicsController.BlockRigidbodyCreation = state;
		}
	}

	private void SetLayer(ProductPart productPart)
	{
		MovableBackup movableBackup = productPart.GetComponent<MovableBackup>();
		if (movableBackup != null)
		{
			movableBackup.SetLayer(attachedObjectLayerID, new int[0], true);
		}
	}

	private void RevertLayer(ProductPart productPart)
	{
		MovableBackup movableBackup = productPart.GetComponent<MovableBackup>();
		if (movableBackup != null)
		{
			movableBackup.RevertLayer();
		}
	}

	private void SetThermalCheckerLayer(ProductPart productPart)
	{
		productPart.thermalAreaCheckers.ForEach(delegate(ThermalAreaChecker x)
		{
			x.gameObject.layer = thermalCheckerAreaLayerID;
		});
	}

	/// <summary>
	/// Makes every collider in the part's hierarchy ignore both the stick and base colliders, so
	/// the part can slide onto the skewer.
	/// </summary>
	private void SetIgnoreCollisionWithStickCollider(GameObject gameObject)
	{
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			Physics.IgnoreCollision(colliders[i], stickCollider);
			Physics.IgnoreCollision(colliders[i], baseCollider);
		}
	}

	private void SetProductPartWithBones(ProductPart productPart)
	{
		RemoveRigidbodyFromBones(productPart);
		UpdateTransform updateTransform = productPart.GetComponent<UpdateTransform>();
		if (updateTransform != null)
		{
			UnityEngine.Object.Destroy(updateTransform);
		}
	}

	private void AddVirtualSphereHandler(ProductPart productPart)
	{
		productPart.gameObject.AddComponent<SkewerProductPartVirtualSphereHandler>().Initialize(productPart);
	}

	/// <summary>
	/// Collapses a boned part into one body. Bones are reparented to the root and lose their hinge
	/// joints and rigidbodies. A single kinematic rigidbody of mass 0.5 is added and becomes
	/// MoveRigidbody and the only entry in Rigidbodies.
	/// </summary>
	private void RemoveRigidbodyFromBones(ProductPart productPart)
	{
		JointCorrections jointCorrections = productPart.GetComponent<JointCorrections>();
		if (!(jointCorrections == null))
		{
			for (int i = 0; i < jointCorrections.Bones.Count; i++)
			{
				jointCorrections.Bones[i].transform.SetParent(productPart.gameObject.transform);
				HingeJoint boneJoint = jointCorrections.Bones[i].GetComponent<HingeJoint>();
				if (boneJoint != null)
				{
					UnityEngine.Object.Destroy(boneJoint);
				}
				Rigidbody boneRigidbody = jointCorrections.Bones[i].GetComponent<Rigidbody>();
				if (boneRigidbody != null)
				{
					UnityEngine.Object.Destroy(boneRigidbody);
				}
			}
			Rigidbody rigidbody = productPart.gameObject.AddComponent<Rigidbody>();
			rigidbody.isKinematic = true;
			rigidbody.mass = 0.5f;
			rigidbody.angularDrag = 0.05f;
			rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
			productPart.PhysicsController.MoveRigidbody = rigidbody;
			productPart.NullParentWhenInHand.Clear();
			productPart.Rigidbodies.Clear();
			UnityEngine.Object.Destroy(jointCorrections);
			productPart.JointCorrection = null;
			productPart.Rigidbodies.Add(productPart.PhysicsController.MoveRigidbody);
		}
	}

	/// <summary>
	/// Moves the attach point to the part's full-thickness end point, so the next part stacks above
	/// this one.
	/// </summary>
	private void SetAttachPointAfterAddProductPart(ProductPart productPart)
	{
		Vector3 attachPoint = GetAttachPoint(productPart);
		this.attachPoint.transform.position = attachPoint;
	}

	private void RotateObject(ProductPart productPart)
	{
		productPart.transform.rotation = GetTargetRotation(productPart);
	}

	/// <summary>
	/// No renderer gives identity, and an uncut canned part copies the skewer's rotation. Otherwise
	/// the preset for the thinnest unrotated axis is chosen, with ties going to x, then z, then y.
	/// Uncut parts add CustomSkewerSettings.AdditiveRotation. The skewer's x and y Euler angles are
	/// then added, with its z dropped. Example: bounds (0.1, 0.02, 0.1) picks smallestYRotation
	/// (0,90,0); with a skewer yaw of 45 that gives (0,135,0).
	/// </summary>
	public Quaternion GetTargetRotation(ProductPart productPart)
	{
		if (productPart.myRenderer == null)
		{
			return Quaternion.identity;
		}
		if (productPart as CannedProductPart != null && productPart.Sliceable.CutCount == 0)
		{
			return base.transform.rotation;
		}
		Quaternion rotation = productPart.transform.rotation;
		productPart.transform.rotation = Quaternion.identity;
		Vector3 eulerAngles = Vector3.zero;
		float smallestSize = Mathf.Min(productPart.myRenderer.bounds.size.x, productPart.myRenderer.bounds.size.y, productPart.myRenderer.bounds.size.z);
		if (smallestSize == productPart.myRenderer.bounds.size.x)
		{
			eulerAngles = smallestXRotation;
		}
		else if (smallestSize == productPart.myRenderer.bounds.size.z)
		{
			eulerAngles = smallestZRotation;
		}
		else
		{
			eulerAngles = smallestYRotation;
		}
		CustomSkewerSettings customSkewerSettings = null;
		if (productPart.Sliceable.CutCount == 0)
		{
			customSkewerSettings = productPart.GetComponent<CustomSkewerSettings>();
		}
		if (customSkewerSettings != null && customSkewerSettings.AdditiveRotation != Vector3.zero)
		{
			eulerAngles += customSkewerSettings.AdditiveRotation;
		}
		productPart.transform.rotation = rotation;
		eulerAngles += new Vector3(base.transform.rotation.eulerAngles.x, base.transform.rotation.eulerAngles.y, 0f);
		return Quaternion.Euler(eulerAngles);
	}

	/// <summary>
	/// Returns -1 when the part is not attached.
	/// </summary>
	public int GetMyIndex(ProductPart productPart)
	{
		return AttachedProducts.IndexOf(productPart);
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated index. Queuing index 0 locks the skewer's rigidbody and
	/// starts the chain, so later indices must be queued before the chain reaches them.
	/// </summary>
	public void AddToLoadQueue(ProductPart productPart, int index)
	{
		toAttach.Add(index, new AttachData
		{
			productPart = productPart,
			rotation = productPart.transform.rotation
		});
		if (index == 0)
		{
			rigidbody.isKinematic = true;
			AttachProductFromQueue(0);
		}
	}

	/// <summary>
	/// Attaches one queued part per end of frame, in index order. This relies on keys being 0..n-1,
	/// since Count is compared with the index. Once past the last entry, the skewer's rigidbody
	/// becomes non-kinematic again.
	/// </summary>
	public void AttachProductFromQueue(int productIndex)
	{
		if (toAttach.Count > productIndex)
		{
			Game.Coroutines.StartWaitForEndOfFrame(delegate
			{
				InstantAttachProductPart(toAttach[productIndex].productPart, toAttach[productIndex].rotation);
				AttachProductFromQueue(productIndex + 1);
			});
		}
		else
		{
			rigidbody.isKinematic = false;
		}
	}
}
