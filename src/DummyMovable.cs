/*
 * Pickable scene object that registers with the object container and the save manager on Awake,
 * and unregisters on destroy. Hover and left click route into the player's pick action unless
 * cantPickup is set or the object is attached to the movable in hand. A pickup hint shows while
 * the object is hovered and the player's hands are empty. Physics and animation helpers are
 * fetched or added on demand, and SaveMovable produces a DummySave only when the component is
 * enabled and saving is not blocked. The OnMove* callbacks are empty or return fixed values.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using LanleTix;
using Object = UnityEngine.Object;

public class DummyMovable : Clickable, IMovable, IOwnerable, IClickable, ICost, ISaveable
{
    /// <summary>
    /// The inspector header text is the ASSETCODE constant declared further down; id also keys the
    /// price lookup in Cost and is returned as AssetId.
    /// </summary>
    [Header(ASSETCODE)]
    public int id;
    public Sprite Icon;
    [SerializeField]
    private bool showUIHover;

    /// <summary>
    /// When true, OnHover returns before touching any hover state and OnLeftClick never picks.
    /// </summary>
    public bool cantPickup = false;

    #region Bucket

    [Header("Sounds")]
    [SerializeField]
    private string customPutDownSound;
    [SerializeField]
    private float customPutDownSoundDelay = 0f;
    public string CustomPutDownSound
    {
        get { return customPutDownSound; }
    }

    public float CustomPutDownSoundDelay
    {
        get { return customPutDownSoundDelay; }
    }


    private MovableAnimationController animationController;

    private SpawnPoint ownerSpawnPoint;

    #endregion

    public bool IsBeingLoaded { get; protected set; }

    public bool BlockContextsExceptPick { get; set; }

    public MovableAnimationController AnimationController
    {
        get
        {
            // GetComponent runs on every read and overwrites the cached field. A
            // MovableAnimationController is added the first time none exists, so later reads
            // return that same component.
            animationController = GetComponent<MovableAnimationController>();
            if (animationController == null)
            {
                animationController = gameObject.AddComponent<MovableAnimationController>();
            }

            return animationController;
        }
    }

    public bool BlockHandRotation { get; set; }

    public bool IsMoving { get; set; }

    public bool BlockPuttingDown { get; set; }

    public bool PhysicsEnabled
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The first destination in the list wins; with an empty list the MovableDestination.UniqueID
    /// value is returned.
    /// </summary>
    public MovableDestination MainDestination
    {
        get
        {
            if (movableDestinations.Count > 0)
            {
                return movableDestinations[0];
            }

            return MovableDestination.UniqueID;
        }
    }

    public Stand Owner { get; set; }

    public SpawnPoint OwnerSpawnPoint
    {
        get
        {
            return ownerSpawnPoint;
        }
        // Every assignment goes through OnSpawnPointChanged, even when the value is unchanged. An
        // override that skips the base call stops OwnerSpawnPointChanged from being raised.
        set
        {
            ownerSpawnPoint = value;
            OnSpawnPointChanged();
        }
    }

    public event Action OwnerSpawnPointChanged;

    protected virtual void OnSpawnPointChanged()
    {
        OmOwnerSpawnPointChanged();
    }

    private void OmOwnerSpawnPointChanged()
    {
        // The null check lets the event be raised when it has no subscribers.
        if (OwnerSpawnPointChanged != null) OwnerSpawnPointChanged();
    }

    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        if (cantPickup) return;

        // While attached to the movable in hand, the base is called with all flags false, so the
        // hover is cleared instead of shown.
        if (!IsAttachedToMovableInHand)
        {

            if (ShowUIHover)
            {
                ShowOnHover(over, beforeClick);
            }
            else
            {
                base.OnHover(over, beforeClick, LookForRange);
            }
        }
        else
            base.OnHover(false, false, false);
        
    }

    protected void ShowOnHover(bool over, bool beforeClick)
    {
        base.OnHover(over, beforeClick);

        // A true hover sets the inherited shouldDisplayOnHover flag and starts DisplayOnHover with
        // 0. A false hover only clears the flag and stops no coroutine here.
        if (over)
        {
            shouldDisplayOnHover = true;
            StartCoroutine(DisplayOnHover(0));
        }
        else
            shouldDisplayOnHover = false;
    }

    protected virtual bool ShowUIHover
    {
        get
        {
            return showUIHover;
        }
        set
        {
            showUIHover = value;
        }
    }

    public void ForceShowHint()
    {
        // The hint shows only when the player holds no movable.
        if (Player.Me.ActiveMovable.IsNull())
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }
    }

    private MovablePhysics physicsController;
    public virtual MovablePhysics PhysicsController
    {
        get
        {
            // Resolved lazily: first the cached field, then GetComponent. A new MovablePhysics is
            // added only when both are missing, so reading this property can add a component.
            if (physicsController.IsNull())
            {
                physicsController = this.GetComponent<MovablePhysics>();

                if (physicsController.IsNull())
                {
                    physicsController = gameObject.AddComponent<MovablePhysics>();
                }
            }

            return physicsController;
        }
    }

    [SerializeField]
    private List<Transform> nullParentWhenInHand = new List<Transform>();

    public List<Transform> NullParentWhenInHand
    {
        get
        {
            // An empty serialized list gets this object's own transform on first read, so it is
            // never empty afterwards. The returned list is the stored instance itself.
            if (nullParentWhenInHand.Count == 0)
            {
                nullParentWhenInHand.Add(transform);
            }

            return nullParentWhenInHand;
        }
    }

    public virtual void Update()
    {
        // Runs every frame, so the hint request repeats each frame while the object is hovered and
        // the player's hands are empty.
        TryDisplayHint();
    }

    protected virtual void TryDisplayHint()
    {
        if (IsHovered && Player.Me.ActiveMovable.IsNull())
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }
    }

    public bool IsAutoThrown
    {
        get; protected set;
    }

    [SerializeField] private Vector3 pivotOffset;
    [SerializeField] private Vector3 rotateOffset;

    public Vector3 PivotOffset
    {
        get { return pivotOffset; }
    }

    public Vector3 RotateOffset
    {
        get { return rotateOffset; }
    }

    [SerializeField] private List<MovableDestination> movableDestinations = new List<MovableDestination>();

    /// <summary>
    /// Appends without a duplicate check; an added entry changes MainDestination only when the list
    /// was empty.
    /// </summary>
    public void AddMovableDestination(MovableDestination md)
    {
        movableDestinations.Add(md);
    }

    public List<MovableDestination> PossibleDestinations
    {
        get
        {
            // Returns the stored list itself, so changes made by callers also affect
            // MainDestination.
            return movableDestinations;
        }
    }

    public SpawnPoint PreviousSpawnPoint { get; set; }

    [SerializeField]
    private Vector3 pivotInHand;
    [SerializeField]
    private Vector3 rotateInHand;

    public Vector3 PivotInHand
    {
        get { return pivotInHand; }
    }

    public Vector3 RotateInHand
    {
        get { return rotateInHand; }
    }

    [SerializeField]
    private int uniqueId;

    public int UniqueId
    {
        get
        {
            return uniqueId;
        }
    }



    public bool IsThrow { get; set; }

    public virtual bool CanThrow
    {
        get
        {
            return true;
        }
    }

    public bool canDump;
    public virtual bool CanDump
    {
        get
        {
            return canDump;
        }
    }

    public virtual bool CanPutOnFloor
    {
        get
        {
            return true;
        }
    }

	private int globalId = int.MinValue;
	public int GlobalId
	{
		get
		{
			// int.MinValue marks an unassigned id: the first read takes a new id from the save
			// manager and caches it. Assigning int.MinValue through the setter makes the next read
			// fetch a fresh one.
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

    public int AssetId
    {
        get
        {
            return id;
        }
    }

    public DummyMovable GetInstance()
    {
        // Clones the whole GameObject with its children, not only this component.
        return Object.Instantiate(gameObject).GetComponent<DummyMovable>();
    }

    [SerializeField] private Vector3 moveToContainerPivot;

    public Vector3 MoveToContainerPivot
    {
        get { return moveToContainerPivot; }
    }

    private const string ASSETCODE = "DummyMovable";

    public IMovable AttachedMovable { get; set; }

    public float Cost
    {
        get
        {
            // Looked up on every read from the price configuration, using id and the DUMMY bundle
            // type.
            return Game.Configurations.Common.Prices.GetPrice(id, AssetBundleType.DUMMY);
        }
    }

    public Bounds LocalSpaceBounds
    {
        get
        {
            // Goes through PhysicsController, so it may add a MovablePhysics on first use.
            return PhysicsController.LocalSpaceBounds;
        }
    }

    public bool SaveIsBlocked = false;

    public virtual bool SaveInDefaultSave {
        get
        {
            return true;
        }
    }


    public virtual int SavePriority
    {
        get
        {
            return 512;
        }
    }

    public override void Awake()
    {
        // The object container calls are skipped when either service is null, but the save manager
        // must exist. IsAutoThrown starts true for every instance.
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);

        IsAutoThrown = true;
    }

    public virtual void Start()
    {
    }

    protected void TryPick()
    {
        // Picks with the last flag true when the player's hands are empty, and false when the
        // player holds a container. When the player holds something and ActiveContainer is null,
        // nothing happens.
        if (Player.Me.ActiveMovable == null)
        {
            ActionsManager.Me.Pick(this, null, null, true, true);
        }
        else if (Player.Me.ActiveContainer != null)
        {
            ActionsManager.Me.Pick(this, null, null, true, false);
        }
    }

    public override void OnLeftClick()
    {
        // The same lock and attachment checks as in OnHover guard the pick.
        if (!cantPickup && !IsAttachedToMovableInHand)
        {
            TryPick();
        }
    }

    public virtual void RegisterToSpawnPoint(SpawnPoint spawnPoint)
    {
    }

    public virtual void UnRegisterFromSpawnPoint()
    {
        // Moves the object to the scene root; RegisterToSpawnPoint above does nothing in this
        // class.
        transform.parent = null;
    }

    public Vector3 MoveOffset(SpawnPoint forThis)
    {
        return Vector3.zero;
    }

    public virtual void OnMoveStart(SpawnPoint to)
    {
    }

    public void OnMoveMiddle()
    {
    }

    public virtual void OnMoveEnd(SpawnPoint to, Vector3 offset)
    {
    }


    public bool OnMoveToSpawnPointStart(SpawnPoint spawnPoint)
    {
        return false;
    }

    public bool OnMoveToContainerStart(Container container)
    {
        return false;
    }

    public void OnMoveToContainerEnd(Container container)
    {

    }

    public void OnMoveToSpawnPointEnd(SpawnPoint end)
    {
    }

    public virtual void OnThrow()
    {
        if (OnThrew != null)
            OnThrew();
    }

    public event Action OnThrew;

    /// <summary>
    /// For a hook spawn point, the object is turned so the direction of
    /// PhysicsController.hookPoint's local position points along Vector3.back, then the hook's
    /// rotation is applied. For example, a hook point at local (0, 1, 0) needs a 90° turn about the
    /// X axis. Without a hook point it returns identity, and a table spawn point uses the player's
    /// look rotation. Any other spawn point supplies its own rotation, so spawnPoint must be
    /// non-null.
    /// </summary>
    public virtual Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
    {
        Quaternion rotation = Quaternion.identity;

        var hookSP = spawnPoint as HookSpawnPoint;
        if (hookSP != null)
        {
            if (PhysicsController.hookPoint == null)
            {
                return Quaternion.identity;
            }
            Vector3 from = PhysicsController.hookPoint.localPosition;
            Vector3 to = Vector3.back;
            rotation = hookSP.transform.rotation * Quaternion.FromToRotation(from, to);
        }
        else if (spawnPoint is TableSpawnPoint)
        {
            rotation = Player.Me.LookRotation;
        }
        else
            rotation = spawnPoint.transform.rotation;

        return rotation;
    }

    protected override void sendInfoToHoverWindow()
    {
        // The hover window opens only when the object is not attached to the movable in hand.
        if (!IsAttachedToMovableInHand)
        {
            base.sendInfoToHoverWindow();

            CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
        }
    }

    public event Action OnPicked;

    public virtual SpawnPoint OnPick(SpawnPoint where)
    {
        // Raises OnPicked, then returns the spawn point unchanged; OnDrop likewise passes its
        // argument through.
        if (OnPicked != null)
            OnPicked();

        return where;
    }

    public virtual SpawnPoint OnDrop(SpawnPoint where)
    {
        return where;
    }

    public virtual void OnThrowCollision(Collision collision)
    {
        if (OnThrowCollisionEvent != null)
        {
            OnThrowCollisionEvent(collision);
        }
    }

    public event Action<Collision> OnThrowCollisionEvent;

    public virtual MovableSave SaveMovable()
    {
        // A disabled component or SaveIsBlocked yields null, and SaveYourself passes that null on.
        if (enabled && SaveIsBlocked == false)
        {
            return new DummySave().Set(this);
        }
        return null;
    }

    public void SetUniqueId(int id)
    {
        uniqueId = id;
    }

    protected virtual void OnDestroy()
    {
        // Undoes the two registrations made in Awake, so a destroyed object leaves both the
        // container and the save list.
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public virtual ISavePack SaveYourself()
    {
        return SaveMovable();
    }
}
