/*
 * Models a sealed can that the player picks up, moves, throws, opens and empties, registered with
 * the object container and the save system for its lifetime. Opening either plays a cap animation
 * or hides the cap at once. Only then does Update slide productDummy along its own axis, and only
 * while the can is in hand or is the context strategy's current movable. The slide direction
 * follows the can's tilt. Once the dummy has travelled the distance measured in Awake from
 * dummyStartPos to partSpawnPoint, SpawnProductPart replaces it with a real ProductPart and the
 * can becomes empty. Saves restore just the opened and empty flags and the parts they show.
 */
using LanleTix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

public class CannedProduct : Product, IMovable, IOwnerable, IClickable, ISaveable, IOpenable, ITiltableProduct
{
	[Header("CannedProduct")]
	public Transform partSpawnPoint;

	public Transform productDummy;

	[SerializeField]
	private Transform dummyStartPos;

	[SerializeField]
	private bool isOpened;

	[SerializeField]
	private bool isEmpty;

	[SerializeField]
	private float ejectionSpeed = 0.01f;

	[SerializeField]
	private float distanceLimit = 0.005f;

	[SerializeField]
	protected string customOpenCapSound;

	[SerializeField]
	private string fluidStrategyHintKey = "context_7_can";

	[SerializeField]
	private string capOffHintKey = "tut_bottleCapOff";

	[SerializeField]
	private Vector3 moveToContainerPivot;

	[SerializeField]
	private string emptyCanKey;

	[SerializeField]
	private Sprite emptyCanSprite;

	private float distanceStartToSpawnPoint;

	public GameObject capGameObject;

	public MovableAnimationController capAnimationController;

	protected Coroutine openCloseCoroutine;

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

	private List<Transform> nullParentWhenInHand = new List<Transform>();

	private int globalId = int.MinValue;

	[Header("ProductDataOverride")]
	[SerializeField]
	public int ProductOverrideID = int.MinValue;

	/// <summary>
	/// A non-negative override wins over base.ID. For example, 12 returns 12, while -1 or the
	/// int.MinValue default falls back to base.ID.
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

	public string EmptyCanKey => emptyCanKey;

	public Sprite EmptyCanSprite => emptyCanSprite;

	public bool IsOpened => isOpened;

	public bool IsEmpty => isEmpty;

	public Vector3 MoveToContainerPivot => moveToContainerPivot;

	public IMovable AttachedMovable { get; set; }

	public event Action<Collision> OnThrowCollisionEvent;

	public event Action OnPicked;

	public event Action OnThrew;

	public Stand Owner { get; set; }

	public bool BlockHandRotation { get; set; }

	public SpawnPoint OwnerSpawnPoint { get; set; }

	public SpawnPoint PreviousSpawnPoint { get; set; }

	public bool BlockPuttingDown { get; set; }

	/// <summary>
	/// Hides the inherited gameObject so that an exception from base.gameObject is swallowed and
	/// null is returned instead; callers must allow for a null result.
	/// </summary>
	public new GameObject gameObject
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

	public Vector3 PivotOffset => pivotOffset;

	public Vector3 RotateOffset => rotateOffset;

	/// <summary>
	/// Looks the component up again on every read rather than trusting the cached field, and adds
	/// one when none exists, so the result is never null.
	/// </summary>
	public MovableAnimationController AnimationController
	{
		get
		{
			animationController = GetComponent<MovableAnimationController>();
			if (animationController == null)
			{
				animationController = gameObject.AddComponent<MovableAnimationController>();
			}
			return animationController;
		}
	}

	public List<MovableDestination> PossibleDestinations => movableDestinations;

	/// <summary>
	/// The first configured destination is the main one; an empty list falls back to Products_Raw.
	/// </summary>
	public MovableDestination MainDestination
	{
		get
		{
			if (movableDestinations.Count > 0)
			{
				return movableDestinations[0];
			}
			return MovableDestination.Products_Raw;
		}
	}

	public bool IsMoving { get; set; }

	public string FluidStrategyHintKey => fluidStrategyHintKey;

	/// <summary>
	/// Resolved once and cached; a missing MovablePhysics component is added on first access.
	/// </summary>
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

