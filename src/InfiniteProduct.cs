/*
 * Streams a product's contents as virtual particles while it is tilted, and manages its cap. Each
 * frame, Update compares the height of the lowest spawn point with a comparison point. Dipping
 * below that point calls StartAdd, and rising above it calls EndAdd; AddingReady holds pouring
 * back while the cap is shown. StartAdd and StartAddAmount pass stats.quantity to the
 * VirtualProductTransporter built in OnCreate, whose QuantityLoss event lowers the stock and whose
 * QuantityEnd event ends the pour and fires any stored callback. Opening and closing either toggle
 * the cap at once or run CapCoroutine, after BeforeOpen or BeforeClose listeners have their turn.
 * OnCreate must run before pouring, because it builds stats and the transporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class InfiniteProduct : Product, IMovable, IOwnerable, IClickable, ISaveable, ITiltableProduct
{
	[Header("InfiniteProduct")]
	public Transform partSpawnPoint;
	[SerializeField]
	private bool overridePartSpawnPointPosition;
	[SerializeField]
	private List<Transform> overriddenPartSpawnPointPositions;
	[SerializeField]
	private bool overrideTiltComparisionPoint;
	[SerializeField]
	private Transform overriddenTiltComparisionPoint;
	[SerializeField]
	private bool openOnlyOnce;
	[SerializeField]
	private bool disableOpenBySpecialAction;
	[SerializeField]
	protected string customOpenCapSound;
	[SerializeField]
	private Vector3 moveToContainerPivot;
	[SerializeField]
	private string capOnHintKey = "tut_bottleCapOn";
	[SerializeField]
	private string capOffHintKey = "tut_bottleCapOff";
	public VirtualProductTransporter virtualProductTransporter;
	public bool StartAddingByAngleEnabled { get; private set; } = true;
	/// <summary>
	/// Height reference for the tilt test in Update: the product's own origin, unless the override
	/// flag selects a separate transform.
	/// </summary>
	protected virtual Transform TiltComparisonPoint => overrideTiltComparisionPoint ? overriddenTiltComparisionPoint : base.transform;

	[Header("ProductDataOverride")]
	[SerializeField]
	public int ProductOverrideID = int.MinValue;

	/// <summary>
	/// Any negative override, including the int.MinValue default, falls back to the base ID. Zero
	/// or any positive value replaces it, so an override of 0 is used.
	/// </summary>
	public override int ID
	{
		get
		{
			if (ProductOverrideID != int.MinValue && ProductOverrideID >= 0)
			{
				return ProductOverrideID;
			}

			return base.ID;
		}
	}
	public Vector3 MoveToContainerPivot => moveToContainerPivot;

	public IMovable AttachedMovable { get; set; }
	public event Action<Collision> OnThrowCollisionEvent;
	public event Action OnPicked;
	public event Action OnThrew;
	public event Action<Action> BeforeOpen;
	public event Action<Action> BeforeClose;
	public string FluidStrategyHintKey => fluidStrategyHintKey;
	public virtual bool IsOpened { get; set; }

	public GameObject capGameObject;
	public MovableAnimationController capAnimationController;
	protected Coroutine openCloseCoroutine;
	[SerializeField]
	private string fluidStrategyHintKey = "context_7";

	public Stand Owner { get; set; }

	public bool BlockHandRotation { get; set; }

	public SpawnPoint OwnerSpawnPoint { get; set; }

	public SpawnPoint PreviousSpawnPoint { get; set; }

	public bool BlockPuttingDown { get; set; }

	public GameObject gameObject
	{
		get
		{
			try
			{
				return base.gameObject;
			}
			catch
			{
				return null;
			}
		}
	}

	public bool IsAutoThrown { get; private set; }

	public float transmissionRate = 10f;
	[SerializeField]
	private Vector3 pivotOffset;
	[SerializeField]
	private Vector3 rotateOffset;
	private MovableAnimationController animationController;
	[NonSerialized]
	public ProductStats stats;
	[SerializeField]
	private List<MovableDestination> movableDestinations;
	protected MovablePhysics physicsController;
	[SerializeField]
	private Vector3 pivotInHand;
	[SerializeField]
	private Vector3 rotateInHand;
	[SerializeField]
	private int uniqueId;
	public bool canDump;
	[EnumSubmenuDrawerProperty]
	public VFXType VFXParticleType;
	public QualityVFXController VFXController;
	[SerializeField]
	private bool skipAnimationWithPerk;
	[SerializeField]
	private Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;
	public Vector3 PivotOffset => pivotOffset;

	public Vector3 RotateOffset => rotateOffset;

	public MovableAnimationController AnimationController
	{
		get
		{
			// The component lookup repeats on every read, and a component is added only when none
			// exists, so the field just holds the last result.
			animationController = GetComponent<MovableAnimationController>();
			if (animationController == null)
			{
				animationController = gameObject.AddComponent<MovableAnimationController>();
			}

			return animationController;
		}
	}

	public int Quantity
	{
		get
		{
			// Truncates the float stock downward, so 7.9 reads as 7; the setter stores whole
			// numbers only.
			return Mathf.FloorToInt(stats.quantity);
		}
		set
		{
			stats.quantity = value;
		}
	}

	public List<MovableDestination> PossibleDestinations => movableDestinations;

	public MovableDestination MainDestination
	{
		get
		{
			// With no destinations configured, the first destination falls back to raw products.
			if (movableDestinations.Count > 0)
			{
				return movableDestinations[0];
			}
			return MovableDestination.Products_Raw;
		}
	}

	public bool IsMoving { get; set; }

	public virtual MovablePhysics PhysicsController
	{
		get
		{
			if (physicsController == null)
			{
				physicsController = GetComponent<MovablePhysics>();
				if (physicsController == null)
				{
					physicsController = gameObject.AddComponent<MovablePhysics>();
				}
			}
			return physicsController;
		}
	}

	public Vector3 PivotInHand => pivotInHand;

	public Vector3 RotateInHand => rotateInHand;

	public List<Transform> NullParentWhenInHand
	{
		get
		{
			// The list is rebuilt on every read: it is cleared, given the move rigidbody's
			// transform (PhysicsEnabled is always true), then deduplicated and stripped of nulls.
			nullParentWhenInHand.Clear();
			if (nullParentWhenInHand != null && PhysicsEnabled)
			{
				nullParentWhenInHand.Add(PhysicsController.MoveRigidbody.transform);
			}
			nullParentWhenInHand = nullParentWhenInHand.Distinct().ToList();
			nullParentWhenInHand.RemoveAll((Transform p) => p == null);
			return nullParentWhenInHand;
		}
	}

	public Bounds LocalSpaceBounds => PhysicsController.LocalSpaceBounds;

	public int UniqueId => uniqueId;

	public bool PhysicsEnabled => true;

	public virtual bool AddingReady => capGameObject == null || !capGameObject.activeSelf;

	private List<Transform> nullParentWhenInHand = new List<Transform>();
	public bool IsThrow { get; set; }

	public virtual bool CanThrow => true;

	public virtual bool CanDump => canDump;

	public virtual bool CanPutOnFloor => true;

	private int globalId = int.MinValue;
	public int GlobalId
	{
		get
		{
			// int.MinValue marks an id that is not yet assigned. The first read takes a fresh id
			// from the save manager, and the setter can replace it with any value.
			if (globalId == int.MinValue)
			{
				globalId = Game.SaveLoadManager.GetGlobalId();
			}
			return globalId;
		}
		set
		{
			globalId = value;
		}
	}

	public bool LoadStart { get; set; }

	public int AssetId => ID;

	public SightController SightController => sightController;

	private Action StartAddEndCallback { get; set; }

	public bool SaveInDefaultSave => true;

	public int SavePriority => 0;


	public Brush GetBrush()
	{
		// Looks up the VFX controller for this product's particle type and returns the first Brush
		// on its particle system or that system's children.
		ParticleSystem particleSystem = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXParticleType).GetParticleSystem();
		return particleSystem.GetComponentInChildren<Brush>();
	}
	public override float GetMass()
	{
		// Reading mass before OnCreate has run builds stats through OnCreate(null), which also
		// adds a transporter but registers no spawn point; the mass is the raw quantity.
		if (stats == null)
		{
			OnCreate(null);
		}
		return stats.quantity;
	}

	public float quantityPerSphere;

	public float maxQuantityPerSphere = 15f;

	public float minQuantityPerSphere = 1f;

	/// <summary>
	/// Scales the per-sphere amount sent to the transporter by both start methods, so 5 per sphere
	/// with a multiplier of 2 sends 10.
	/// </summary>
	public float quantityPerSphereMult = 1f;

	/// <summary>
	/// True while a pour is active. StartAdd, Update and the action executable read it so that a
	/// pour is not started twice.
	/// </summary>
	public bool AddingStart;

	protected float currentAddSpeed;

	protected bool seasoningSoundIsBlocked;

	private Coroutine addingCoroutine;

	public bool ShouldCreateParticle = true;
	private SightController sightController;

	public override void Awake()
	{
		base.Awake();
		sightController = GetComponentInChildren<SightController>();
		if (sightController != null)
		{
			// The sight controller, when present, is bound to this product with an initial value
			// of 0.
			sightController.Initialize(this, 0f);
		}
		Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
		// OnDestroy reverses both of these registrations.
		Game.SaveLoadManager.RegisterToSave(this);
		IsAutoThrown = true;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	public virtual bool OverrideContextUseHint()
	{
		return false;
	}

	public virtual void ProcessCollision(Vector3 contactPoint, Vector3 normal)
	{
	}

	public virtual string GetContextUseHintLocalizationKey()
	{
		return string.Empty;
	}

	public virtual void RemoveParticles()
	{
		virtualProductTransporter.RemoveParticles(false);
	}

	public void SetStartAddingByAngleEnabled(bool enabled)
	{
		StartAddingByAngleEnabled = enabled;
	}

	/// <summary>
	/// Pours at most one unit with the given sphere size and no finish callback.
	/// </summary>
	public virtual void StartAddAmount(float quantityPerSphere)
	{
		StartAddAmount(quantityPerSphere, 1f, null);
	}

	/// <summary>
	/// Does not check AddingStart or the tilt flag. It always starts the adding coroutine, even
	/// when particles are disabled or the stock is empty.
	/// </summary>
	public virtual void StartAddAmount(float quantityPerSphere, float quantity, Action finished = null)
	{
		AddingStart = true;
		addingCoroutine = StartCoroutine(AddingCoroutine(quantity));
		if (!ShouldCreateParticle)
		{
			return;
		}
		if (VFXController == null)
		{
			VFXController = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXParticleType);
		}
		if (stats.quantity > 0f)
		{
			// Both amounts are clamped to the remaining stock. With 3 left, a request of 5 total
			// at 4 per sphere sends 3 total at 3 per sphere, before the multiplier is applied.
			float quantity2 = ((stats.quantity > quantity) ? quantity : stats.quantity);
			float quantityPerSphere2 = ((stats.quantity > quantityPerSphere) ? quantityPerSphere : stats.quantity);
			// The callback is stored only when particles are emitted;
			// VirtualProductTransporter_QuantityEnd later clears it and invokes it.
			StartAddEndCallback = finished;
			virtualProductTransporter.SetParticle(VFXController, partSpawnPoint, quantity2, quantityPerSphere2 * quantityPerSphereMult, Constants.Me.fluidInfos.StartingFluidsTemperature, virtualSphereType);
			if (!seasoningSoundIsBlocked)
			{
				MasterAudio.PlaySound3DAtTransformAndForget("Seasoning", base.transform);
			}
		}
	}

	public virtual void StartAdd()
	{
		// Returns early during an active pour so that a second adding coroutine is not started.
		if (AddingStart && addingCoroutine != null)
		{
			return;
		}
		if (stats.quantity > 0f)
		{
			AddingStart = true;
			// The coroutine gets the truncated Quantity, while the transporter below gets the full
			// float stock.
			addingCoroutine = StartCoroutine(AddingCoroutine(Quantity));
			if (ShouldCreateParticle && StartAddingByAngleEnabled)
			{
				if (VFXController == null)
				{
					VFXController = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXParticleType);
				}

				virtualProductTransporter.SetParticle(VFXController, partSpawnPoint, stats.quantity, quantityPerSphere * quantityPerSphereMult, Constants.Me.fluidInfos.StartingFluidsTemperature, virtualSphereType);
				// With the flag set and the perk unlocked, the stock drops to zero right after
				// SetParticle, and EndAdd stops the coroutine and calls StopCreate.
				if (skipAnimationWithPerk && SkillSystem.TryGetPerkStatic<Pizza.InfiniteBemarPizzaPerk>(out Pizza.InfiniteBemarPizzaPerk perk) && perk.IsUnlock)
				{
					stats.quantity = 0f;
					EndAdd();
				}

				// The sound still plays in the perk case, after the pour has already been ended.
				if (!seasoningSoundIsBlocked)
				{
					MasterAudio.PlaySound3DAtTransformAndForget("Seasoning", base.transform);
				}
			}
		}
	}

	public virtual void EndAdd()
	{
		// With no active pour, this only resets the flag and calls StopCreate; the transporter
		// must exist, so OnCreate must have run first.
		AddingStart = false;
		if (addingCoroutine != null)
		{
			StopCoroutine(addingCoroutine);
			addingCoroutine = null;
		}
		virtualProductTransporter.StopCreate();
	}

	public virtual void Update()
	{
		Transform transform = GetLowestSpawnPoint();
		// The cap toggles only when a cap exists, opening is neither disabled nor used up under
		// openOnlyOnce, the product is in the player's hand, and the special action is pressed.
		// The hint shows the cap-on key when the product is opened and the cap-off key otherwise.
		if (capGameObject != null && (!openOnlyOnce || !IsOpened) && !disableOpenBySpecialAction && Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && Game.Input.SpecialAction.GetButtonDown(true, IsOpened ? capOnHintKey : capOffHintKey))
		{
			OpenCloseBottle();
		}

		if (transform != null && StartAddingByAngleEnabled)
		{
			// Tilt rule: a mouth below the comparison point starts a pour if the cap is off, and a
			// mouth above it ends the pour. Equal heights, such as both at y 1.2, keep the current
			// state.
			if (transform.position.y < TiltComparisonPoint.position.y && !AddingStart && AddingReady)
			{
				StartAdd();
			}
			if (transform.position.y > TiltComparisonPoint.position.y && AddingStart)
			{
				EndAdd();
			}
		}
		// Moves the emission origin to the lowest mouth every frame, and leaves it in place when
		// no overridden spawn point is available.
		Transform lowestSpawnPoint = GetLowestSpawnPoint();
		if (lowestSpawnPoint != null)
		{
			partSpawnPoint.position = lowestSpawnPoint.position;
		}
	}

	/// <summary>
	/// Without the override, returns partSpawnPoint itself. With it, returns the non-null
	/// overridden transform with the smallest world y, or null if there is none. Ties go to the
	/// earlier entry, because the comparison is strict.
	/// </summary>
	private Transform GetLowestSpawnPoint()
	{
		if (!overridePartSpawnPointPosition)
		{
			return partSpawnPoint;
		}
		Transform result = null;
		float lowestY = float.MaxValue;
		foreach (Transform overriddenPartSpawnPointPosition in overriddenPartSpawnPointPositions)
		{
			if (overriddenPartSpawnPointPosition != null && overriddenPartSpawnPointPosition.position.y < lowestY)
			{
				result = overriddenPartSpawnPointPosition;
				lowestY = overriddenPartSpawnPointPosition.position.y;
			}
		}
		return result;
	}

	protected virtual void Start()
	{
		StartCoroutine(InitializeCoroutine());
	}

	protected IEnumerator InitializeCoroutine()
	{
		// A template instance waits for the asset bundles and spawns a real product at a holder
		// spawn point with kinematic physics. It then destroys its own game object immediately.
		if (Template)
		{
			yield return StartCoroutine(Game.AssetBundles.WaitUntilAllBundlesLoaded());
			InfiniteProduct replacement = (InfiniteProduct)ProductsManager.Me.CreateProduct(ID, HolderSpawnPoint.CreateHolderSpawnPoint(this), false);
			replacement.PhysicsController.MoveRigidbody.IsKinematicExtended(true);
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}
		else
		{
			// Ordinary instances wait 0.1 seconds before their physics becomes non-kinematic.
			yield return new WaitForSeconds(0.1f);
			PhysicsController.MoveRigidbody.IsKinematicExtended(false);
		}
	}

	/// <summary>
	/// Virtual hook that ends at once here; EndAdd stops whatever coroutine it starts.
	/// </summary>
	protected virtual IEnumerator AddingCoroutine(float quantity)
	{
		yield break;
	}

	public override void OnCreate(SpawnPoint where)
	{
		// Stats are cloned from the group only when none exist, so a product given stats
		// beforehand, as InfiniteProductSpawner does, keeps them.
		if (stats == null && group != null)
		{
			stats = group.stats.Clone(this);
		}
		MovableBackup.AddBackup(base.gameObject);
		// Given a spawn point, the product registers there, and CreateCoroutine moves it into
		// place.
		if (where != null)
		{
			where.RegisterMovable(this, false);
			StartCoroutine(CreateCoroutine(where));
		}
		// The transporter comes from the virtual CreateVirtualTransporter, and its loss and end
		// events are wired to the stock handlers.
		virtualProductTransporter = CreateVirtualTransporter();
		virtualProductTransporter.QuantityLoss += VirtualProductTransporter_QuantityLoss;
		virtualProductTransporter.QuantityEnd += VirtualProductTransporter_QuantityEnd;
		virtualProductTransporter.transportEmmisionRate = transmissionRate;
		virtualProductTransporter.recursiveParticles = true;
	}

	protected void HandleOpenCloseEvents(bool beforeOpen, Action callback)
	{
		if (beforeOpen)
		{
			OnBeforeOpen(callback);
		}
		else
		{
			OnBeforeClose(callback);
		}
	}

	/// <summary>
	/// If any BeforeOpen listener exists, the callback goes to the listeners and runs only if one
	/// of them invokes it; with no listener, it runs at once.
	/// </summary>
	protected virtual void OnBeforeOpen(Action callback)
	{
		if (BeforeOpen != null)
		{
			BeforeOpen?.Invoke(callback);
		}
		else
		{
			callback?.Invoke();
		}
	}

	/// <summary>
	/// Same contract as OnBeforeOpen, for closing.
	/// </summary>
	protected virtual void OnBeforeClose(Action callback)
	{
		if (BeforeClose != null)
		{
			BeforeClose?.Invoke(callback);
		}
		else
		{
			callback?.Invoke();
		}
	}

	protected virtual VirtualProductTransporter CreateVirtualTransporter()
	{
		return gameObject.AddComponent<VirtualProductTransporter>();
	}

	protected override IEnumerator CreateCoroutine(SpawnPoint whereToSpawn)
	{
		IMovable movable = this;
		// Picking stays locked during the spawn move; the callback unlocks it once ActionsManager
		// reports that the move has ended.
		LanleTix.Singleton<ActionsManager>.Me.PickIsLocked = true;
		LanleTix.Singleton<ActionsManager>.Me.Move(movable, whereToSpawn);
		yield return StartCoroutine(LanleTix.Singleton<ActionsManager>.Me.WaitForMoveEnd(movable, () => LanleTix.Singleton<ActionsManager>.Me.PickIsLocked = false));
	}

	/// <summary>
	/// The callback is read and cleared before it runs, so a callback that starts a new pour can
	/// store its own.
	/// </summary>
	protected void VirtualProductTransporter_QuantityEnd()
	{
		EndAdd();
		Action startAddEndCallback = StartAddEndCallback;
		StartAddEndCallback = null;
		startAddEndCallback?.Invoke();
	}

	protected void VirtualProductTransporter_QuantityLoss(float quantityTaken)
	{
		// Each amount the transporter reports is subtracted from the stock, with no clamp at zero
		// here.
		stats.quantity -= quantityTaken;
	}

	/// <summary>
	/// An upright product first runs a context strategy between the held movable's
	/// ContextObjectData, or none when the hand is empty, and its own. Then, unless it is attached
	/// to a held movable, it is picked when the hand is empty or when the player holds a container;
	/// otherwise nothing is picked.
	/// </summary>
	public override void OnLeftClick()
	{
		if (!IsTurnedDown())
		{
			ContextObjectData contextObjectData = gameObject.GetComponent<ContextObjectData>();
			if (contextObjectData != null)
			{
				if (Player.Me.ActiveMovable == null)
				{
					LanleTix.Singleton<ContextStrategyController>.Me.Execute(null, contextObjectData);
				}
				else
				{
					ContextObjectData data = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
					LanleTix.Singleton<ContextStrategyController>.Me.Execute(data, contextObjectData);
				}
			}
		}
		if (!IsAttachedToMovableInHand)
		{
			if (Player.Me.ActiveMovable == null)
			{
				LanleTix.Singleton<ActionsManager>.Me.Pick(this);
			}
			else if (Player.Me.ActiveContainer != null)
			{
				LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, false);
			}
		}
	}

	public bool IsTurnedDown()
	{
		// Upright means within 80 degrees of world up, so a tilt of 85 degrees counts as turned
		// down.
		if (Vector3.Angle(base.transform.up, Vector3.up) < 80f)
		{
			return false;
		}
		return true;
	}

	public void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
	}

	public void UnRegisterFromSpawnPoint()
	{
		base.transform.parent = null;
	}

	public Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
	{
		// On a hook, the hook point's local direction is rotated onto back in the hook's frame, or
		// identity is used when there is no hook point. Tables use the player's look rotation, and
		// grids derive a rotation from the local bounds.
		if (spawnPoint is HookSpawnPoint)
		{
			if (PhysicsController.hookPoint == null)
			{
				return Quaternion.identity;
			}
			return spawnPoint.transform.rotation * Quaternion.FromToRotation(PhysicsController.hookPoint.localPosition, Vector3.back);
		}
		if (spawnPoint is TableSpawnPoint)
		{
			return Player.Me.LookRotation;
		}
		if (spawnPoint is Spawnpoints.GridPositionsSpawnPoint gridPositionsSpawnPoint)
		{
			return gridPositionsSpawnPoint.GetWorldPlacementRotation(LocalSpaceBounds);
		}
		return spawnPoint.transform.rotation;
	}

	public SpawnPoint OnPick(SpawnPoint where)
	{
		OnPicked?.Invoke();
		return where;
	}

	public virtual SpawnPoint OnDrop(SpawnPoint where)
	{
		return where;
	}

	public Vector3 MoveOffset(SpawnPoint forThis)
	{
		return Vector3.zero;
	}

	public void OnMoveStart(SpawnPoint to)
	{
	}

	public void OnMoveMiddle()
	{
	}

	public void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		// On arrival, the rigidbody's kinematic state follows the hand or table setting, depending
		// on the destination.
		PhysicsController.MoveRigidbody.IsKinematicExtended(to.InHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
	}

	public bool OnMoveToSpawnPointStart(SpawnPoint where)
	{
		return false;
	}

	public bool OnMoveToContainerStart(Container container)
	{
		return false;
	}

	public void OnMoveToSpawnPointEnd(SpawnPoint end)
	{
	}

	public void OnMoveToContainerEnd(Container container)
	{
	}

	public virtual void OnThrow()
	{
	  OnThrew?.Invoke();
	}

	public bool HasCommonDestinationsWith(SpawnPoint sp, params MovableDestination[] destinations)
	{
		return sp.HasCommonDestinationsWith(movableDestinations, destinations);
	}

	public virtual void OnThrowCollision(Collision collision)
	{
		OnThrowCollisionEvent?.Invoke(collision);
	}

	protected override void sendInfoToHoverWindow()
	{
		if (!IsAttachedToMovableInHand)
		{
			base.sendInfoToHoverWindow();
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		if (!IsAttachedToMovableInHand)
		{
			base.OnHover(over, beforeClick, LookForRange);
		}
		else
		{
			base.OnHover(false, false, false);
		}
	}

	/// <summary>
	/// Under openOnlyOnce after opening, or with no cap, only onEnd runs. With a cap animator,
	/// listeners run first and CapCoroutine toggles the cap afterwards. Otherwise the cap toggles
	/// at once and IsOpened follows its visibility.
	/// </summary>
	public virtual void OpenCloseBottle(Action onEnd = null)
	{
		if ((openOnlyOnce && IsOpened) || capGameObject == null)
		{
			onEnd?.Invoke();
			return;
		}
		if (capAnimationController != null)
		{
			// Passing !IsOpened means a closed bottle notifies BeforeOpen listeners and an open
			// one notifies BeforeClose listeners.
			HandleOpenCloseEvents(!IsOpened, delegate
			{
				openCloseCoroutine = StartCoroutine(CapCoroutine(0, onEnd));
			});
		}
		else
		{
			capGameObject.SetActive(!capGameObject.activeSelf);
			HandleOpenCloseEvents(!IsOpened, null);
			IsOpened = !capGameObject.activeSelf;
			onEnd?.Invoke();
		}
		// A visible cap ends any pour. On the animated path, this checks the cap's state before
		// the coroutine has run.
		if (capGameObject.activeSelf)
		{
			EndAdd();
		}
	}

	/// <summary>
	/// Does nothing under openOnlyOnce or without a cap. Otherwise it stops any running cap
	/// coroutine and the animator's coroutines, then closes with state 1.
	/// </summary>
	public virtual void ForceClose()
	{
		if (!openOnlyOnce && !(capGameObject == null))
		{
			if (openCloseCoroutine != null)
			{
				StopCoroutine(openCloseCoroutine);
			}
			if (capAnimationController != null)
			{
				capAnimationController.StopAllCoroutines();
				HandleOpenCloseEvents(beforeOpen: false, delegate
				{
					openCloseCoroutine = StartCoroutine(CapCoroutine(1));
				});
			}
			else
			{
				// The cap is always shown here, so a cap that is already active stays visible
				// while IsOpened is set to false.
				capGameObject.SetActive(true);
				IsOpened = false;
				HandleOpenCloseEvents(beforeOpen: false, null);
			}
			if (capGameObject.activeSelf)
			{
				EndAdd();
			}
		}
	}

	/// <summary>
	/// Returns early when already opened under openOnlyOnce, when there is no cap, or when the cap
	/// is already hidden.
	/// </summary>
	public virtual void ForceOpen()
	{
		if ((openOnlyOnce && IsOpened) || capGameObject == null || !capGameObject.activeSelf)
		{
			return;
		}
		if (openCloseCoroutine != null)
		{
			StopCoroutine(openCloseCoroutine);
		}
		if (capAnimationController != null)
		{
			capAnimationController.StopAllCoroutines();
			HandleOpenCloseEvents(beforeOpen: true, delegate
			{
				// The default state 0 opens here, because the cap is still visible at this point.
				openCloseCoroutine = StartCoroutine(CapCoroutine());
			});
		}
		else
		{
			capGameObject.SetActive(!capGameObject.activeSelf);
			IsOpened = true;
			HandleOpenCloseEvents(beforeOpen: true, null);
		}
		if (capGameObject.activeSelf)
		{
			EndAdd();
		}
	}

	/// <summary>
	/// State 1 closes and state 0 opens, but a passed 0 is recomputed from the cap, so 0 on a
	/// hidden cap becomes 1. IsOpened changes before the animation. The cap sits on the InMove
	/// layer while animating, is shown before a close, and is hidden only after an open ends. The
	/// cap needs a MovableBackup.
	/// </summary>
	public IEnumerator CapCoroutine(int state = 0, Action onEnd = null)
	{
		MovableBackup mb = capGameObject.GetComponent<MovableBackup>();
		mb.SetLayer(LayerMask.NameToLayer("InMove"));
		if (state == 0)
		{
			state = ((!capGameObject.activeSelf) ? 1 : 0);
		}
		IsOpened = state == 0;
		if (state == 0)
		{
			MasterAudio.PlaySound3DAtTransform(string.IsNullOrEmpty(customOpenCapSound) ? "Bottle_Open_Cap" : customOpenCapSound, base.transform);
		}
		else
		{
			MasterAudio.PlaySound3DAtTransform("Bottle_Close1", base.transform, 1f, null, 0.25f);
		}
		if (state == 1)
		{
			capGameObject.SetActive(true);
		}
		capAnimationController.CrossFade(MovableAnimationType.ACTION, state);
		yield return StartCoroutine(capAnimationController.WaitForAnimationEnd(MovableAnimationType.ACTION, state));
		if (state == 0)
		{
			capGameObject.SetActive(false);
		}
		mb.RevertLayer();
		onEnd?.Invoke();
	}

	public virtual ISavePack SaveYourself()
	{
		// Save data is built by ProductSave from this product's current state.
		return new ProductSave().Set(this);
	}
}
