/*
 * A movable knife tool that cuts sliceable product parts and can also be thrown at dart shields
 * and cardboard targets. While a cut is active (StartCut to EndCut), the slicer trigger queues a
 * PendingSlice for each still, sliceable part it touches. LateUpdate then cuts each queued part
 * along the plane through the three definer transforms. The resulting pieces go into cuttedParts,
 * which OnScroll cycles through for hover selection. The original part and its pieces are held in
 * a suppression list so they are not cut again until contact ends, and EndCut clears that list.
 * Throwing enables the tip collider, OnCollisionEnter scores hits, and DisableThrow resets the
 * throw state two frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cardboards;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class KnifeBetter : MovableTool
{
	/// <summary>
	/// Registers with the save manager; OnDestroy unregisters, so each instance stays on the save
	/// list exactly for its lifetime.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		Game.SaveLoadManager.RegisterToSave(this);
	}

	protected virtual void Start()
	{
		// The tip collider only takes part in collisions after OnThrow enables it.
		this.sphereEnd.enabled = false;
		this.Crosshair = base.GetComponentInChildren<Projector>();
		if (this.editorVisualization != null)
		{
			this.editorVisualization.enabled = false;
		}
	}

	/// <summary>
	/// Performs the slices that OnTriggerEnter queued, after this frame's trigger callbacks. While
	/// out of context mode or with no locked stand, the queue is left untouched and is processed on
	/// a later frame.
	/// </summary>
	protected void LateUpdate()
	{
		if (!LanleTix.Singleton<ContextStrategyController>.Me.IsCurrentContextMode || Stand.LockedStand == null)
		{
			return;
		}
		while (this.pendingSlices.Count > 0)
		{
			KnifeBetter.PendingSlice pendingSlice = this.pendingSlices.Dequeue();
			// Entries whose part was destroyed or is still suppressed are dequeued and dropped,
			// not retried.
			if (!(pendingSlice.productPart == null) && !this.suppressUntilContactCeases.Contains(pendingSlice.productPart))
			{
				// A part without stats cannot be cut and is destroyed instead.
				if (pendingSlice.productPart.stats == null)
				{
					UnityEngine.Object.Destroy(pendingSlice.productPart.gameObject);
				}
				else
				{
					// The knife plane, given by a world point and the world normal, is converted
					// into the part's local space before cutting.
					Vector4 planeInLocalSpace = pendingSlice.productPart.Sliceable.GetPlaneInLocalSpace(pendingSlice.point, this.NormalInWorldSpace);
					List<ProductPart> list = pendingSlice.productPart.KnifeCut(planeInLocalSpace);
					// A cut counts only if it yields at least two pieces; OnCut receives the part
					// that was cut, not the pieces.
					if (list != null && list.Count > 1)
					{
						if (KnifeBetter.OnCut != null)
						{
							KnifeBetter.OnCut(pendingSlice.productPart);
						}
						foreach (ProductPart productPart in list)
						{
							// Suppresses the original part so that later trigger contacts within
							// the same cut are ignored.
							this.suppressUntilContactCeases.Add(pendingSlice.productPart);
							if (productPart != null)
							{
								// Active pieces become selectable through OnScroll; inactive ones
								// are destroyed.
								if (productPart.isActiveAndEnabled)
								{
									this.cuttedParts.Add(productPart);
								}
								else
								{
									UnityEngine.Object.Destroy(productPart.gameObject);
								}
							}
						}
						// The new pieces are suppressed too, because they usually start out
						// already touching the blade.
						this.suppressUntilContactCeases.AddRange(list);
					}
				}
			}
		}
	}

	protected void OnTriggerEnter(Collider other)
	{
		// Cutting needs a slicer, context mode, CanCut set by StartCut, and a locked stand. Parts
		// on a skewer are ignored.
		if (this.slicer == null || !LanleTix.Singleton<ContextStrategyController>.Me.IsCurrentContextMode || !this.CanCut || Stand.LockedStand == null)
		{
			return;
		}
		ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(other.gameObject, true);
		if (productPart == null || productPart.OwnerSkewer != null)
		{
			return;
		}
		// Combined parts are told about the knife hit even when they are not sliceable.
		if (productPart != null && productPart is CombinedProductPart)
		{
			(productPart as CombinedProductPart).KnifeHit();
		}
		// Only still, sliceable parts are queued. Their rigidbodies get a sleep threshold of 1 so
		// they come to rest easily.
		if (productPart != null && productPart.sliceEnabled && productPart.Sliceable != null && !productPart.IsMoving)
		{
			productPart.Rigidbodies.ForEach(delegate(Rigidbody r)
			{
				r.sleepThreshold = 1f;
			});
			productPart.OnHover(false, false, true);
			// The mesh collider is looked up first on the part, then on its current renderer's
			// object, and otherwise through TryGetComponent on the part.
			MeshCollider meshCollider = productPart.GetComponent<MeshCollider>();
			if (meshCollider == null)
			{
				if (productPart.PhysicsController.CurrentRenderer != null)
				{
					meshCollider = productPart.PhysicsController.CurrentRenderer.gameObject.GetComponent<MeshCollider>();
				}
				else
				{
					meshCollider = MovableBackup.TryGetComponent<MeshCollider>(productPart.gameObject, true);
				}
			}
			if (meshCollider != null)
			{
				// The slice point is the point on the collider's bounds closest to the blade
				// centroid.
				Vector3 point = meshCollider.ClosestPointOnBounds(this.PositionInWorldSpace);
				this.pendingSlices.Enqueue(new KnifeBetter.PendingSlice(point, productPart));
				if (!this.disableCollidersInCut)
				{
					this.EnableColliders();
				}
				// The slicer is disabled after a single hit, so nothing more is queued until
				// StartSlice re-arms it.
				this.slicer.enabled = false;
			}
		}
	}

	protected void OnTriggerExit(Collider other)
	{
		ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(other.gameObject, true);
		if (productPart != null)
		{
			this.ContactCeased(productPart);
		}
	}

	/// <summary>
	/// Editor gizmos draw the blade normal (scaled by normalMult), the slicer box, and spheres at
	/// the hit point and nearest bounds point of each predicted product-part collision.
	/// </summary>
	protected void OnDrawGizmosSelected()
	{
		if (this.slicer == null)
		{
			return;
		}
		Gizmos.DrawLine(base.transform.position, base.transform.position + this.NormalInWorldSpace * this.normalMult);
		KnifeBetter.GizmosDrawCube(this.slicer.bounds.center, base.transform.rotation, this.GetCorrectScale);
		foreach (RaycastHit raycastHit in this.GetPredictedCollisions())
		{
			if (raycastHit.collider.GetComponentInParent<ProductPart>() != null)
			{
				Vector3 position = raycastHit.collider.ClosestPointOnBounds(this.PositionInWorldSpace);
				Gizmos.DrawSphere(raycastHit.point, 0.01f);
				Gizmos.DrawSphere(position, 0.01f);
			}
		}
	}

	/// <summary>
	/// Draws a unit cube through a TRS matrix, so scale sets the box size; for example, scale (0.2,
	/// 0.01, 0.1) gives a box of that size. The previous Gizmos.matrix is restored afterwards so
	/// later gizmos are not transformed.
	/// </summary>
	public static void GizmosDrawCube(Vector3 position, Quaternion rotation, Vector3 scale)
	{
		Matrix4x4 rhs = Matrix4x4.TRS(position, rotation, scale);
		Matrix4x4 matrix = Gizmos.matrix;
		Gizmos.matrix *= rhs;
		Gizmos.DrawCube(Vector3.zero, Vector3.one);
		Gizmos.matrix = matrix;
	}

	/// <summary>
	/// Box-casts the slicer box along its local down axis, with unlimited distance, against one
	/// named layer only. Returns an empty array when there is no slicer.
	/// </summary>
	private RaycastHit[] GetPredictedCollisions()
	{
		if (this.slicer == null)
		{
			return new RaycastHit[0];
		}
		Bounds bounds = this.slicer.bounds;
		Vector3 center = bounds.center;
		Vector3 halfExtents = this.GetCorrectScale;
		Vector3 direction = -this.slicer.transform.up;
		Quaternion orientation = this.slicer.transform.rotation;
		int mask = 1 << LayerMask.NameToLayer("Ingridient");
		return Physics.BoxCastAll(center, halfExtents, direction, orientation, float.MaxValue, mask);
	}

	/// <summary>
	/// During a cut, contact ending does not lift suppression, so a part cut once stays uncut until
	/// EndCut clears the list.
	/// </summary>
	private void ContactCeased(ProductPart other)
	{
		if (this.DuringCut)
		{
			return;
		}
		if (this.suppressUntilContactCeases.Contains(other))
		{
			this.suppressUntilContactCeases.Remove(other);
		}
	}

	/// <summary>
	/// Re-arms the slicer after OnTriggerEnter disabled it, using a very small contact offset.
	/// </summary>
	public void StartSlice()
	{
		this.EnableColliders();
		this.slicer.enabled = true;
		this.slicer.contactOffset = 0.0001f;
	}

	public override void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
		base.RegisterToSpawnPoint(spawnPoint);
		// Inside a slice container, the inner knife model is turned 180 degrees about Y.
		if (spawnPoint.Owner is SliceContainer)
		{
			this.normalKnife.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
		}
	}

	public override void Deactivate(WorkStand deactivator)
	{
		base.Deactivate(deactivator);
		if (deactivator is WhetstoneStand)
		{
			// Destroy is deferred to the end of the frame, so clearing Owner afterwards still runs
			// on the live object.
			UnityEngine.Object.Destroy(base.gameObject);
			this.Owner = null;
		}
	}

	public override Vector3 MoveOffset(SpawnPoint forThis)
	{
		// Lifts the knife above the tallest part in a slice container. For example, parts with
		// half-heights 0.03 and 0.05 give an offset of (0, 0.05, 0), which is also stored in
		// prodHeightOffset. An empty container falls back to the base offset.
		if (forThis.Owner is SliceContainer)
		{
			List<ProductPart> parts = (forThis.Owner as SliceContainer).parts;
			if (parts.Count > 0)
			{
				float tallestHalfHeight = 0f;
				foreach (ProductPart productPart in parts)
				{
					if (productPart.myRenderer.bounds.extents.y > tallestHalfHeight)
					{
						tallestHalfHeight = productPart.myRenderer.bounds.extents.y;
					}
				}
				this.prodHeightOffset = tallestHalfHeight;
				return new Vector3(0f, this.prodHeightOffset, 0f);
			}
		}
		return base.MoveOffset(forThis);
	}

	public override void OnThrow()
	{
		this.throwed = true;
		// The throw force is kept so that a cardboard hit can push further for stronger throws.
		this.lastThrowForce = Game.KitchenServices.KitchenInput.ThrowForce;
		this.sphereEnd.enabled = true;
		base.OnThrow();
	}

	protected void OnCollisionEnter(Collision collision)
	{
		// Only collisions through the tip collider during a throw are scored.
		if (!this.throwed)
		{
			return;
		}
		// The best score starts at -2 so that any computed hit value, including -1, replaces it.
		int bestScore = -2;
		DartsShield dartsShield = null;
		bool hitShield = false;
		Vector3 impactPoint = Vector3.zero;
		foreach (ContactPoint contactPoint in collision.contacts)
		{
			if (contactPoint.thisCollider == this.sphereEnd && contactPoint.otherCollider.gameObject.tag == "DartShield")
			{
				dartsShield = contactPoint.otherCollider.gameObject.GetComponentInParent<DartsShield>();
				if (dartsShield != null)
				{
					// The hit is accepted only if the knife's forward is within AcceptedAngle of
					// perpendicular to the shield's up, and its right is within AcceptedAngle of
					// perpendicular to the shield's forward. For example, with an angle of 80
					// degrees and AcceptedAngle 15, the test is |90 - 80| = 10 < 15, which passes.
					bool forwardPerpendicular = Mathf.Abs(90f - Vector3.Angle(base.transform.forward, dartsShield.transform.up)) < dartsShield.AcceptedAngle;
					bool rightPerpendicular = Mathf.Abs(90f - Vector3.Angle(base.transform.right, dartsShield.transform.forward)) < dartsShield.AcceptedAngle;
					if (forwardPerpendicular && rightPerpendicular)
					{
						hitShield = true;
						Vector3 closestPoint = contactPoint.otherCollider.ClosestPoint(this.sphereEnd.transform.position);
						int hitValue = dartsShield.CalculateHitValue(closestPoint);
						if (hitValue > bestScore)
						{
							impactPoint = closestPoint;
							bestScore = hitValue;
						}
					}
				}
			}
			else if (contactPoint.thisCollider == this.sphereEnd && contactPoint.otherCollider.gameObject.tag == "CardBoard")
			{
				CardboardHit cardboardHit = contactPoint.otherCollider.gameObject.GetComponent<CardboardHit>();
				if (cardboardHit != null)
				{
					impactPoint = contactPoint.otherCollider.ClosestPoint(this.sphereEnd.transform.position);
					this.EndThrow(true);
					// Passes the offset from tip to impact plus a push along the knife's forward
					// of punctureMod times the throw force; a force of 10 adds 0.5. This runs for
					// every matching cardboard contact.
					cardboardHit.OnKnifeHit(impactPoint - this.sphereEnd.transform.position + base.transform.forward * this.punctureMod * this.lastThrowForce, base.gameObject);
				}
			}
		}
		// A best score of -1 is treated as a miss even when the angles passed.
		if (bestScore == -1)
		{
			hitShield = false;
		}
		if (hitShield)
		{
			this.EndThrow(hitShield);
			DartsShield.Me.Hit(bestScore, impactPoint - this.sphereEnd.transform.position, base.gameObject);
		}
		// The reset is started only once per throw, even when collisions keep arriving before it
		// finishes.
		if (this.disablingThrow == null)
		{
			this.disablingThrow = base.StartCoroutine(this.DisableThrow());
		}
	}

	/// <summary>
	/// Waits two frames so that collisions reported right after the first impact can still be
	/// scored, then clears the throw state.
	/// </summary>
	private IEnumerator DisableThrow()
	{
		yield return null;
		yield return null;
		this.sphereEnd.enabled = false;
		this.throwed = false;
		this.disablingThrow = null;
		yield break;
	}

	private void EndThrow(bool hit)
	{
		this.sphereEnd.enabled = false;
		this.throwed = false;
		if (this.PhysicsController != null)
		{
			// Rotation is unfrozen through the physics controller's rigidbody if there is one,
			// otherwise through the knife's own rigidbody.
			this.PhysicsController.MoveRigidbody.freezeRotation = false;
		}
		else
		{
			base.GetComponent<Rigidbody>().freezeRotation = false;
		}
		if (hit)
		{
			Quaternion rotation = base.transform.rotation;
			// On a hit, the knife becomes kinematic, staying where it struck, only when the x
			// component of its rotation lies inside this range.
			if (rotation.x > -60f && rotation.x < 60f)
			{
				this.PhysicsController.MoveRigidbody.isKinematic = true;
			}
		}
	}

	/// <summary>
	/// Cycles the hover highlight through the cut pieces, skipping destroyed ones and wrapping at
	/// both ends. For example, with 3 pieces and selectId 2, next gives 3, which wraps to 0. It
	/// always returns false.
	/// </summary>
	public override bool OnScroll(bool next)
	{
		base.OnScroll(next);
		this.cuttedParts.RemoveAll((ProductPart ProductPart) => ProductPart == null);
		if (this.selectedPart != null)
		{
			this.selectedPart.OnHover(false, false, true);
		}
		if (this.cuttedParts.Count == 0)
		{
			return false;
		}
		if (next)
		{
			this.selectId++;
		}
		else
		{
			this.selectId--;
		}
		if (this.selectId > this.cuttedParts.Count - 1)
		{
			this.selectId = 0;
		}
		else if (this.selectId < 0)
		{
			this.selectId = this.cuttedParts.Count - 1;
		}
		this.selectedPart = this.cuttedParts[this.selectId];
		this.selectedPart.OnHover(true, false, true);
		return false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	public ISavePack SaveYourself()
	{
		return new KnifeBetter.KnifeBetterSave().Set(this);
	}

	public static event Action<ProductPart> OnCut;

	public static event Action<KnifeBetter> Clicked;

	public Projector Crosshair { get; set; }

	public override bool CanThrow
	{
		get
		{
			// Throwing is blocked while the locked stand is a slice container.
			return base.CanThrow && !(Stand.LockedStand is SliceContainer);
		}
	}

	/// <summary>
	/// The blade centre is the centroid of the three plane-defining points.
	/// </summary>
	private Vector3 PositionInWorldSpace
	{
		get
		{
			Vector3 position = this.planeDefiner1.position;
			Vector3 position2 = this.planeDefiner2.position;
			Vector3 position3 = this.planeDefiner3.position;
			return (position + position2 + position3) / 3f;
		}
	}

	/// <summary>
	/// Computes the plane normal as the cross product (p2 - p1) × (p3 - p1), expanded per component
	/// and normalized. Collinear definers give a zero vector.
	/// </summary>
	private Vector3 NormalInWorldSpace
	{
		get
		{
			Vector3 result;
			result.x = this.planeDefiner1.position.y * (this.planeDefiner2.position.z - this.planeDefiner3.position.z) + this.planeDefiner2.position.y * (this.planeDefiner3.position.z - this.planeDefiner1.position.z) + this.planeDefiner3.position.y * (this.planeDefiner1.position.z - this.planeDefiner2.position.z);
			result.y = this.planeDefiner1.position.z * (this.planeDefiner2.position.x - this.planeDefiner3.position.x) + this.planeDefiner2.position.z * (this.planeDefiner3.position.x - this.planeDefiner1.position.x) + this.planeDefiner3.position.z * (this.planeDefiner1.position.x - this.planeDefiner2.position.x);
			result.z = this.planeDefiner1.position.x * (this.planeDefiner2.position.y - this.planeDefiner3.position.y) + this.planeDefiner2.position.x * (this.planeDefiner3.position.y - this.planeDefiner1.position.y) + this.planeDefiner3.position.x * (this.planeDefiner1.position.y - this.planeDefiner2.position.y);
			return result.normalized;
		}
	}

	public bool CanCut { get; set; }

	public bool DuringCut { get; set; }

	/// <summary>
	/// The slicer's box centre, expressed in the knife's local space.
	/// </summary>
	public Vector3 SlicerCenterInSelfSpace
	{
		get
		{
			return base.transform.InverseTransformPoint(this.slicer.transform.TransformPoint(this.slicer.center));
		}
	}

	public override void OnLeftClick()
	{
		// Clicked fires before the base click handling.
		if (KnifeBetter.Clicked != null)
		{
			KnifeBetter.Clicked(this);
		}
		base.OnLeftClick();
	}

	/// <summary>
	/// Opens a cut window. With disableCollidersInCut set, the knife's own colliders are off during
	/// the cut.
	/// </summary>
	public void StartCut()
	{
		this.CanCut = true;
		this.DuringCut = true;
		if (this.disableCollidersInCut)
		{
			this.DisableColliders();
		}
	}

	public void EndCut()
	{
		this.CanCut = false;
		this.DuringCut = false;
		// Clearing the list lifts all suppressions that ContactCeased held during the cut.
		this.suppressUntilContactCeases.Clear();
		if (this.disableCollidersInCut)
		{
			this.EnableColliders();
		}
	}

	public void EnableColliders()
	{
		this.colliders.ForEach(delegate(Collider element)
		{
			element.enabled = true;
		});
	}

	public void DisableColliders()
	{
		this.colliders.ForEach(delegate(Collider element)
		{
			element.enabled = false;
		});
	}

	/// <summary>
	/// Multiplies the slicer size by local scales while walking up from the slicer until it reaches
	/// the knife, whose own scale is not applied. The slicer must sit below the knife in the
	/// hierarchy.
	/// </summary>
	private Vector3 GetCorrectScale
	{
		get
		{
			Transform transform = this.slicer.transform;
			Vector3 scaledSize = Vector3.Scale(this.slicer.size, this.slicer.transform.localScale);
			do
			{
				scaledSize = Vector3.Scale(scaledSize, transform.localScale);
				transform = transform.parent;
			}
			while (transform.transform != base.transform);
			return scaledSize;
		}
	}

	[Header("KnifeBetter")]
	[SerializeField]
	private List<Collider> colliders;

	[SerializeField]
	private bool disableCollidersInCut;

	[SerializeField]
	private float prodHeightOffset;

	[SerializeField]
	private GameObject normalKnife;

	/// <summary>
	/// The three points whose plane sets both the cut normal and the blade centre.
	/// </summary>
	[SerializeField]
	private Transform planeDefiner1;

	[SerializeField]
	private Transform planeDefiner2;

	[SerializeField]
	private Transform planeDefiner3;

	[SerializeField]
	public MeshRenderer editorVisualization;

	[SerializeField]
	public BoxCollider slicer;

	[Tooltip("Tip of the knife, used for throwing")]
	[SerializeField]
	private SphereCollider sphereEnd;

	/// <summary>
	/// Filled by OnTriggerEnter and emptied by LateUpdate.
	/// </summary>
	private readonly Queue<KnifeBetter.PendingSlice> pendingSlices = new Queue<KnifeBetter.PendingSlice>();

	/// <summary>
	/// Parts that must not be cut again; an entry is removed when contact ends outside a cut, and
	/// the list is cleared by EndCut.
	/// </summary>
	private readonly List<ProductPart> suppressUntilContactCeases = new List<ProductPart>();

	[NonSerialized]
	public List<ProductPart> cuttedParts = new List<ProductPart>();

	private int selectId;

	private ProductPart selectedPart;

	private bool throwed;

	private float lastThrowForce;

	private float punctureMod = 0.05f;

	public float normalMult = 1f;

	private Coroutine disablingThrow;

	/// <summary>
	/// Saves and restores the rigidbody's kinematic flag and the inner knife model's local pose on
	/// top of the base tool save. Both methods assume the movable is a KnifeBetter.
	/// </summary>
	public class KnifeBetterSave : ToolSave
	{
		public override IMovable AfterLoadMovable()
		{
			IMovable imovable = base.AfterLoadMovable();
			if (imovable != null)
			{
				imovable.PhysicsController.MoveRigidbody.IsKinematicExtended(this.IsKinematic);
				KnifeBetter knifeBetter = (KnifeBetter)imovable;
				knifeBetter.normalKnife.transform.localPosition = this.LocalPosition;
				knifeBetter.normalKnife.transform.localRotation = this.LocalRotation;
			}
			return imovable;
		}

		public override MovableSave Set(IMovable movable)
		{
			base.Set(movable);
			this.IsKinematic = movable.PhysicsController.MoveRigidbody.isKinematic;
			KnifeBetter knifeBetter = (KnifeBetter)movable;
			this.LocalPosition = knifeBetter.normalKnife.transform.localPosition;
			this.LocalRotation = knifeBetter.normalKnife.transform.localRotation;
			return this;
		}

		public Vector3 LocalPosition;

		public Quaternion LocalRotation;

		public bool IsKinematic;
	}

	/// <summary>
	/// A slice queued from a trigger contact, holding the world-space point and the part to cut.
	/// </summary>
	private struct PendingSlice
	{
		public PendingSlice(Vector3 point, ProductPart productPart)
		{
			this.point = point;
			this.productPart = productPart;
		}

		public readonly Vector3 point;

		public readonly ProductPart productPart;
	}
}