	/// <summary>
	/// Rebuilt on every read: cleared, refilled with the physics rigidbody's transform
	/// (PhysicsEnabled is always true here), copied into a new deduplicated list and stripped of
	/// nulls, so callers get at most one entry.
	/// </summary>
	public List<Transform> NullParentWhenInHand
	{
		get
		{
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

	public bool IsThrow { get; set; }

	public virtual bool CanThrow => true;

	public virtual bool CanDump => canDump;

	public virtual bool CanPutOnFloor => true;

	/// <summary>
	/// int.MinValue marks an unassigned id. The first read asks the save manager for a new global
	/// id, while the setter replaces the value directly.
	/// </summary>
	public int GlobalId
	{
		get
		{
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

	public bool SaveInDefaultSave => true;

	public int SavePriority => 0;

	/// <summary>
	/// distanceStartToSpawnPoint is cached here as the travel threshold Update compares against, so
	/// dummyStartPos and partSpawnPoint must be assigned before Awake runs.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if (Game.KitchenServices != null && Game.KitchenServices.ObjectContainer != null)
		{
			Game.KitchenServices.ObjectContainer.RegisterObject(this);
		}
		Game.SaveLoadManager.RegisterToSave(this);
		IsAutoThrown = true;
		distanceStartToSpawnPoint = Vector3.Distance(dummyStartPos.position, partSpawnPoint.position);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Game.KitchenServices != null && Game.KitchenServices.ObjectContainer != null)
		{
			Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
		}
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	/// <summary>
	/// Cans that are neither held nor the current context movable do nothing per frame.
	/// </summary>
	private void Update()
	{
		if (Game.KitchenServices.KitchenInput.IsInPlayerHand(this) || LanleTix.Singleton<ContextStrategyController>.Me.CurrentMovable == this)
		{
			if (!isOpened && Game.Input.SpecialAction.GetButtonDown(true, capOffHintKey))
			{
				OpenCan();
			}
			// One frame can both spawn the part and then enter the tilt branch; in the turned-down
			// branch the dummy stops moving once it has reached the threshold.
			if (isOpened && !isEmpty)
			{
				if (Vector3.Distance(dummyStartPos.position, productDummy.position) >= distanceStartToSpawnPoint)
				{
					SpawnProductPart();
				}
				if (IsTurnedDown())
				{
					if (!(Vector3.Distance(dummyStartPos.position, productDummy.position) < distanceStartToSpawnPoint))
					{
						return;
					}
					// The step is along the dummy's local Y, scaled by the negated world up.y of
					// the dummy, so tilting flips its sign. With up.y = -1, ejectionSpeed 0.01 and
					// a 0.02 s frame, the dummy moves 0.0002 units.
					float y = (0f - productDummy.transform.up.y) * ejectionSpeed * Time.deltaTime;
					productDummy.Translate(new Vector3(0f, y, 0f));
				}
				else if (!(Vector3.Distance(dummyStartPos.position, productDummy.position) <= distanceLimit))
				{
					float y = (0f - productDummy.transform.up.y) * ejectionSpeed * Time.deltaTime;
					productDummy.Translate(new Vector3(0f, y, 0f));
				}
			}
		}
	}

	/// <summary>
	/// Stats are cloned from the group only when none exist yet, so stats set beforehand are kept.
	/// A null spawn point creates the can without registering or moving it.
	/// </summary>
	public override void OnCreate(SpawnPoint where)
	{
		if (stats == null && group != null)
		{
			stats = group.stats.Clone(this);
		}
		MovableBackup.AddBackup(base.gameObject);
		if (where != null)
		{
			where.RegisterMovable(this, copy: false, pay: false);
			StartCoroutine(CreateCoroutine(where));
		}
	}

	protected void HandleOpenEvent(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Picking stays locked for the whole move to the spawn point and is unlocked only in the
	/// move-end callback.
	/// </summary>
	protected override IEnumerator CreateCoroutine(SpawnPoint whereToSpawn)
	{
		IMovable product = this;
		LanleTix.Singleton<ActionsManager>.Me.PickIsLocked = true;
		LanleTix.Singleton<ActionsManager>.Me.Move(product, whereToSpawn);
		yield return StartCoroutine(LanleTix.Singleton<ActionsManager>.Me.WaitForMoveEnd(product, delegate
		{
			LanleTix.Singleton<ActionsManager>.Me.PickIsLocked = false;
		}));
	}

	/// <summary>
	/// A tilted-over can skips the context strategy. The active movable's ContextObjectData (null
	/// when the hand is empty) is passed as the source, and this can's data as the target.
	/// </summary>
	public override void OnLeftClick()
	{
		if (!IsTurnedDown())
		{
			ContextObjectData component = gameObject.GetComponent<ContextObjectData>();
			if (component != null)
			{
				ContextObjectData contextObjectData = ((Player.Me.ActiveMovable == null) ? null : Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>());
				LanleTix.Singleton<ContextStrategyController>.Me.Execute(contextObjectData, component);
			}
		}
		if (IsAttachedToMovableInHand)
		{
			return;
		}
		// With an empty hand the can is picked directly. When the hand is busy it is picked only
		// if an active container exists, and the last argument differs between the two calls.
		if (Player.Me.ActiveMovable == null)
		{
			LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, true);
		}
		else if (Player.Me.ActiveContainer != null)
		{
			LanleTix.Singleton<ActionsManager>.Me.Pick(this, null, null, true, false);
		}
	}

	/// <summary>
	/// Turned down means the can's up axis is more than 95 degrees from world up, so a can lying on
	/// its side at 90 degrees does not count.
	/// </summary>
	public bool IsTurnedDown()
	{
		return Vector3.Angle(base.transform.up, Vector3.up) > 95f;
	}

	public void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
	}

	public void UnRegisterFromSpawnPoint()
	{
		base.transform.parent = null;
	}

	/// <summary>
	/// On a hook, the rotation turns the hook point's local direction onto Vector3.back relative to
	/// the hook. On a table the can takes the player's look rotation; anywhere else it copies the
	/// spawn point's rotation.
	/// </summary>
	public Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
	{
		if (spawnPoint is HookSpawnPoint)
		{
			return spawnPoint.transform.rotation * Quaternion.FromToRotation(PhysicsController.hookPoint.localPosition, Vector3.back);
		}
		if (spawnPoint is TableSpawnPoint)
		{
			return Player.Me.LookRotation;
		}
		return spawnPoint.transform.rotation;
	}

	public SpawnPoint OnPick(SpawnPoint where)
	{
		if (this.OnPicked != null)
		{
			this.OnPicked();
		}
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

	/// <summary>
	/// The kinematic state after a move depends on whether the destination is the player's hand.
	/// </summary>
	public void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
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
		if (this.OnThrew != null)
		{
			this.OnThrew();
		}
	}

	public virtual void OnThrowCollision(Collision collision)
	{
		if (this.OnThrowCollisionEvent != null)
		{
			this.OnThrowCollisionEvent(collision);
		}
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
			base.OnHover(over: false, beforeClick: false, LookForRange: false);
		}
	}

	/// <summary>
	/// There are three cases. An opened can, or one with no cap, only runs onEnd. A can with a cap
	/// animation opens through CapCoroutine. Otherwise the cap is hidden and the flag is set
	/// immediately.
	/// </summary>
	public virtual void OpenCan(Action onEnd = null)
	{
		if (isOpened || capGameObject == null)
		{
			if (onEnd != null)
			{
				onEnd();
			}
		}
		else if (capAnimationController != null)
		{
			HandleOpenEvent(delegate
			{
				openCloseCoroutine = StartCoroutine(CapCoroutine(0, onEnd));
			});
		}
		else
		{
			capGameObject.SetActive(false);
			isOpened = true;
			if (onEnd != null)
			{
				onEnd();
			}
		}
	}

	/// <summary>
	/// forceOpen is not read; an opened can only reports completion through onEnd.
	/// </summary>
	void IOpenable.OpenClose(bool forceOpen, Action onEnd)
	{
		if (!IsOpened)
		{
			OpenCan(onEnd);
		}
		else if (onEnd != null)
		{
			onEnd();
		}
	}

	/// <summary>
	/// The sound falls back to Bottle_Open_Cap when no custom sound is set. The cap is hidden only
	/// after the ACTION animation for the given state ends, and onEnd is raised on both paths.
	/// </summary>
	public IEnumerator CapCoroutine(int state = 0, Action onEnd = null)
	{
		if (isOpened)
		{
			yield return null;
		}
		else
		{
			MasterAudio.PlaySound3DAtTransform(string.IsNullOrEmpty(customOpenCapSound) ? "Bottle_Open_Cap" : customOpenCapSound, base.transform);
			capAnimationController.CrossFade(MovableAnimationType.ACTION, state);
			yield return StartCoroutine(capAnimationController.WaitForAnimationEnd(MovableAnimationType.ACTION, state));
			capGameObject.SetActive(false);
			isOpened = true;
		}
		if (onEnd != null)
		{
			onEnd();
		}
	}

	public virtual ISavePack SaveYourself()
	{
		return new CannedProductSave().Set(this);
	}

	/// <summary>
	/// Restores only the two flags and their matching visibility: the cap shows while closed, and
	/// the dummy shows while not empty.
	/// </summary>
	public virtual void ApplySave(CannedProductSave productSave)
	{
		isEmpty = productSave.isEmpty;
		isOpened = productSave.isOpened;
		capGameObject.SetActive(!isOpened);
		productDummy.gameObject.SetActive(!isEmpty);
	}

	/// <summary>
	/// Marks the can empty first, then instantiates the part prefab named by the group id from the
	/// PARTS bundle, using the dummy's position, rotation and local scale. The part gets stats for
	/// the full quantity, and the dummy is hidden, so Update's not-empty check prevents further
	/// spawns.
	/// </summary>
	public ProductPart SpawnProductPart()
	{
		isEmpty = true;
		GameObject gameObject = UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, group.id.ToString()));
		gameObject.SetActive(value: true);
		gameObject.transform.position = productDummy.position;
		gameObject.transform.localScale = productDummy.localScale;
		gameObject.transform.rotation = productDummy.rotation;
		MovableBackup.AddBackup(gameObject);
		ProductPart component = gameObject.GetComponent<ProductPart>();
		component.stats = stats.CloneToPartStats(this, stats.quantity);
		productDummy.gameObject.SetActive(value: false);
		return component;
	}
}
