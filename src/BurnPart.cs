/*
 * Runs a pickable, throwable part that takes heat, blends its textures as it cooks, and can
 * shatter into fractured pieces. Awake builds the part's stats from a template chosen by statsID.
 * It then sets up either one thermal area per checker or a single thermal area for the whole mesh.
 * Each Update feeds heat reported by the physics controller into those stats on simulation ticks.
 * The physics controller is fetched or added lazily and shared by the move, hand and bounds
 * members. CreateFractured breaks and destroys the part, and OnDestroy nudges the heat colliders
 * of the remaining parts.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;

public class BurnPart : BlendablePart, IMovable, IOwnerable, IClickable {

    protected System.Collections.Generic.List<Rigidbody> rigidbodies = new System.Collections.Generic.List<Rigidbody>();
    public bool ShouldBlendTextures = true;
    // burning
    private System.Collections.Generic.List<Fire> _fires = new System.Collections.Generic.List<Fire>();

    public bool BlockHandRotation { get; set; }
    public SpawnPoint OwnerSpawnPoint { get; set; }
    public SpawnPoint PreviousSpawnPoint { get; set; }
    public bool BlockPuttingDown { get; set; }
    public bool IsAutoThrown { get; private set; }

    [System.NonSerialized]
    [HideInInspector]
    public ProductPartStats stats;

    /// <summary>
    /// Raised by CreateFractured after the break and the Destroy request; as a public field, any
    /// caller can also assign or invoke it.
    /// </summary>
    public System.Action OnCreateFractured;

    private Vector3 startScale;

    [SerializeField]
    private Vector3 pivotOffset;

    [SerializeField]
    private Vector3 pivotInHand;

    [SerializeField]
    private Vector3 rotateInHand;

    [SerializeField]
    private Vector3 moveToContainerPivot;

    [SerializeField]
    private Vector3 rotateOffset;

    protected MovablePhysics physicsController;

    public virtual Vector3 PivotOffset => pivotOffset;
    public virtual Vector3 PivotInHand { get => pivotInHand; set => pivotInHand = value; }
    public Vector3 RotateInHand => rotateInHand;
    public Vector3 MoveToContainerPivot => moveToContainerPivot;
    public Vector3 RotateOffset => rotateOffset;

    #region ISavePack

    /// <summary>
    /// The nested save record returns null from AfterLoadMovable, so loading this record yields no
    /// movable object.
    /// </summary>
    public ISavePack SaveYourself() {
        return new BurnPartSave().Set(this);
    }

    private class BurnPartSave:
        MovableSave {
        public override IMovable AfterLoadMovable() { return null; }
    }

    #endregion

    public bool IsMoving { get; set; }

    [SerializeField]
    List<MovableDestination> possibleDestinations = new List<MovableDestination>();
    public List<MovableDestination> PossibleDestinations {
        get {
            return possibleDestinations;
        }
    }

    /// <summary>
    /// The first listed destination counts as the main one; an empty list falls back to
    /// MovableDestination.Any.
    /// </summary>
    public MovableDestination MainDestination =>
        possibleDestinations.Count > 0 ? possibleDestinations[0] : MovableDestination.Any;

    public MovableAnimationController AnimationController { get { return null; } }

    bool isDestroyed;
    /// <summary>
    /// Looks up MovablePhysics once and caches it. If none exists it adds one, except after
    /// OnDestroy has set isDestroyed, so a read during teardown returns null instead of attaching a
    /// component to a dying object.
    /// </summary>
    public virtual MovablePhysics PhysicsController {
        get {
            if (physicsController == null) {
                physicsController = GetComponent<MovablePhysics>();
                if(physicsController == null && !isDestroyed) {
                    physicsController = gameObject.AddComponent<MovablePhysics>();
                }
            }
            return physicsController;
        }
    }

    public bool PhysicsEnabled => true;

    [SerializeField]
    private List<Transform> nullParentWhenInHand = new List<Transform>();
    public List<Transform> NullParentWhenInHand {
        get {
            // Reading this property changes the list: the moving rigidbody's transform is appended
            // if absent (PhysicsEnabled is always true here), and destroyed entries are removed
            // before returning.
            if(nullParentWhenInHand != null && PhysicsEnabled && !nullParentWhenInHand.Contains(PhysicsController.MoveRigidbody.transform)) {
                nullParentWhenInHand.Add(PhysicsController.MoveRigidbody.transform);
            }
            nullParentWhenInHand.RemoveAll(p => p == null);
            return nullParentWhenInHand;
        }
    }

    public new Bounds LocalSpaceBounds { get { return this.PhysicsController.LocalSpaceBounds; } }

    [SerializeField]
    int uniqueID = -1;
    public int UniqueId => uniqueID;

    public Stand Owner { get; set; }

    GameObject IMovable.gameObject => gameObject;

    public int ID => stats.productID;

    public bool IsThrow { get; set; }

    public virtual bool CanThrow => true;
    public virtual bool CanDump => canDump;
    public virtual bool CanPutOnFloor => true;

    /// <summary>
    /// int.MinValue means not yet assigned; the first read takes a fresh id from the save manager,
    /// and later reads return that value unless the setter replaces it.
    /// </summary>
    int globalId = int.MinValue;
    public int GlobalId {
        get {
            if(globalId == int.MinValue) {
                globalId = Game.SaveLoadManager.GetGlobalId();
            }
            return globalId;
        }
        set { globalId = value; }
    }

    public bool LoadStart { get; set; }

    public bool canDump;
    public int dummyId;
    public int statsID;

    public List<HeatTrigger> localHeatTriggers;

    public int fracturedID;

    private List<SphereCollider> localHeatColliders = new List<SphereCollider>();

    public int AssetId => dummyId;

    public IMovable AttachedMovable { get; set; }

    private DummyMovable dummyMovable;

    public override void Awake() {
        base.Awake();
        dummyMovable = GetComponent<DummyMovable>();

        // If the template lookup throws, the error is logged and Awake returns early, leaving
        // stats unset and skipping the heat collider and IsAutoThrown setup below.
        try {
            stats = TemporalSingleton<ProductsManager>.Me.GetProductStatsTemplate(statsID).CloneToPartStats(statsID, ProductType.Regular, 1f);
        } catch {
            Debug.LogError("Missing stats " + statsID);
            return;
        }

        if(stats != null) {
            // With thermal area checkers present, each gets its own area from the stats' thermal
            // goodness; without any, one area is created, activated and used to blend the whole
            // mesh.
            if(thermalAreaCheckers != null && thermalAreaCheckers.Count > 0) {
                foreach(var area in thermalAreaCheckers.Where(e => !e.IsNull())) {
                    if(area == null) {
                        continue;
                    }
                    area.Init(stats.thermalGoodness.CreateArea(false), this);

                    // Any non-negative fracturedID sets removeWhen200 on every checker's area.
                    if(fracturedID >= 0) {
                        area.thermalArea.removeWhen200 = true;
                    }
                }
            }
            else
            {
                singleThermalArea = stats.thermalGoodness.CreateArea(false);
                singleThermalArea.active = true;
                blendAllMesh = true;
            }
        }

        // Caches the sphere collider of each assigned heat trigger so other parts' OnDestroy can
        // toggle them.
        foreach(var heatCol in localHeatTriggers) {
            if(heatCol != null) {
                localHeatColliders.Add(heatCol.GetComponent<SphereCollider>());
            }
        }

        IsAutoThrown = true;
    }

    /// <summary>
    /// Heat is applied only on simulation ticks and only when the physics controller reports a heat
    /// source. The tick time, temperature and goodness type go into the stats, then textures are
    /// reblended if ShouldBlendTextures is set.
    /// </summary>
    public virtual void Update() {
        if (Game.KitchenServices.KitchenInput.hoveredClickable == this)
        {
            dummyMovable?.ForceShowHint();
        }


        if(Game.KitchenServices.Stands.SimTick && PhysicsController.HeatTaken(out float temperature, out GoodnesType type)) {
            stats.ReceiveHeating(Game.KitchenServices.Stands.SimTickTime, temperature, type, false);
            if (ShouldBlendTextures)
                BlendTextures();
        }
    }

    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true) {
        // Hover handling is skipped entirely while the player holds any movable.
        if (Player.Me.ActiveMovable != null) return;

        base.OnHover(over, beforeClick, LookForRange);
    }

    #region Burning

    /// <summary>
    /// _fires is filled in Start from child Fire components, so this is false before Start and for
    /// parts without fires.
    /// </summary>
    public bool IsBurning =>
        _fires.Count > 0 && _fires.Any(d => d.IsBurning);

    public bool SaveInDefaultSave => true;
    public int SavePriority => 500;

    protected override void Start() {
        base.Start();
        _fires = GetComponentsInChildren<Fire>().ToList();
    }

    #endregion

    public void CreateFractured()
    {
        // The held movable counts as this part if it is this BurnPart or has it among its child
        // BurnParts, compared by instance ID. Only then is it thrown out of the hand before
        // breaking; an unrelated held movable stays in hand.
        IMovable movable = Player.Me.ActiveMovable;
        if (movable != null)
        {
            bool isMyBurnPart = false;

            BurnPart thisBurnPart = movable.gameObject.GetComponent<BurnPart>();
            if (thisBurnPart == null)
            {
                var burnParts = movable.gameObject.GetComponentsInChildren<BurnPart>();
                if (burnParts == null)
                {
                    burnParts = movable.gameObject.GetComponentsInParent<BurnPart>();
                }
                if (burnParts != null)
                {
                    isMyBurnPart = burnParts.ToList().Any(b => b.GetInstanceID() == GetInstanceID());
                }
            } else if (thisBurnPart.GetInstanceID() == GetInstanceID()) {
                isMyBurnPart = true;
            }
            
            if (isMyBurnPart)
            {
                Singleton<ActionsManager>.Me.Throw(movable, false, 1, false);
            }
        }
        // Colliders and mesh renderers across the whole hierarchy are switched off before Break,
        // so the intact object stops colliding and drawing at once.
        GetComponentsInChildren<Collider>().ToList().ForEach(col => col.enabled = false);
        GetComponentsInChildren<MeshRenderer>().ToList().ForEach(col => col.enabled = false);
        PhysicsController.Break(null, 3);
        // Unity's Destroy takes effect after the current update loop, so the OnCreateFractured
        // callback below still runs while this object exists.
        Destroy(gameObject);

        if (OnCreateFractured != null)
        {
            OnCreateFractured();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Stops PhysicsController from adding a new component during teardown.
        isDestroyed = true;

        // For every other BurnPart in the scene, each enabled heat sphere collider is switched off
        // and back on. This makes the physics engine register it afresh, so its trigger overlaps
        // are re-evaluated without this object.
        var burnPartsInScene = FindObjectsOfType<BurnPart>();
        foreach(var burnPart in burnPartsInScene) {
            if(burnPart != this) {
                burnPart.localHeatColliders.ForEach(c =>
                {
                    if (c.enabled)
                    {
                        c.enabled = false;
                        c.enabled = true;
                    }
                });
            }
        }

        // If this part was still in the player's hand, the main spawn point releases it.
        if(Player.Me.ActiveMovable == this) {
            Player.Me.MainSpawnPoint.UnregisterMovable();
        }
    }

    /// <summary>
    /// With an empty hand the part is picked with the last flag true. While something is held, it
    /// is picked only when a container is active, with that flag false. Otherwise nothing beyond
    /// the base click happens.
    /// </summary>
    public override void OnLeftClick() {
        base.OnLeftClick();
        if(Player.Me.ActiveMovable == null) {
            Singleton<ActionsManager>.Me.Pick(this, null, null, true, true);
            return;
        }

        if(Player.Me.ActiveContainer != null) {
            Singleton<ActionsManager>.Me.Pick(this, null, null, true, false);
        }
    }

    [ContextMenu("Find all thermal area checkers")]
    public void FindAllThermalAreaCheckers() {
        thermalAreaCheckers = GetComponentsInChildren<ThermalAreaChecker>().ToList();
        foreach(var thermalAreaChecker in thermalAreaCheckers) {
            thermalAreaChecker.owner = transform.GetComponent<MonoBehaviour>();
            thermalAreaChecker.burnPart = this;
            thermalAreaChecker.currentHeatTrigger = thermalAreaChecker.transform.GetChild(0).GetComponent<HeatTrigger>();
        }
    }

    [ContextMenu("Find all heat triggers")]
    public void FindAllHeatTriggers() {
        localHeatTriggers = GetComponentsInChildren<HeatTrigger>().ToList();
    }

    #region Dumping
    public void RegisterToSpawnPoint(SpawnPoint spawnPoint) {

    }

    public void UnRegisterFromSpawnPoint() {

    }
    #endregion

    #region Moving

    /// <summary>
    /// Hook spawn points turn the part so its hook point direction maps onto the back axis,
    /// composed with the spawn point's rotation. For example, a hook point at local (0,0,1) gives a
    /// 180-degree turn. Without a hook point, identity is returned. Table spawn points use the
    /// player's look rotation, and any other spawn point its own rotation.
    /// </summary>
    public Quaternion GetMoveEndRotation(SpawnPoint spawnPoint) {
        if(spawnPoint is HookSpawnPoint) {
            if(PhysicsController.hookPoint == null) {
                return Quaternion.identity;
            }
            else {
                return spawnPoint.transform.rotation * Quaternion.FromToRotation(PhysicsController.hookPoint.localPosition, Vector3.back);
            }
        }
        else if(spawnPoint is TableSpawnPoint) {
            return Player.Me.LookRotation;
        }
        else {
            return spawnPoint.transform.rotation;
        }
    }
    public Vector3 MoveOffset(SpawnPoint forThis) {
        return Vector3.zero;
    }
    public void OnMoveStart(SpawnPoint to) {

    }
    public void OnMoveMiddle() {

    }
    public virtual void OnMoveEnd(SpawnPoint to, Vector3 offset) {
        var InHand = to.InHand;
        // Kinematic state follows the destination: the in-hand setting for a hand spawn point,
        // otherwise the table setting.
        this.PhysicsController.MoveRigidbody.IsKinematicExtended(InHand ? this.PhysicsController.kinematicInHand : this.PhysicsController.kinematicOnTable);

        // When the moving rigidbody sits on another GameObject, the hierarchy is detached,
        // reparented at the given offset with zero local rotation, and collapsed again. Otherwise
        // only the parent changes and offset is unused. NullMovableParents runs once more in both
        // cases.
        if (this.PhysicsController.MoveRigidbody.gameObject != this.gameObject) {
            MovableBackup.NullMovableParents(this);

            transform.parent = to.transform;
            transform.localPosition = offset;
            transform.localRotation = Quaternion.identity;

            MovableBackup.CollapseMovable(this);
        }
        else
            transform.parent = to.transform;

        MovableBackup.NullMovableParents(this);
    }
    public bool OnMoveToSpawnPointStart(SpawnPoint spawnPoint) {
        return false;
    }
    public bool OnMoveToContainerStart(Container container) {
        return false;
    }
    public void OnMoveToSpawnPointEnd(SpawnPoint end) {
    }
    public void OnMoveToContainerEnd(Container container) {
    }

    #endregion

    public void OnThrow() {
        // The delegate is copied to a local before the null check, so a handler removed in between
        // cannot cause a call on null.
        System.Action throwEvent = OnThrew;
        if(throwEvent != null) {
            throwEvent();
        }
    }
    
    /// <summary>
    /// Raises OnPicked and returns the requested spawn point unchanged; subclasses may override it.
    /// </summary>
    public virtual SpawnPoint OnPick(SpawnPoint where) {
        System.Action pickEvent = OnPicked;
        if(pickEvent != null) {
            pickEvent();
        }
        return where;
    }
    public virtual SpawnPoint OnDrop(SpawnPoint where) {
        return where;
    }
    public event System.Action<Collision> OnThrowCollisionEvent;
    public event System.Action OnPicked;
    public event System.Action OnThrew;
    public void OnThrowCollision(Collision collision) {
        OnThrowCollisionEvent?.Invoke(collision);
    }
}
