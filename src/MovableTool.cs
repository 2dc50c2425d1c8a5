/*
 * Provides a tool the player can pick up, carry, throw and place on spawn points. MovablePhysics
 * and MovableAnimationController are fetched or added on first use. At the end of a move the tool
 * parents itself to the destination and sets its kinematic state from the in-hand or on-table
 * setting. Clicks and hovers are routed through ContextStrategyController using the
 * ContextObjectData of the held item and of this object. Saving produces a ToolSave. GlobalId is
 * drawn from the save manager on first read. Several movement callbacks are empty or return
 * defaults for subclasses to override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class MovableTool : Tool, IMovable, IOwnerable, IClickable, ISaveable
{
	[Header("MovableTool")]
	[SerializeField]
	private List<MovableDestination> movableDestinations;
	[SerializeField]
	private Vector3 moveToContainerPivot;
	private MovablePhysics physicsController;
	[SerializeField]
	private List<Transform> nullParentWhenInHand;
	private MovableAnimationController animationController;
	[SerializeField]
	private Vector3 pivotOffset;
	[SerializeField]
	private Vector3 pivotInHand;
	[SerializeField]
	private Vector3 rotateInHand;
	[SerializeField]
	private Vector3 rotateOffset;
	[SerializeField]
	private int uniqueId;
	public bool canDump;
	public Sprite icon;
	[Header("Sounds")]
	[SerializeField]
	private string customPutdownSound;
	[SerializeField]
	private float customPutdownSoundDelay;

	public SpawnPoint OwnerSpawnPoint { get; set; }

	public Vector3 MoveToContainerPivot { get => moveToContainerPivot; }

	public IMovable AttachedMovable { get; set; }

	public bool BlockHandRotation { get; set; }

	public SpawnPoint PreviousSpawnPoint { get; set; }

	/// <summary>
	/// Quantity always reads 1 and ignores assignments.
	/// </summary>
	public int Quantity { get => 1; set { } }

	public bool BlockPuttingDown { get; set; }

	public List<MovableDestination> PossibleDestinations { get => movableDestinations; }

	public MovableDestination MainDestination
	{
		get
		{
			if (movableDestinations.Count > 0)
			{
				return movableDestinations[0];
			}
			// An empty destination list falls back to Tools.
			return MovableDestination.Tools;
		}
	}

	public bool IsMoving { get; set; }

	/// <summary>
	/// Reuses an existing MovablePhysics or adds one on first access, so callers never see null.
	/// </summary>
	public MovablePhysics PhysicsController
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

	public Bounds LocalSpaceBounds => PhysicsController.LocalSpaceBounds;

	public List<Transform> NullParentWhenInHand => nullParentWhenInHand;

	public bool PhysicsEnabled { get => true; }

	/// <summary>
	/// Same lazy get-or-add pattern as PhysicsController.
	/// </summary>
	public MovableAnimationController AnimationController
	{
		get
		{
			if (animationController == null)
			{
				animationController = GetComponent<MovableAnimationController>();
				if (animationController == null)
				{
					animationController = gameObject.AddComponent<MovableAnimationController>();
				}
			}
			return animationController;
		}
	}

	public bool IsAutoThrown { get; private set; }

	public Vector3 PivotOffset { get => pivotOffset; }

	public Vector3 PivotInHand { get => pivotInHand; set => pivotInHand = value; }

	public Vector3 RotateInHand { get => rotateInHand; set => rotateInHand = value; }

	public Vector3 RotateOffset { get => rotateOffset; }

	public int UniqueId { get => uniqueId; }

	public bool IsThrow { get; set; }

	public virtual bool CanThrow => true;

	public virtual bool CanDump => canDump;

	public virtual bool CanPutOnFloor => true;

	public event Action<Collision> OnThrowCollisionEvent;

	public event Action OnPicked;

	public event Action OnThrew;

	public virtual void Update()
	{
		TryDisplayHint();
	}

	protected virtual void TryDisplayHint()
	{
		// The pickup hint needs hover, an empty hand and the PickUpTools ability.
		if (IsHovered && Player.Me.ActiveMovable == null && Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpTools))
		{
			Game.Input.LeftClick.GetButtonDown(true, "tut_pickup");
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Set once on Awake and not changed anywhere in this class.
		IsAutoThrown = true;
	}

	protected virtual void OnDestroy()
	{
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	public override void OnLeftClick()
	{
		base.OnLeftClick();
		var contextData = gameObject.GetComponent<ContextObjectData>();
		// Without the PickUpTools ability only the base click runs; with an empty hand the
		// strategy controller gets a null source, otherwise the held item's ContextObjectData.
		if (Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpTools))
		{
			if (Player.Me.ActiveMovable == null)
			{
				Singleton<ContextStrategyController>.Me.Execute(null, contextData);

				return;
			}
			var activeMovableContextData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
			Singleton<ContextStrategyController>.Me.Execute(activeMovableContextData, contextData);
		}
	}

	public virtual void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
	}

	public void UnRegisterFromSpawnPoint()
	{
	}

	public override void OnCreate(SpawnPoint where)
	{
		// The backup is recorded before any placement.
		MovableBackup.AddBackup(gameObject, false);
		if (where != null)
		{
			// A null spawn point skips placement; otherwise the tool is placed as if a move ended
			// there with zero offset.
			OnMoveEnd(where, Vector3.zero);
		}
	}

	public virtual bool OnMoveToSpawnPointStart(SpawnPoint spawnPoint)
	{
		return false;
	}

	public virtual bool OnMoveToContainerStart(Container container)
	{
		return false;
	}

	public virtual void OnMoveToSpawnPointEnd(SpawnPoint end)
	{
	}

	public virtual void OnMoveToContainerEnd(Container container)
	{
	}

	public virtual void OnMoveStart(SpawnPoint to)
	{
		if (to is PlayerHandSpawnPoint playerHandSpawnPoint)
		{
			MoveHandSpawnPointToOffset(playerHandSpawnPoint, PivotInHand);
		}
	}

	public void MoveHandSpawnPointToOffset(PlayerHandSpawnPoint playerHandSpawPoint, Vector3 offset)
	{
		playerHandSpawPoint.itemPivotTarget = offset;
	}

	public virtual void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		var isInHand = to.InHand;
		// When the rigidbody lives on another object, the tool is reparented between
		// NullMovableParents and CollapseMovable and reset to the given local offset with identity
		// rotation; when the rigidbody is on this object, only the parent changes.
		if (PhysicsController.MoveRigidbody.gameObject != gameObject)
		{
			MovableBackup.NullMovableParents(this);
			transform.parent = to.transform;
			transform.localPosition = offset;
			transform.localRotation = Quaternion.identity;
			MovableBackup.CollapseMovable(this);
		}
		else
		{
			transform.parent = to.transform;
		}
		// The kinematic flag comes from the physics controller's in-hand or on-table setting,
		// chosen by the destination's InHand.
		PhysicsController.MoveRigidbody.IsKinematicExtended(isInHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
		MovableBackup.NullMovableParents(this);
		// In the player's hand, world rotation is copied from the hand point so the tool lines up
		// with it.
		if (to == Player.Me.HandSpawnPoint)
		{
			transform.rotation = Player.Me.HandSpawnPoint.transform.rotation;
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		// With something held, the hover display appears only when the controller reports an
		// available context; otherwise it is hidden.
		if (Player.Me.ActiveMovable != null)
		{
			if (Singleton<ContextStrategyController>.Me.IsAvailableContext(null, null, null))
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

	protected void ShowOnHover(bool over, bool beforeClick)
	{
		base.OnHover(over, beforeClick);
		if (over)
		{
			shouldDisplayOnHover = true;
			// Starts the hover display coroutine with zero delay each time hovering begins.
			StartCoroutine(DisplayOnHover(0f));
		}
		else
		{
			shouldDisplayOnHover = false;
		}
	}

	public virtual void OnThrow()
	{
		this.OnThrew?.Invoke();
	}

	public virtual Vector3 MoveOffset(SpawnPoint forThis)
	{
		return Vector3.zero;
	}

	public virtual Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
	{
		// On a hook, the tool is rotated so its hook point's local direction points along
		// Vector3.back relative to the hook; without a hook point it gets identity rotation.
		// Tables use the player's look rotation, and other points use their own rotation.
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
		return spawnPoint.transform.rotation;
	}

	protected override void sendInfoToHoverWindow()
	{
		base.sendInfoToHoverWindow();
		CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
	}

	public virtual SpawnPoint OnPick(SpawnPoint where)
	{
		this.OnPicked?.Invoke();
		return where;
	}

	public virtual SpawnPoint OnDrop(SpawnPoint where)
	{
		return where;
	}

	public void OnMoveMiddle()
	{
	}

	public void OnThrowCollision(Collision collision)
	{
		this.OnThrowCollisionEvent?.Invoke(collision);
	}

	/// <summary>
	/// int.MinValue marks an id not yet assigned; the first GlobalId read replaces it.
	/// </summary>
	private int globalId = int.MinValue;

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
		set => globalId = value;
	}

	public bool LoadStart { get; set; }

	public int AssetId => id;

	public bool SaveInDefaultSave => true;

	/// <summary>
	/// Fixed save priority for every tool of this class that does not override it.
	/// </summary>
	public int SavePriority => 505;

	public string CustomPutDownSound => customPutdownSound;

	public float CustomPutDownSoundDelay => customPutdownSoundDelay;

	public virtual MovableSave SaveMovable()
	{
		return new ToolSave().Set(this);
	}

	public ISavePack SaveYourself()
	{
		return SaveMovable();
	}

    /// <summary>
    /// The explicit interface member returns the component's own gameObject.
    /// </summary>
    GameObject IMovable.gameObject
    {
        get { return base.gameObject; }
    }
}
