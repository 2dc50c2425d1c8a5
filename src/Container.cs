/*
 * Models a kitchen utensil that holds physical product parts, other movables and "virtual" product
 * entries, the liquids among which are merged into a single mixture entry. Pours arrive through
 * OnVirtualProductSphereHit, OnVirtualProductsHit and AddVirtualProductToContainer, and the
 * mixture's takenFlavours then drive the liquid's color, its classification as cream, dressing,
 * soup or mixture, and tasting. On each simulation tick Update moves the fluid temperature and
 * exchanges flavours between parts and fluid through the static HeatProducts helpers. Picking,
 * dropping and throwing swap the real colliders for a cloned collider object that nested movables
 * are reparented to, with WaitForEndMove deferring the swap until movement stops. The static
 * Primary slot tracks the container last picked, or whose contents the player is holding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Baking;
using CS.GUI;
using DarkTonic.MasterAudio;
using Rewired;
using Spawnpoints;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

public class Container : WorkStand, IInstantiable<Container>, IFluidContainer, IMovable, IOwnerable, IClickable, ICost, IMovableSpawnPointRegisterHandler, IIgnoreRaycast, ICollisionSoundable
{

    [Header("Container")]
    public List<ProductPart> parts = new List<ProductPart>();
    /// <summary>
    /// Only the direct children. Contents of nested containers are reached through
    /// MovablesRecursive, which walks this list in every container.
    /// </summary>
    public readonly List<IMovable> movables = new List<IMovable>();
    public bool CanContainProducts = true;
    [HideInInspector] public bool allowTasteContents = true;
    public bool CanContainMovables = true;
    /// <summary>
    /// Non-physical contents. AddVirtualProductToContainer folds every liquid into one entry whose
    /// productID is MixtureID, which GetFluid looks up. Non-liquid entries exist on their own only
    /// while there is no mixture; when the first liquid arrives they are turned into taste and
    /// removed.
    /// </summary>
    public List<ProductPartStats> virtualProductPartStats = new List<ProductPartStats>();
    /// <summary>
    /// Serialized, but every read of NullParentWhenInHand clears and rebuilds it, so inspector
    /// contents do not survive the first read.
    /// </summary>
    [SerializeField] protected List<Transform> nullParentWhenInHand = new List<Transform>();
    /// <summary>
    /// int.MinValue means "not assigned yet"; the GlobalId getter requests an id from the save/load
    /// manager on first read.
    /// </summary>
    private int globalId = int.MinValue;
    /// <summary>
    /// FixedUpdate compares this with a tilt input of (90 - angle) / 90, which is 1 upright and 0
    /// on the side. The default of 0.35 is reached at an angle of 58.5 degrees; tipped further,
    /// attaching is disabled and the contents are detached.
    /// </summary>
    [SerializeField] private float _scaleTresholdFluids = 0.35f;
    [SerializeField] private bool _scaleTriggersInContext = true;
    /// <summary>
    /// Maps each product ID to the summed Quantity of the direct parts with that ID.
    /// CalculatePartsMassRatios rebuilds it on every part attach and detach, and Update passes it
    /// to HeatProducts as the per-type mass.
    /// </summary>
    private Dictionary<int, float> partsTypeMass = new Dictionary<int, float>();
    
    /// <summary>
    /// Start subscribes CalculateFluidMass here. The handler runs after liquid additions and after
    /// leaks, which keeps fluidMass in step with the liquid entries.
    /// </summary>
    public Action OnFluidQuantityChange;
    public event Action<IMovable> MovableDetachedEvent;
    
    [SerializeField] private bool drawDebugGizmos;
    public bool IsCheckoutPlate;
    public bool containerInCheckout;
    private bool duringShiftMovement;
    public WaterSurface water;
    public Collider BottomCollider;
    public GameObject normalBody;
    public Sprite icon;
    public Sprite bigPicture;
    public string collisionSound;
    [SerializeField] private string customPutDownSound;
    [SerializeField] private float customPutDownSoundDelay;
    public UtensilCategory category;
    private ContextObjectData contextObjectData;

    public HeatTrigger OwnHeatTrigger;

    [SerializeField] private ParticleSystem _steamParticles;
    
    [SerializeField] private Transform fryingParticlesPositionToKeep;
    /// <summary>
    /// Passed to the leak controller in OnFluidLeak so that leaked fluid is spawned with this
    /// sphere type.
    /// </summary>
    [SerializeField] private Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;

    private FluidFryingVisualsData currentFluidFryingVisualsData;
    private QualityVFXController currentFluidFryingParticles;

    /// <summary>
    /// Written only by ChangeWaterVisuals: the mixture's evaluated color after thermal darkening.
    /// </summary>
    private Color liquidColor;

    [SerializeField] private bool unsaveable;
    public bool BlockHandRotation { get; set; }
    public bool BlockPuttingDown { get; set; }
    /// <summary>
    /// Cached sum of liquid entry masses. It is refreshed only by CalculateFluidMass, so code that
    /// edits virtualProductPartStats directly must call it.
    /// </summary>
    private float fluidMass;
    private float partsTotalMass;

    [SerializeField] private List<MovableDestination> movableDestinations;
    [SerializeField] private Vector3 pivotOffset;
    [SerializeField] private Vector3 pivotInHand;
    [SerializeField] private Vector3 rotateInHand;
    [SerializeField] private Vector3 rotateOffset;
    public Vector3 MoveToContainerPivot => Vector3.zero;
    
    private bool isMoving;
    private MovablePhysics physicsController;
    private MovableAnimationController animationController;
    [SerializeField] private int uniqueId;
    /// <summary>
    /// The four goodness types whose positive point values ChangeWaterVisuals averages to darken
    /// the liquid color.
    /// </summary>
    private readonly List<GoodnesType> thermalGoodnessAppealToColor = new List<GoodnesType> { GoodnesType.ThermalBaking, GoodnesType.ThermalFrying, GoodnesType.ThermalGrilled, GoodnesType.ThermalDeepFrying };
    public bool canDump;

    public IMovable AttachedMovable { get; set; }

    /// <summary>
    /// Built anew on every read, so callers that loop over it several times pay for several
    /// traversals.
    /// </summary>
    public List<IMovable> MovablesRecursive
    {
        get
        {
            List<IMovable> list = new List<IMovable>();
            this._MovablesRecursive(list);
            // Equals(null) also catches destroyed Unity objects held through the interface, which
            // a plain == null on an interface reference would miss.
            list.RemoveAll((IMovable i) => i == null || i.Equals(null));
            return list;
        }
    }

    private Quaternion cameraLocalRotBackup;
    private Vector3 cameraLocalPosBackup;
    [SerializeField] protected float fluidsMaxVolume;
    [SerializeField] private bool usePredefinedLocalSpaceBounds;
    [SerializeField] private Bounds predefinedLocalSpaceBounds;

    public string CustomPutDownSound => customPutDownSound;
    public float CustomPutDownSoundDelay => customPutDownSoundDelay;

    /// <summary>
    /// Price lookup by this asset's id in the container price table.
    /// </summary>
    public float Cost => Game.Configurations.Common.Prices.GetPrice(this.id, AssetBundleType.CONTAINERS);

    public HeatTrigger CurrentHeatTrigger => this.PhysicsController.CurrentHeatTrigger;

    /// <summary>
    /// Heat of the trigger the physics controller currently reports, or 0 when it reports none.
    /// Update and the frying visuals read this value.
    /// </summary>
    public virtual float Heat
    {
        get
        {
            if (this.CurrentHeatTrigger != null)
            {
                return this.CurrentHeatTrigger.Heat;
            }
            return 0f;
        }
    }

    public Bounds LocalSpaceBounds
    {
        get
        {
            // A serialized predefined box takes precedence over the physics controller's bounds.
            // GetMoveEndRotation uses the result for grid placement.
            if (!this.usePredefinedLocalSpaceBounds)
            {
                return this.PhysicsController.LocalSpaceBounds;
            }
            return this.predefinedLocalSpaceBounds;
        }
    }

    [SerializeField] private bool _steamEnabled;

    private float _steamRateOverTimeRef;

    [SerializeField] private GameObject _collidersToClone;

    private Coroutine muteCoroutine;
    private Coroutine clickDsiabled;
    private bool waitingForUnprimary;
    
    public Color LiquidColor => liquidColor;

    /// <summary>
    /// True if any virtual entry is liquid-typed, not only the mixture entry.
    /// </summary>
    public bool IsAnyFluid
    {
        get
        {
            for (int i = 0; i < virtualProductPartStats.Count; i++)
            {
                if (this.virtualProductPartStats[i].type.Is(ProductType.Liquid))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Falls back in order: the mixture's own goodness type, then the heat trigger's thermal type,
    /// then ThermalFrying.
    /// </summary>
    public GoodnesType FluidsGoodnesType
    {
        get
        {
            ProductPartStats product = this.GetFluid();
            if (product != null)
            {
                return product.FluidGoodnesType;
            }
            if (this.CurrentHeatTrigger != null)
            {
                return this.CurrentHeatTrigger.ThermalGoodnesType;
            }
            return GoodnesType.ThermalFrying;
        }
    }


    /// <summary>
    /// Sum over all liquid-typed entries, and 0 when there are none. Leak, tasting and the
    /// running-water sound threshold of 1000 all read this.
    /// </summary>
    public float FluidsQuantity
    {
        get
        {
            float quantity = 0f;
            foreach (var ppstats in this.virtualProductPartStats)
            {
                if (ppstats.type.Is(ProductType.Liquid))
                {
                    quantity += ppstats.quantity;
                }
            }
            return quantity;
        }
    }

    /// <summary>
    /// Reads and writes the temperature of the GetFluid entry. The setter does nothing when no
    /// liquid entry exists, so temperature resets made after the fluid is removed have no effect.
    /// </summary>
    public float FluidsTemperature
    {
        get
        {
            if (this.IsAnyFluid)
            {
                return this.GetFluid().temperature;
            }
            return 0f;
        }

        private set
        {
            if (this.IsAnyFluid)
            {
                this.GetFluid().temperature = value;
            }
        }
    }

    public float FluidsMass => this.fluidMass;

    public float PartsTotalMass => this.partsTotalMass;

    /// <summary>
    /// A plain sum of the liquid entries' densities, not a weighted average.
    /// </summary>
    public float FluidsDensity
    {
        get
        {
            float totalDensity = 0f;
            foreach (var ppstats in this.virtualProductPartStats)
            {
                if (ppstats.type.Is(ProductType.Liquid))
                {
                    totalDensity += ppstats.density;
                }
            }
            return totalDensity;
        }
    }

    public SpawnPoint OwnerSpawnPoint { get; set; }

    public GameObject gameObject { get { return base.gameObject; } }
    public SpawnPoint PreviousSpawnPoint { get; set; }
    public Stand Owner { get; set; }

    public List<MovableDestination> PossibleDestinations
    {
        get {return this.movableDestinations == null ? null : this.movableDestinations;}
    }

    /// <summary>
    /// The first configured destination, or Containers when the list is empty.
    /// </summary>
    public MovableDestination MainDestination => this.movableDestinations.Count == 0 ? MovableDestination.Containers : this.movableDestinations[0];

    /// <summary>
    /// Set to true in Awake; the private setter is not used anywhere else in this class.
    /// </summary>
    public bool IsAutoThrown { get; private set; }
    
    public Vector3 PivotOffset => this.pivotOffset;
    public Vector3 PivotInHand => this.pivotInHand;
    public Vector3 RotateInHand => this.rotateInHand;
    public Vector3 RotateOffset => this.rotateOffset;
    public bool IsMoving
    {
        get => isMoving;
        // Assigning propagates the flag to every nested movable. WaitForEndMove polls the getter.
        set
        {
            this.isMoving = value;
            foreach (var movable in MovablesRecursive)
            {
                movable.IsMoving = value;
            }
        }
    }

    public MovablePhysics PhysicsController
    {
        get
        {
            // Gets the MovablePhysics component, or adds one if the object has none. Any exception
            // during this leaves the field null, which callers then receive.
            try
            {
                if(this.physicsController == null)
                {
                    this.physicsController = this.GetComponent<MovablePhysics>();
                    if (this.physicsController == null)
                    {
                        this.physicsController = this.gameObject.AddComponent<MovablePhysics>();
                    }
                }
            }
            catch (Exception)
            {
                this.physicsController = null;
            }
            return physicsController;
        }
    }

    public virtual List<Transform> NullParentWhenInHand
    {
        get
        {
            // The list is emptied first, so each read returns only what is gathered below.
            this.nullParentWhenInHand.Clear();
            if (this.nullParentWhenInHand != null && !this.nullParentWhenInHand.Contains(this.PhysicsController.MoveRigidbody.transform))
            {
                this.nullParentWhenInHand.Add(this.PhysicsController.MoveRigidbody.transform);
            }
            // Nested containers give only their own move rigidbody, because MovablesRecursive
            // already lists their contents separately. Other movables give whatever their own
            // NullParentWhenInHand returns.
            foreach (var movable in this.MovablesRecursive)
            {
                if(movable is Container)
                {
                    this.nullParentWhenInHand.Add(movable.PhysicsController.MoveRigidbody.transform);
                }    
                else
                {
                    this.nullParentWhenInHand.AddRange(movable.NullParentWhenInHand);
                }
            }
            return this.nullParentWhenInHand;
        }
    }

    public MovableAnimationController AnimationController
    {
        get
        {
            // Adds a new component on first access without looking for one already on the object.
            if (this.animationController == null)
            {
                this.animationController = this.gameObject.AddComponent<MovableAnimationController>();
            }
            return this.animationController;
        }
    }

    public int UniqueId => this.uniqueId;

    public virtual bool CanThrow => true;
    public bool PhysicsEnabled => true;

    public bool IsThrow { get; set; }

    public string GetCollisionSoundName => collisionSound;
    public virtual bool CanDump => canDump;
    public virtual bool CanPutOnFloor => true;
    public ContainsTrigger ContainsTrigger { get; set; }

    /// <summary>
    /// Set by OnPick and by Update when the player holds one of this container's movables.
    /// Unprimary clears it after a delay.
    /// </summary>
    public static Container Primary { get; private set; }

    public List<ProductPart> Parts
    {
        get
        {
            // DeleteNullsFromParts changes the parts field itself, so even this getter mutates
            // state.
            this.DeleteNullsFromParts();
            // A fresh copy of the direct parts plus the products on directly attached skewers,
            // with duplicates skipped. Skewers inside nested containers are not included here.
            var keepinMind = new List<ProductPart>();
            keepinMind.AddRange(this.parts);
            for (int i = 0; i < this.movables.Count; i++)
            {
                if(this.movables[i] is Skewer skewer)
                {
                    for (int j = 0; j < skewer.AttachedProducts.Count; j++)
                    {
                        if(!keepinMind.Contains(skewer.AttachedProducts[j]))
                            keepinMind.Add(skewer.AttachedProducts[j]);
                    }
                }
            }
            return keepinMind;
        }
    }

    /// <summary>
    /// Leaves out parts whose physics ties them to the container that spawned them. Each use of
    /// Parts in the loop rebuilds that list.
    /// </summary>
    public List<ProductPart> GetPartsThatCanBeMoved()
    {
        var parts = new List<ProductPart>();
        for (int i = 0; i < this.Parts.Count; i++)
        {
            if (!this.Parts[i].PhysicsController.ShouldBeTiedToSpawningContainer)
            {
                parts.Add(this.Parts[i]);
            }
        }

        return parts;
    }
    
    public List<ProductPart> GetPartsThatCanBeChopped()
    {
        // Additionally leaves out LooseProduct parts.
        return GetPartsThatCanBeMoved().Where(part => part.stats.type != ProductType.LooseProduct).ToList();
    }

    public int GlobalId
    {
        get
        {
            // Lazy assignment. A setter call before the first read keeps the saved id, and no new
            // one is requested.
            if(this.globalId == int.MinValue)
            {
                this.globalId = Game.SaveLoadManager.GetGlobalId();
            }
            return globalId;
        }

        set
        {
            this.globalId = value;
        }
    }

    private void DeleteNullsFromParts()
    {
        if (this.parts.Count == 0)
            return;
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        // An error is logged for each null found.
        for (int i = this.parts.Count - 1; i >= 0; i--)
        {
            if (this.parts[i].IsNull())
            {
                this.parts.RemoveAt(i);
                Debug.LogError("Null parts in container in " + gameObject.name, gameObject);
            }
        }
    }

    public SpawnPoint LastMainSpawnPoint
    {
        get
        {
            // Groups this container and every nested container by nesting depth (0 for this one).
            // dict.Last() relies on the dictionary listing levels in insertion order, and levels
            // are added in ascending order. Example: a pot holding two bowls, one of which holds a
            // cup, has only the cup at depth 2, so the cup's MainSpawnPoint is returned. With
            // several containers at the deepest depth, one is picked at random.
            Dictionary<int, List<Container>> dict = new Dictionary<int, List<Container>>();
            LastMainSpawnPointRecursion(this, dict, 0);
            return dict.Last().Value.RandomElement().MainSpawnPoint;
        }
    }

    private void LastMainSpawnPointRecursion(Container c, Dictionary<int, List<Container>> dict, int level)
    {
        if (!dict.ContainsKey(level))
            dict.Add(level, new List<Container>());
        dict[level].Add(c);

        foreach (var movable in c.movables)
        {
            var container = movable as Container;
            if (container != null)
                LastMainSpawnPointRecursion(container, dict, level+1);
        }
    }

    public bool LoadStart { get; set; }

    public Collider BottomColliderProperty { get { return this.BottomCollider; } }
    public HeatTrigger OwnHeatTriggerProperty { get { return this.OwnHeatTrigger; } }
    public WaterSurface WaterSurface { get { return this.water; } }
    public int AssetId => this.id;

    public override void Awake()
    {
        // Registers with the kitchen object container; OnDestroy unregisters.
        base.Awake();
        
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        
        // When no collider source is set, normalBody is used. Its MovableBackup is cached for the
        // collider swapping in SetClonedColliders and SetDefaultColliders.
        if(this._collidersToClone == null && this.normalBody != null)
        {
            this._collidersToClone = this.normalBody;
        }

        if (this._collidersToClone != null)
        {
            this._mbCollidersToClone = this._collidersToClone.GetComponent<MovableBackup>();
        }

        // The camera point's local pose is stored so that RegisterToSpawnPoint and
        // UnRegisterFromSpawnPoint can restore it after reparenting.
        if (this.CameraPoint != null)
        {
            this.cameraLocalPosBackup = this.CameraPoint.localPosition;
            this.cameraLocalRotBackup = this.CameraPoint.localRotation;
        }

        if (this._steamParticles != null)
        {
            // Reference emission rate for SetDinnerSteam, which scales from it.
            this._steamRateOverTimeRef = this._steamParticles.emission.rateOverTimeMultiplier;
        }

        if (this.water != null)
        {
            this.water.Init(this);
        }
        this.contextObjectData = GetComponent<ContextObjectData>();
        IsAutoThrown = true;
    }

    public virtual float FluidsMaxVolume { get => this.fluidsMaxVolume; }

    public override void Start()
    {
        // Fluid mass is recomputed on every fluid quantity change from here on.
        this.OnFluidQuantityChange += CalculateFluidMass;
        // The container's own heat source is the first child HeatTrigger that is not a
        // WaterHeatTrigger, or null if there is none.
        this.OwnHeatTrigger = this.GetComponentsInChildren<HeatTrigger>().FirstOrDefault(p => !(p is WaterHeatTrigger));
        // Reads the field, not the lazy property, so no physics component is created here.
        if (this.physicsController != null && this.physicsController.CanBreak)
        {
            PlateCounter.Me.ReportAppear(this);
        }
    }

    public override void Update()
    {
        base.Update();
        UpdateColliders();

        // Tasting is triggered by the special action button while hovered with an empty hand,
        // while there is fluid, outside Pizza and Sushi modes, while not paused, and not on a
        // Pipette. TasteContent relies on the mixture entry existing at that point.
        if (!GameManager.Me.GameStateHasFlag(GameState.Pizza) && !GameManager.Me.GameStateHasFlag(GameState.Sushi) &&
            this.allowTasteContents && this.IsHovered && Player.Me.ActiveMovable == null && this.IsAnyFluid &&
            !GameManager.Paused && !(this is Pipette) && Game.Input.SpecialAction.GetButtonDown(true, "tut_taste"))
        {
            this.TasteContent();
        }
        
        if (this.IsHovered && Player.Me.ActiveMovable == null)
        {
            Game.Input.LeftClick.ShowUIHint("tut_pickup");
        }

        // After destroyed parts are pruned, ProductPart movables that are no longer in parts are
        // dropped too, so the two lists stay consistent.
        if(this.parts.RemoveAll(p => p == null || p.gameObject == null) > 0)
        {
            this.movables.RemoveAll(m => m is ProductPart && !this.parts.Contains((ProductPart)m));
        }

        // While this container is Primary and not held itself, the 5 second Unprimary countdown
        // starts once it is empty or once the player holds one of its movables.
        if (Primary == this)
        {
            if (!this.waitingForUnprimary && !(Player.Me.ActiveMovable == this))
            {
                if(movables.Count == 0 || movables.Exists(x => Player.Me.ActiveMovable == x))
                {
                    StartCoroutine(this.Unprimary());
                }
            }
        }
        else
        {
            // A container that is not Primary becomes Primary when the player holds one of its
            // direct movables. Resetting waitingForUnprimary keeps a pending Unprimary from
            // clearing it.
            if(movables.Count > 0)
            {
                if(movables.Exists(x => Player.Me.ActiveMovable == x))
                {
                    this.waitingForUnprimary = false;
                    Primary = this;
                }
            }
        }

        // Only on simulation ticks with fluid present. With heat, the temperature rises by Heat ×
        // SimTickTime while below 100; for example, Heat 20 with a 0.1 s tick adds 2 degrees per
        // tick. Without heat it cools toward StartingFluidsTemperature when the physics controller
        // allows it. SetFluidsTemperature clamps the result.
        if (Game.KitchenServices.Stands.SimTick && this.IsAnyFluid)
        {
            if (this.Heat > 0f)
            {
                if (this.FluidsTemperature < 100f)
                {
                    this.ChangeFluidsTemperature(this.Heat * Game.KitchenServices.Stands.SimTickTime);
                }
            }
            else if (this.FluidsTemperature > Constants.Me.fluidInfos.StartingFluidsTemperature && this.PhysicsController.temperatureReduction)
            {
                this.ChangeFluidsTemperature(-1 * this.PhysicsController.GetTemperatureCoolSpeed(this.FluidsTemperature) * Game.KitchenServices.Stands.SimTickTime);
            }

            // Flavour exchange runs with the freshly updated temperature and the cached part and
            // fluid masses.
            HeatProducts(this.Heat, this.FluidsTemperature, Game.KitchenServices.Stands.SimTickTime, this.Parts, this.virtualProductPartStats, this.partsTypeMass, this.partsTotalMass, this.FluidsMass);
        }
        // 50 is the steam threshold for the average part temperature.
        SetDinnerSteam(50);
        SetFryingParticles();
    }
    
    /// <summary>
    /// This container first when includeSelf is true, then every nested container, each listed
    /// once.
    /// </summary>
    public List<Container> GetContainersRecursive(bool includeSelf)
    {
        var result = new List<Container>();
        if (includeSelf) result.Add(this);
        foreach (var movable in this.MovablesRecursive)
        {
            var container = movable as Container;
            
            if (container && !result.Contains(container)) result.Add(container);
        }
        return result;
    }

    /// <summary>
    /// Virtual entries of this container and of every nested container, concatenated without
    /// merging.
    /// </summary>
    public List<ProductPartStats> GetVirtualPartsRecursive()
    {
        var result = new List<ProductPartStats>();
        foreach (var container in this.GetContainersRecursive(true))
        {
            result.AddRange(container.virtualProductPartStats);
        }
        return result;
    }

    /// <summary>
    /// When a list is passed in, this container's parts are appended without a duplicate check.
    /// Skewer products and nested containers' direct parts are only added if not already present.
    /// </summary>
    public List<ProductPart> GetPartsRecursive(List<ProductPart> result = null)
    {
        if (result == null) 
            result = new List<ProductPart>(this.parts);
        else
            result.AddRange(this.parts);
        foreach (var movable in this.MovablesRecursive)
        {
            var skewer = movable as Skewer;
            if (skewer != null)
            {
                for (int i = 0; i < skewer.AttachedProducts.Count; i++)
                {
                    if (!result.Contains(skewer.AttachedProducts[i]))
                        result.Add(skewer.AttachedProducts[i]);
                }
            }
            var containerObj = movable as Container;
            if (containerObj == null)
                continue;
            foreach (var product in containerObj.parts)
                if (!result.Contains(product)) result.Add(product);
        }
        return result;
    }

    /// <summary>
    /// Keeps the cloned colliders at the container pose during physics steps.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        this.UpdateColliders();
        var activeContainer = Player.Me.ActiveContainer;
        var currentMovable = ContextStrategyController.Me.CurrentMovable as Container;

        // Applies only to checkout plates held or being handled by a context, while no context
        // action is running and a contains trigger is present.
        if (activeContainer == this || (currentMovable != null && currentMovable == this))
        {
            if (ContextStrategyController.Me.CurrentContext == null && this.IsCheckoutPlate && this.ContainsTrigger != null)
            {
                // Example: tilted 70 degrees gives input (90 - 70) / 90 = 0.22, which is below
                // 0.35, so attaching is disabled and every nested movable is detached. Tilted 30
                // degrees gives 0.67, so attaching stays enabled and the method returns.
                var angle = Vector3.Angle(this.transform.up, Vector3.up);
                var input = Mathf.InverseLerp(90f, 0f, angle);
                
                // A SliceContainer more than 90 degrees over is measured from its other face, so
                // flipping it fully counts as upright again.
                if (angle > 90f && activeContainer is SliceContainer)
                {
                    angle = Vector3.Angle(-this.transform.up, Vector3.up);
                    input = Mathf.InverseLerp(90f, 0f, angle);
                }

                if (this._scaleTresholdFluids < input)
                {
                    this.ContainsTrigger.DisableAttaching = false;
                    return;
                }

                this.ContainsTrigger.DisableAttaching = true;
                

                // Pizzas that are detached get their rigidbody and colliders switched back in the
                // same way SetDefaultColliders does.
                foreach (var movable in this.MovablesRecursive)
                {
                    movable.PhysicsController.Detach();
                    if(movable is Pizza.PizzaBase pizza)
                    {
                        pizza.SetRigidbody(false, false);
                        pizza.ToggleColliders(true);
                    }
                }
            }
        }
    }

    public void OnCreate(SpawnPoint where = null)
    {
        // Registers the object with MovableBackup. When a spawn point is given, the same
        // end-of-move handling runs as for a normal move with no offset.
        MovableBackup.AddBackup(gameObject);
        if(where != null)
            this.OnMoveEnd(where, Vector3.zero);
    }
    
    public Container GetInstance()
    {
        // Clones the whole GameObject, so children and contents present at that moment come along.
        return Object.Instantiate(this.gameObject).GetComponent<Container>(); 
    }

    /// Rejestracja do spawnpoint
    public virtual void RegisterToSpawnPoint(SpawnPoint spawnPoint)
    {
        // Moves the camera point under the spawn point and restores the local pose saved in Awake.
        if (this.CameraPoint != null)
        {
            this.CameraPoint.transform.parent = spawnPoint.transform;
            this.CameraPoint.localPosition = this.cameraLocalPosBackup;
            this.CameraPoint.localRotation = this.cameraLocalRotBackup;
        }
    }

    public virtual void UnRegisterFromSpawnPoint()
    {
        // Returns the camera point to this container with the pose saved in Awake.
        if (this.CameraPoint != null)
        {
            this.CameraPoint.transform.parent = this.transform;
            this.CameraPoint.localPosition = this.cameraLocalPosBackup;
            this.CameraPoint.localRotation = this.cameraLocalRotBackup;
        }
    }

    private void ReportDelta(VirtualProductSphereTrigger sphere)
    {
        // Only spheres whose owner has a transporter are reported. The product with the largest
        // share in the sphere is reported; with equal shares, the first in the sphere's order
        // wins.
        if (sphere.Owner && sphere.Owner.ownerTransporter)
        {
            var source = sphere.virtualProducts.OrderByDescending(x => x.Value);
            var first = source.First();
            var product = first.Key.productID;
            GUIKitchen.Me.pouring.ReportPouring(this, product);
        }
    }

    /// <summary>
    /// Base adds nothing. FetchIngredientsQuantity counts whatever overrides put into the list.
    /// </summary>
    public virtual void GetCustomVirtualProducts(List<ProductPartStats> customVirtualProducts)
    {
        
    }

    public virtual bool RemoveCustomVirtualProducts()
    {
        return false;
    }

    // Wywoï¿½ywane przez VirtualProductSphere z producentï¿½.
    public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
    {
        // Empty spheres are ignored. Otherwise the sphere's quantity is credited to the
        // transporter's removed-at-container count before the contents are added.
        if (sphere.virtualProducts.Count > 0)
        {
            sphere.Owner.ownerTransporter.spheresRemovedAtContainer += sphere.quantity;
            this.ReportDelta(sphere);

            if (sphere.Owner.ContainsFluid)
            {
                if (Player.Me.ActiveMovable == this)
                {
                    Game.KitchenServices.KitchenInput.ForceFeedbackVibration(0f, 0.3f);
                }

                // Above 1000 units of fluid a running-water sound plays on every hit. The mute
                // coroutine is restarted each time, so all sounds on this transform stop 0.2 s
                // after the latest hit.
                if (this.FluidsQuantity > 1000)
                {
                    MasterAudio.PlaySound3DAtTransform("Water_Running_Container_With_Water", this.transform);
                    
                    if(this.muteCoroutine != null)
                    {
                        StopCoroutine(this.muteCoroutine);
                    }

                    this.muteCoroutine = StartCoroutine(this.MuteCoroutine());
                }
                    
            }
            this.OnVirtualProductsHit(sphere.virtualProducts, sphere.quantity, sphere.Owner.ContainsFluid, sphere.Owner.temperature);
        }
    }

    IEnumerator MuteCoroutine()
    {
        // All sounds on this transform stop, including any frying sound.
        yield return new WaitForSeconds(0.2f);
        
        MasterAudio.StopAllSoundsOfTransform(this.transform);
    }

    public void ApplySaveData(List<ProductPartStats> savedVirtualProducts, float fluidTemperature = 0)
    {
        // The caller's list object becomes this container's list.
        this.virtualProductPartStats = savedVirtualProducts;
        // The parameterless ChangeWaterPhysicals runs one frame later, by which time the restored
        // entries are in place.
        Game.Coroutines.StartWaitForNextFrame(ChangeWaterPhysicals);
        CalculateFluidMass();
        
        foreach (var virtProd in this.virtualProductPartStats)
        {
            // Resets each entry's thermal goodness areas and refreshes visuals before the
            // temperature is restored.
            virtProd.thermalGoodness.LoadArea(0);
            ChangeWaterVisuals(virtProd);
        }

        SetFluidsTemperature(fluidTemperature);

        var fluidPps = GetFluid();

        // A null fluid makes this lifted comparison false, so nothing happens without a mixture.
        // With a mixture whose color data is empty, the color is rebuilt from each taken flavour's
        // product color and weight.
        if (fluidPps?.fluidsColorData.OverallAmount <= 0.0f)
        {
            foreach (var kvp in fluidPps.takenFlavours)
            {
                var product = ProductsManager.Me.GetProductGroup(kvp.Key);
                fluidPps.fluidsColorData.AddColor(product.stats.color, product.stats.addColorWeight, kvp.Value);
            }
        }
    }

    public void AddFluidToContainer(ProductPartStats fluidPPS, float fluidQuantity, float fluidTemperature)
    {
        // Zero is ignored. Water physics run before the add, so SetTemperature still sees the old
        // quantity for its blend.
        if (fluidQuantity == 0) return;

        ChangeWaterPhysicals(fluidQuantity, fluidTemperature);
        this.AddVirtualProductToContainer(fluidPPS, fluidQuantity);
        ChangeWaterVisuals(fluidPPS);
    }

    public void ChangeWaterPhysicals()
    {
        // Used after loading. SetTemperature gets the current temperature, so it compares equal
        // and changes nothing; only activation and height are applied.
        var quantity = this.FluidsQuantity;
        var temperature = this.FluidsTemperature;

        SetWaterActive(quantity);
        SetHeight(0.000001f, true);
        SetTemperature(quantity, temperature);
    }

    public void ChangeWaterPhysicals(float quantity, float temperature)
    {
        SetWaterActive(quantity);
        SetHeight(quantity, true);
        SetTemperature(quantity, temperature);
    }

    private void SetWaterActive(float quantity)
    {
        // Only activates the surface. Deactivation happens in the leak, tasting and clearing
        // paths.
        if (this.water != null && quantity > 0)
        {
            this.water.Active = true;
        }
    }

    private void SetHeight(float quantity, bool setQuantity)
    {
        if (this.water != null)
        {
            this.water.ChangeHeight(quantity, setQuantity);
        }
    }
    
    private void SetTemperature(float quantity, float temperature)
    {
        // Weighted average of old and incoming fluid, computed before the incoming quantity is
        // counted. Example: 1000 units at 20 degrees plus 500 at 80 gives (20000 + 40000) / 1500 =
        // 40 degrees.
        if(FluidsTemperature != temperature)
        {
            var oldQuantity = this.FluidsQuantity;
            SetFluidsTemperature((this.FluidsTemperature * oldQuantity + temperature * quantity) / (oldQuantity + quantity));
        }
    }

    public void SetFluidsTemperature(float fluidsTemp)
    {
        // The range is StartingFluidsTemperature to 100, so passing 0 sets the starting
        // temperature whenever a liquid entry exists.
        this.FluidsTemperature = Mathf.Clamp(fluidsTemp, Constants.Me.fluidInfos.StartingFluidsTemperature, 100);
    }
    private void ChangeFluidsTemperature(float ValueToAdd)
    { 
        SetFluidsTemperature(this.FluidsTemperature + ValueToAdd);
    }

    public virtual void OnVirtualProductsHit(Dictionary<ProductPartStats, float> virtualProducts, float quantity, bool containsFluid, float temperature)
    {
        // Containers without a water surface accept nothing from spheres at all.
        if (this.water == null) 
            return;
        
        if (containsFluid)
        {
            var filtered = virtualProducts.Where(p => p.Key.type.Is(ProductType.Liquid));
            if (filtered != null)
            {
                KeyValuePair<ProductPartStats, float> firstFound = filtered.First();
                // Only the first liquid share of the sphere drives height and temperature.
                // Example: quantity 10 with water at 0.8 passes 8 units at the sphere's
                // temperature.
                ChangeWaterPhysicals(firstFound.Value * quantity, temperature);
            }
        }

        // Each entry gets quantity × its share. With {water: 0.8, salt: 0.2} and quantity 10, 8
        // water and 2 salt are added through AddVirtualProductToContainer.
        foreach (KeyValuePair<ProductPartStats, float> pair in virtualProducts)
        {
            float step = pair.Value;
            float forThisVirtualProduct = quantity * step;

            this.AddVirtualProductToContainer(pair.Key, forThisVirtualProduct);
        }

        foreach (KeyValuePair<ProductPartStats, float> pair in virtualProducts)
        {
            if (this.virtualProductPartStats.Count > 0)
            {
                ChangeWaterVisuals(pair.Key);
            }
        }
    }

    public void ChangeWaterVisuals(ProductPartStats stats)
    {
        // Needs a mixture with taken flavours; otherwise the color is left as it was.
        ProductPartStats fluidStats = GetFluid();
        if (!HasProductPartStatsAnyTakenFlavours(fluidStats))
        {
            return;
        }

        liquidColor = fluidStats.fluidsColorData.EvaluateColor();

        List<float> values = new List<float>();
        float averageThermalGoodnessAppealToColorValue = 0f;

        // Collects positive point values of the four color-relevant goodness types across all
        // thermal areas of the given stats, not of the mixture.
        foreach (var thermalGoodnessArea in stats.thermalGoodness.Areas)
        {
            foreach (var thermalGoodnessCategory in thermalGoodnessAppealToColor)
            {
                float currentGoodnessValue = thermalGoodnessArea.GetPointValue(thermalGoodnessCategory);
                
                if (currentGoodnessValue > 0f)
                {
                    values.Add(currentGoodnessValue);
                }
            }
        }
        if (values.Any())
        {
            averageThermalGoodnessAppealToColorValue = values.Average();
        }

        float edge0AverageGoodnessColor = 50f;
        float edge1AverageGoodnessColor = 100f;
        float edge0Brightness = 0f;
        float edge1Brightness = 60f;
        // The average is clamped to 50..100 and mapped to a 0..60 percent reduction of HSV value.
        // Example: average 75 gives 30, so a value of 0.8 becomes 0.8 - 0.24 = 0.56. Averages at
        // or below 50, or no values at all, leave the color unchanged.
        float lightnessReduction = Extensions.RemapValue(
            Mathf.Clamp(averageThermalGoodnessAppealToColorValue, edge0AverageGoodnessColor, edge1AverageGoodnessColor), 
            edge0AverageGoodnessColor, 
            edge1AverageGoodnessColor, 
            edge0Brightness, 
            edge1Brightness
            );
        float hue, saturation, lightness;
        hue = saturation = lightness = 0f;
    
        Color.RGBToHSV(liquidColor, out hue, out saturation, out lightness);
        
        lightness -= lightnessReduction * lightness / 100f;
        liquidColor = Color.HSVToRGB(hue, saturation, lightness);
        
        // Look data for the dominant taken flavour overrides the data for the container's
        // classified fluid id whenever the manager has data for that flavour.
        int fluidId = GetContainerFluidId();
        FluidData fluidLookData = ProductsManager.Me.GetFluidData(fluidId);
        int mainFlavour = GetFluid().GetMostQuantityTakenFlavour();
        FluidData mainFlavourLookData = ProductsManager.Me.GetFluidData(mainFlavour);
        fluidLookData = mainFlavourLookData != null ? mainFlavourLookData : fluidLookData;
        LiquidVisualsData liquidVisualsData = new LiquidVisualsData(liquidColor, fluidLookData);
        
        if (this.water != null)
        {
            this.water.UpdateLiquidVisuals(liquidVisualsData);
        }
    }

    #region FLUID LEAKING

    public Dictionary<ProductPartStats, float> OnFluidLeak(float quantity, WaterSurfaceLeakController leakController)
    {
        Dictionary<ProductPartStats, float> results = null;

        // Below 1 unit of fluid nothing leaks and null is returned. The requested amount is
        // clamped to between 1 and the current fluid quantity.
        if (this.FluidsQuantity >= 1f)
        {
            // fluidQuantity is measured once here, so every share below uses the quantity from
            // before any entry is reduced.
            float fluidQuantity = this.FluidsQuantity > 0f ? this.FluidsQuantity : 1f;

            quantity = Mathf.Clamp(quantity, 1f, fluidQuantity);
            results = new Dictionary<ProductPartStats, float>();

            // Dla ka¿dego virtual producta, oblicz jego proporcjonaln¹ iloœæ do wyciekn¹cej wody
            for (int i = 0; i < this.virtualProductPartStats.Count; i++)
            {
                // Iloœæ virtual producta, który wycieknie
                float leakedForThisVP = this.virtualProductPartStats[i].quantity * (quantity / fluidQuantity);

                // Example: 200 units of mixture leaking 50 gives leakedForThisVP 50 and fluidRatio
                // 0.25, so the leaked clone carries 25 percent of each taken flavour, and the same
                // amounts are removed from the source.
                if (this.virtualProductPartStats[i].type.Is(ProductType.Liquid))
                {
                    ProductPartStats fluids;
                    float fluidRatio = leakedForThisVP / fluidQuantity;
                    fluids = this.virtualProductPartStats[i].Clone();
                    fluids.takenFlavours.Clear();
                    fluids.density = this.virtualProductPartStats[i].density;

                    // Keys are copied first because the source dictionary is changed and entries
                    // are removed inside the loop.
                    foreach (int key in new List<int>(this.virtualProductPartStats[i].takenFlavours.Keys))
                    {
                        float takenFlavourValue = this.virtualProductPartStats[i].takenFlavours[key] * fluidRatio;

                        if (fluids.takenFlavours.ContainsKey(key))
                            fluids.takenFlavours[key] += takenFlavourValue;
                        else
                            fluids.takenFlavours.Add(key, takenFlavourValue);

                        // In the Baking state the batter flavour is copied into the leaked clone
                        // but is not taken from the container.
                        if (GameManager.Me.GameState != GameState.Baking || (
                                GameManager.Me.GameState == GameState.Baking &&
                                key != Game.Configurations.Baking.Common.BatterID))
                        {
                            this.virtualProductPartStats[i].takenFlavours[key] -= takenFlavourValue;

                            if (this.virtualProductPartStats[i].takenFlavours[key] <= 0)
                                this.virtualProductPartStats[i].takenFlavours.Remove(key);
                        }
                    }

                    // The value for a liquid is its share of the fluid before this leak;
                    // non-liquids are given as leaked amount per leaked unit.
                    results.Add(fluids, this.virtualProductPartStats[i].quantity / fluidQuantity);
                }
                else
                {
                    results.Add(this.virtualProductPartStats[i], leakedForThisVP / quantity);
                }

                this.virtualProductPartStats[i].quantity -= leakedForThisVP;

                // Entries left below 1 unit are removed, and i is stepped back so the entry that
                // moves into this index is not skipped.
                if (this.virtualProductPartStats[i].quantity < 1f)
                {
                    this.virtualProductPartStats.Remove(this.virtualProductPartStats[i]);
                    i--;
                }
            }

            this.OnFluidQuantityChange?.Invoke();

            if (leakController != null)
                leakController.LeakFluid(results, quantity, this.virtualSphereType);

            // When nothing liquid remains, the surface is hidden. The temperature reset changes
            // nothing here, since the setter needs a liquid entry.
            if (this.FluidsQuantity == 0f)
            {
                if (this.water != null)
                    this.water.Active = false;

                this.SetFluidsTemperature(0);
            }
        }

        return results;
    }

    #endregion

    public bool IsTurnedDown()
    {
        // Counts as turned down at 80 degrees or more away from world up.
        if (Vector3.Angle(this.transform.up, Vector3.up) < 80f)
        {
            return false;
        }

        return true;
    }

    public override void OnLeftClick()
    {
        // CanBeLeftClicked gates the click; subclasses change the behaviour through
        // ProcessLeftClick.
        if (!CanBeLeftClicked()) return;

        ProcessLeftClick();
    }
    
    protected virtual void ProcessLeftClick()
    {
        ContextObjectData context = this.gameObject.GetComponent<ContextObjectData>();
        // With an empty hand the container is picked up through a context strategy with no held
        // object, but only if the player has the PickUpContainers ability.
        if (Player.Me.ActiveMovable == null)
        {
            if(Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpContainers))
                ContextStrategyController.Me.Execute(null, context);
        }
        else
        {
            // A fork over a checkout plate with the right-click action pressed opens the hologram
            // strategy. Any other held object runs the strategy for the held context against this
            // one.
            if (this.IsCheckoutPlate && Game.Input.RightClick.GetButtonDown(true, "Open Hologram Strategy") && Player.Me.ActiveMovable is Fork)
            {
                (Player.Me.ActiveMovable as Fork).OpenHologramStrategy(this);
            }
            else
            {
                ContextObjectData heldContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(heldContext, context);
            }
        }
    }

    public virtual bool CanBeLeftClicked()
    {
        // Holding a product part or a cake blocks clicks only while this container is turned down.
        var unacceptableProductInHand = 
            Player.Me.ActiveMovable is ProductPart ||
            Player.Me.ActiveMovable is Cake;
        // CanBeClicked is false for 0.25 s after each move end. Containers at checkout never
        // accept clicks.
        return !this.containerInCheckout && this.CanBeClicked && (!unacceptableProductInHand || !IsTurnedDown());
    }

    public virtual Vector3 MoveOffset(SpawnPoint forThis)
    {
        return Vector3.zero;
    }

    public virtual void OnMoveStart(SpawnPoint to)
    {
        // The cloned colliders' backup layer becomes InContainer and their current layer InMove;
        // OnMoveEnd reverts both.
        if(this._mbClonedColliders != null)
        {
            this._mbClonedColliders.ChangeBackupLayer(LayerMask.NameToLayer("InContainer"));
            this._mbClonedColliders.SetLayer(LayerMask.NameToLayer("InMove"));
        }

        SetAllAsKinematic();
    }

    public void SetAllAsKinematic()
    {
        foreach (var movable in MovablesRecursive)
        {
            // Every nested movable and every direct part is made kinematic or not according to
            // kinematicPartsWhenMove.
            movable.PhysicsController.MoveRigidbody.IsKinematicExtended(this.PhysicsController.kinematicPartsWhenMove);
        }
        foreach (var product in this.parts)
        {
            product.SetRigidbodiesKinematic(this.PhysicsController.kinematicPartsWhenMove, this.PhysicsController.MoveRigidbody);
        }
    }

    public void OnMoveMiddle()
    {
    }

    private IEnumerator enableClick()
    {
        yield return new WaitForSeconds(0.25f);
        // Re-enables clicks and clears the handle so OnMoveEnd knows nothing is pending.
        this.CanBeClicked = true;
        this.clickDsiabled = null;
    }

    public virtual void OnMoveEnd(SpawnPoint to, Vector3 offset)
    {
        // A pending re-enable is cancelled, so the 0.25 s window restarts from the latest move.
        if(this.clickDsiabled != null)
        {
            StopCoroutine(this.clickDsiabled);
        }
        this.CanBeClicked = false;
        this.clickDsiabled = StartCoroutine(this.enableClick());
        
        var isInHand = to.InHand;
        
        //MoveRigidbody
        if (this.PhysicsController.MoveRigidbody.gameObject != this.gameObject)
        {
            MovableBackup.NullMovableParents(this);
            this.transform.parent = to.transform;
            this.transform.localPosition = offset;
            this.transform.localRotation = Quaternion.identity;
            MovableBackup.CollapseMovable(this);
        }
        else
        {
            this.transform.parent = to.transform;
        }
        
        // The container's own rigidbody uses the in-hand or on-table kinematic setting depending
        // on the target.
        this.PhysicsController.MoveRigidbody.IsKinematicExtended(
            isInHand
                ? this.PhysicsController.kinematicInHand
                : this.PhysicsController.kinematicOnTable);

        // Contents follow the parts-in-hand or parts-on-table setting. The cloned collider layers
        // changed in OnMoveStart are reverted here.
        if (!this.IsCheckoutPlate)
        {
            foreach (var movable in MovablesRecursive)
            {
                movable.PhysicsController.MoveRigidbody.IsKinematicExtended(
                    isInHand
                        ? this.PhysicsController.kinematicPartsInHand
                        : this.PhysicsController.kinematicPartsOnTable);
            }
            foreach (var product in this.parts)
            {
                product.SetRigidbodiesKinematic(
                    isInHand
                    ? this.PhysicsController.kinematicPartsInHand
                    : this.PhysicsController.kinematicPartsOnTable,
                        this.PhysicsController.MoveRigidbody);
            }

            if (this._mbClonedColliders != null)
            {
                this._mbClonedColliders.RevertLayer();
                this._mbClonedColliders.RevertBackupLayer();
            }

            MovableBackup.NullMovableParents(this);
        }
        else
        {
            // Checkout plates are left without any parent after the move.
            this.transform.SetParent(null);
        }

        if (to == Player.Me.HandSpawnPoint)
        {
            this.transform.rotation = GetMoveEndRotation(Player.Me.HandSpawnPoint);
        }
        
        // Re-attaches whatever overlaps the contains trigger at the final position.
        this.ContainsTrigger?.AttachByOverlap();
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

    public override string ToString()
    {
        // The display name comes from localization.
        return Localization.Get(this);
    }

    public event Action<Collision> OnThrowCollisionEvent;
    public event Action OnPicked;
    public event Action OnThrew;

    public virtual void OnThrowCollision(Collision collision)
    {
        // Breaking is possible only when breakable, not at checkout and not moving. The collision
        // event fires in every case.
        if (this.PhysicsController.CanBreak && !this.containerInCheckout && !this.IsMoving)
        {
            if (this.IsCheckoutPlate)
            {
                // Parts on a checkout plate are made dynamic so they fall out when it breaks.
                this.Parts.ForEach(value =>
                {
                    value.PhysicsController.MoveRigidbody.isKinematic = false;
                });
            }

            this.MovablesRecursive.ForEach(value =>
            {
                value.PhysicsController.MovableBackup.Detach();
                
                if(value is Pizza.PizzaBase pizza)
                {
                    pizza.SetRigidbody(false, false);
                    pizza.ToggleColliders(true);
                }
            });

            // More than 0.01 units of fluid leaves stains 0.15 units out from the first contact
            // point, projected against the contact normal.
            if (this.FluidsQuantity > 0.01f)
            {
                ContactPoint contactPoint = collision.contacts[0];
                this.WaterSurface.LeakController.DrawFluidStains(contactPoint.point + (contactPoint.normal * 0.15f), contactPoint.normal * -1f);
            }

            var particles = this.GetComponentInChildren<PouringParticleController>();
            if (particles != null)
            {
                // Pouring particles stop emitting and are detached.
                particles.VisualParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                particles.gameObject.transform.parent.parent = null;
                Destroy(particles.gameObject.transform.parent, 3f);
            }
        
            this.PhysicsController.Break(this.collisionSound);
        }

        this.OnThrowCollisionEvent?.Invoke(collision);
    }

    public virtual bool MovableAttached(IMovable m)
    {
        // Rejected when the movable's spawn point does not belong here or when movables are not
        // allowed. A movable already in the list returns false.
        if (!this.IsCorrectSpawnPoint(m) || !this.CanContainMovables)
            return false;

        if(!movables.Contains(m))
        {
            // Product parts are registered in parts before ownership is set, so the part's
            // previous AttachedMovable can still be checked by PartAttached.
            if(m is ProductPart productPart)
                PartAttached(productPart);
            movables.Add(m);
            m.AttachedMovable = this;
            m.OwnerSpawnPoint = this.MainSpawnPoint;
            m.Owner = this;
            return true;
        }
        return false;
    }

    private bool IsCorrectSpawnPoint(IMovable m)
    {
        // Table spawn points are accepted and hand or tongs spawn points are refused. Any other
        // owned spawn point must be one of this container's spawnPoints, and a movable with no
        // spawn point is accepted.
        if (m.OwnerSpawnPoint is TableSpawnPoint)
        {
            return true;
        }

        if (m.OwnerSpawnPoint is PlayerHandSpawnPoint || m.OwnerSpawnPoint is TongsSpawnPoint)
        {
            return false;
        }

        if (m.OwnerSpawnPoint != null)
        {
            foreach (SpawnPoint sp in this.spawnPoints)
            {
                if (m.OwnerSpawnPoint == sp)
                {
                    return true;
                }
            }
            return false;
        }

        return true;
    }

    public virtual bool MovableDetached(IMovable movable)
    {
        // Needs a live movable that is in the list; otherwise returns false and nothing changes.
        if (!movable.IsNull() && !movable.gameObject.IsNull() && movables.Contains(movable))
        {
            if (movable is ProductPart productPart)
                PartDetached(productPart);

            // Products on a detached skewer are unregistered from parts as well.
            if (movable is Skewer skewer)
                skewer.AttachedProducts.ForEach(x => PartDetached(x));
            
            movables.Remove(movable);
            movable.gameObject.transform.SetParent(null);
            movable.AttachedMovable = null;
            
            // While the player holds something, the detached movable becomes dynamic unless it is
            // that held rigidbody or this is a checkout plate. With nothing held, checkout plates
            // and KnifeBetter keep their kinematic state.
            if(Player.Me.ActiveMovable != null && Player.Me.ActiveMovable.PhysicsController != null && movable.PhysicsController != null)
            {
                if(Player.Me.ActiveMovable.PhysicsController.MoveRigidbody.GetInstanceID() != movable.PhysicsController.MoveRigidbody.GetInstanceID()
                    && !IsCheckoutPlate)
                    movable.PhysicsController.MoveRigidbody.isKinematic = false;
            }
            else if(!IsCheckoutPlate && !(movable is KnifeBetter))
                movable.PhysicsController.MoveRigidbody.isKinematic = false;
            
            if(movable.OwnerSpawnPoint != null && movable.OwnerSpawnPoint.ClearOnDetachFromContainer)
                movable.OwnerSpawnPoint.UnregisterMovable(movable, false);
                
            movable.Owner = null;
            // A movable that went to the player's hand is re-owned by the player when it is the
            // hand's main spawn.
            if (Game.KitchenServices.KitchenInput.IsInPlayerHand(movable))
            {
                if (Player.Me.MainSpawnPoint?.spawn == movable)
                {
                    movable.OwnerSpawnPoint = Player.Me.MainSpawnPoint;
                    movable.Owner = Player.Me;
                }
            }

            this.MovableDetachedEvent?.Invoke(movable);
            
            return true;
        }
        return false;
    }

    protected virtual bool PartAttached(ProductPart productPart)
    {
        var list = productPart.AttachedMovable as Container;

        // Skipped if already listed or if the part is currently attached to a checkout plate
        // container. Masses are recomputed after the add.
        if (!parts.Contains(productPart) && (productPart.AttachedMovable == null || list == null || !list.IsCheckoutPlate))
        {
            this.parts.Add(productPart);

            this.CalculatePartsTotalMass();
            this.CalculatePartsMassRatios();

            return true;
        }
        return false;
    }

    protected virtual bool PartDetached(ProductPart pp)
    {
        if (parts.Contains(pp))
        {
            this.parts.Remove(pp);
            // The part loses this container's contains trigger and every heat trigger of its water
            // and body, so it stops heating from here.
            if (pp.PhysicsController.containsTriggers.Contains(this.ContainsTrigger))
                pp.PhysicsController.containsTriggers.Remove(this.ContainsTrigger);
            if (this.water != null)
            {
                foreach (WaterHeatTrigger waterHeatTrigger in this.water.waterHeatTriggers)
                {
                    pp.PhysicsController.RemoveHeatTrigger(waterHeatTrigger);
                }
            }

            if (this.OwnHeatTrigger != null)
            {
                pp.PhysicsController.RemoveHeatTrigger(OwnHeatTrigger);
            }

            this.CalculatePartsTotalMass();
            this.CalculatePartsMassRatios();
            return true;
        }
        return false;
    }

    public void ChangeOwnHeatTriggerActiveState(bool isActive)
    {
        if(this.OwnHeatTrigger != null)
        {
            this.OwnHeatTrigger.gameObject.SetActive(isActive);
        }
    }

    protected virtual void _MovablesRecursive(List<IMovable> list)
    {
        // Appends this level's movables, then recurses into each container among them. Overrides
        // can add more.
        list.AddRange(this.movables);
        foreach (var it in this.movables)
        {
            Container container = it as Container;
            if (container != null)
            {
                container._MovablesRecursive(list);
            }
        }
    }

    public Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
    {
        // A SliceContainer faces the player, mirrored when its bottom is above its top.
        if (this is SliceContainer container)
        {
            if(container.top.transform.position.y > container.bottom.transform.position.y)
                return Player.Me.LookRotation;
            return Player.Me.InverseLookRotation;
        }
        if (spawnPoint is TableSpawnPoint)
        {
            return Player.Me.LookRotation;
        }
        // On a hook, the rotation points the hook point's local position toward back; without a
        // hook point the rotation is identity.
        if (spawnPoint is HookSpawnPoint)
        {
            if (this.PhysicsController.hookPoint == null)
            {
                return Quaternion.identity;
            }
            return spawnPoint.transform.rotation * Quaternion.FromToRotation(this.PhysicsController.hookPoint.localPosition, Vector3.back);
        }

        if (spawnPoint is GridPositionsSpawnPoint positionsSpawnPoint)
        {
            return positionsSpawnPoint.GetWorldPlacementRotation(this.LocalSpaceBounds);
        }

        // Default: the spawn point's rotation plus its configured yaw.
        return spawnPoint.transform.rotation * Quaternion.Euler(0f, spawnPoint.containerYRot, 0f);
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        // Hovering does nothing when CanBeHovered refuses it.
        if (this.CanBeHovered() == false) return;

        this.ShowOnHover(over, beforeClick);
    }

    protected virtual bool CanBeHovered()
    {
        // Refused at checkout, for StandContainers, and while a product part is held over this
        // container turned down.
        if (!this.containerInCheckout && !(Player.Me.ActiveMovable is ProductPart && IsTurnedDown()) &&
            !(this is StandContainer))
        {
            return true;
        }

        return false;
    }
    
    private void ShowOnHover(bool over, bool beforeClick)
    {
        this.ShowOutline(over, beforeClick);

        if (over)
        {
            this.shouldDisplayOnHover = true;
            // Every hover-in starts another DisplayOnHover coroutine; hovering out only clears the
            // flag.
            StartCoroutine(this.DisplayOnHover(0f));
        }
        else
        {
            this.shouldDisplayOnHover = false;
        }
    }

    protected override void sendInfoToHoverWindow()
    {
        base.sendInfoToHoverWindow();
        GUIKitchen.Me.hoverWindow.Show(this);
    }

    public virtual SpawnPoint OnPick(SpawnPoint where)
    {
        // Every nested movable ends up attached to this transform through its MovableBackup. Those
        // below the container are first detached and unparented.
        foreach (var movable in this.MovablesRecursive)
        {
            var mb = movable.PhysicsController.MovableBackup;
            if(!movable.PhysicsController.transform.IsBelow(this.transform, this.transform.up))
                mb.Attach(this.transform);
            else
            {
                mb.Detach();
                movable.gameObject.SetParentWithBones(null);
            }

            mb.Attach(this.transform);
        }
        // Collider cloning waits for the move to finish. Picking from another container keeps the
        // source colliders' layers.
        OnPickUpdateColliders(where.Owner is Container);
        Container.Primary = this;
        this.OnPicked?.Invoke();
        return where;
    }

    public virtual SpawnPoint OnDrop(SpawnPoint where)
    {
        // Default colliders come back after the move, and Primary is released through the 5 s
        // delay.
        this.OnDropUpdateColliders();
        StartCoroutine(this.Unprimary());
        return where;
    }

    public void OnThrow()
    {
        // Colliders are restored at once, without waiting for a move end.
        this.OnThrowUpdateColliders();
        // Unless Shift is held, each direct movable gets an impulse along the camera's forward
        // direction scaled by its mass, its throw modifier and the input's throw force, so the
        // contents fly with the container.
        if (!Game.KitchenServices.KitchenInput.Shift)
        {
            foreach (var movable in this.movables)
            {
                var physics = movable.PhysicsController;
                Rigidbody rigid = physics.MoveRigidbody;
                rigid.AddForce(Camera.main.transform.forward * rigid.mass * physics.throwForceMod * Game.KitchenServices.KitchenInput.ThrowForce, ForceMode.Impulse);
            }
        }
        (this.PhysicsController as MovableLidPhysics)?.SetLid(false, 0.1f);


        foreach (var part in this.parts)
        {
            part.OnThrowChangeColliders();
        }

        this.OnThrew?.Invoke();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The cloned collider object is destroyed along with the container.
        OnDestroyUpdateColliders();
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    private IEnumerator Unprimary(float delay = 5.0f)
    {
        // waitingForUnprimary keeps a second countdown from starting. Update resets it when the
        // container becomes Primary again, which stops the pending countdown from clearing
        // Primary.
        if (this.waitingForUnprimary == true) yield break;
        this.waitingForUnprimary = true;
        yield return new WaitForSeconds(delay);
        if (Primary == this && this.waitingForUnprimary && !(Player.Me.ActiveMovable == this))
        {
            Primary = null;
        }
        this.waitingForUnprimary = false;
    }
    
    public override ISavePack SaveYourself()
    {
        // Unsaveable containers produce no save pack.
        if (this.unsaveable)
        {
            return null;
        }
        return GetSavePack();
    }

    protected virtual MovableSave GetSavePack()
    {
        return new ContainerSave().Set(this);
    }
    
    private bool soundOn;

    #region DINNER_STEAM

    private void SetDinnerSteam(float tempTreshold)
    {
        // Only on simulation ticks; otherwise the particle state stays as it was.
        if (Game.KitchenServices.Stands.SimTick == true)
        {
            float max = 0;
            if(Parts.Any())
            {
                // Despite its name, max holds the average part temperature, and it is 0 without
                // parts.
                max = Parts.Average(x => x.Temperature);
            }

            if (max > tempTreshold)
            {
                if (this._steamParticles == null)
                {
                    // The steam effect is loaded and instantiated on first need, at this
                    // container's origin.
                    var steamReference = Resources.Load<ParticleSystem>("dinnerSteam_fx");
                    this._steamParticles = Instantiate(steamReference, this.transform);
                    this._steamParticles.transform.localPosition = Vector3.zero;
                    this._steamParticles.transform.localRotation = Quaternion.identity;
                    this._steamRateOverTimeRef = this._steamParticles.emission.rateOverTimeMultiplier;
                }
                var emission = this._steamParticles.emission;
                // Example: threshold 50 and average 75 give (25 × ref) / 50 = half the reference
                // rate; an average of 100 gives the full rate.
                emission.rateOverTimeMultiplier = (max - tempTreshold) * this._steamRateOverTimeRef / tempTreshold;
                this._steamParticles.Play();
            }
            else
            {
                if (this._steamParticles != null)
                {
                    this._steamParticles.Stop();
                }
            }
        }
    }

    #endregion
    
    void SetFryingParticles()
    {
        ProductPartStats fluidPPS = GetFluid();
        // Without a mixture or an anchor, any frying particles are released and the sound stops.
        if (fluidPPS == null || fryingParticlesPositionToKeep == null)
        {
            DestroyCurrentFluidFryingParticles();
            return;
        }

        int mainFlavourId = fluidPPS.GetMostQuantityTakenFlavour();        
        UpdateFluidFryingParticles(ProductsManager.Me.GetFluidFryingVisualsData(mainFlavourId));

        if (currentFluidFryingParticles != null)
        {
            // The particles are pinned to the anchor's world position each frame.
            currentFluidFryingParticles.transform.position = fryingParticlesPositionToKeep.position;
        }
    }

    private void UpdateFluidFryingParticles(FluidFryingVisualsData fluidFryingVisualsData)
    {
        if (fluidFryingVisualsData != null)
        {
            // A new effect is made when none exists or the VFX type changed; otherwise emission
            // simply follows whether there is heat.
            if (!currentFluidFryingParticles || 
                currentFluidFryingParticles.VFXType != fluidFryingVisualsData.fryingParticlesVFXType)
            {
                DestroyCurrentFluidFryingParticles();
                CreateFluidFryingParticles(fluidFryingVisualsData);
            }
            else
            {
                currentFluidFryingParticles?.SetEmissionEnabledRecursive(Heat > 0);
            }

            CheckFryingSound(Heat > 0f);
        }
        else
        {
            // Without visuals data the existing effect is kept but silenced.
            if (currentFluidFryingParticles != null)
            {
                currentFluidFryingParticles.SetEmissionEnabledRecursive(false);
                CheckFryingSound(false);
            }
        }
    }

    private void DestroyCurrentFluidFryingParticles()
    {
        if (currentFluidFryingParticles != null)
        {
            currentFluidFryingParticles.SetEmissionEnabledRecursive(false);
            // The effect is left to destroy itself once its particles have died out.
            currentFluidFryingParticles.SetDestroyWhenNoParticles(null);
        }
        CheckFryingSound(false);
        currentFluidFryingParticles = null;
    }

    private void CreateFluidFryingParticles(FluidFryingVisualsData fluidFryingVisualsData)
    {
        // The quality manager may return null, in which case no effect is tracked. The visuals
        // data is still kept for the sound.
        ParticleSystem fluidFryingParticles = QualityManager.Me.TryCreateParticles(fluidFryingVisualsData.fryingParticlesVFXType, this.transform);
        currentFluidFryingParticles = fluidFryingParticles?.GetComponent<QualityVFXController>();
        currentFluidFryingParticles?.SetEmissionEnabledRecursive(Heat > 0);
        
        currentFluidFryingVisualsData = fluidFryingVisualsData;
    }

    private void CheckFryingSound(bool heatOn)
    {
        // soundOn prevents replaying or restopping. With visuals data only the frying sound group
        // is stopped; without it, every sound on this transform is stopped.
        if (currentFluidFryingVisualsData != null)
        {
            if (heatOn && !soundOn)
            {
                MasterAudio.PlaySound3DAtTransform(currentFluidFryingVisualsData.fryingSound, this.transform);
                soundOn = true;
            }
            else if (!heatOn && soundOn)
            {
                MasterAudio.StopSoundGroupOfTransform(transform, currentFluidFryingVisualsData.fryingSound);
                soundOn = false;
            }
        }
        else if (!heatOn && soundOn)
        {
            MasterAudio.StopAllSoundsOfTransform(transform);
            soundOn = false;
        }
    }

    /// <summary>
    /// This method fetch quantity data of ingredients in container. Virtual products are disected into ingredients.
    /// </summary>
    /// <param name="result">Ingredients from container</param>
    public void FetchIngredientsQuantity(Dictionary<int, float> result)
    {
        // Only direct parts are counted here, not skewer products or nested containers.
        foreach (ProductPart productPart in parts)
        {
            result.SafeAdd(productPart.ID, productPart.Quantity);
        }

        foreach (ProductPartStats virtualProduct in virtualProductPartStats)
        {
            foreach (KeyValuePair<int, float> keyValuePair in virtualProduct.GetFluidIngredients(virtualProduct.quantity))
            {
                result.SafeAdd(keyValuePair.Key, keyValuePair.Value);
            }
        }

        List<ProductPartStats> customVirtualProductsAdd = new List<ProductPartStats>();
        GetCustomVirtualProducts(customVirtualProductsAdd);
        foreach (ProductPartStats customVirtualProduct in customVirtualProductsAdd)
        {
            result.SafeAdd(customVirtualProduct.productID, customVirtualProduct.quantity);
        }
    }

    #region PRODUCTS_HEAT

    /// <summary>
    /// Static, so these are shared by every container and overwritten by each HeatProducts call
    /// through the out parameters.
    /// </summary>
    private static Dictionary<int, float> partsTasteTick = new Dictionary<int, float>();
    private static Dictionary<int, float> fluidsTastes;

    public static void GetTasteFromProducts(float deltaTime, List<ProductPart> partsToHeat,
        out Dictionary<int, float> tastesToAquire)
    {
        // Sums the taste each part gives off this tick, per flavour id.
        tastesToAquire = new Dictionary<int, float>();

        foreach (ProductPart part in partsToHeat)
        {
            var tasteFromPart = part.GetTransportedTaste(deltaTime);
            foreach (KeyValuePair<int, float> taste in tasteFromPart)
            {
                if (tastesToAquire.ContainsKey(taste.Key))
                    tastesToAquire[taste.Key] += taste.Value;
                else
                    tastesToAquire.Add(taste.Key, taste.Value);
            }
        }
    }

    public static void GetTasteFromVirtualProducts(float deltaTime, float externalHeat, float fluidTemperature, List<ProductPart> partsHeated,
        List<ProductPartStats> virtualProducts, out Dictionary<int, float> fluidTastes)
    {
        fluidTastes = new Dictionary<int, float>();
        // Temperature scales flavour transport, capped at 1. For example, 60 degrees gives 0.6.
        float heatVar = fluidTemperature / 100f;

        if (heatVar > 1.0f)
            heatVar = 1.0f;

        // VPartStats only provide their flavour to the container
        foreach (ProductPartStats vPStats in virtualProducts)
        {
            var tasteFromPPS = vPStats.TransportFlavours(deltaTime, heatVar, partsHeated);
            foreach (KeyValuePair<int, float> taste in tasteFromPPS)
            {
                if (fluidTastes.ContainsKey(taste.Key))
                    fluidTastes[taste.Key] += taste.Value;
                else
                    fluidTastes.Add(taste.Key, taste.Value);
            }


            // Boiled food
            if (externalHeat > 0f)
            {
                vPStats.ReceiveHeating(deltaTime, externalHeat, GoodnesType.ThermalBoiling, false);
            }
        }
    }

    public static void HeatProducts(float heat, float fluidsTemperature, float time, List<ProductPart> partsToHeat,
        List<ProductPartStats> virtualProductsToHeat, Dictionary<int, float> partsMassByType, float partsTotalMass,
        float fluidTotalMass)
    {
        // Runs only when a mixture entry exists and heat is not zero.
        if (virtualProductsToHeat.Exists(d => d.productID == Constants.Me.fluidInfos.MixtureID) && heat != 0)
        {
            GetTasteFromProducts(time, partsToHeat, out partsTasteTick);
            GetTasteFromVirtualProducts(time, heat, fluidsTemperature, partsToHeat, virtualProductsToHeat,
                out fluidsTastes);
            
            // Only positive heat lets parts absorb. Part tastes are weighed against parts plus
            // fluid mass, and fluid tastes against parts mass only.
            if(heat > 0)
            {
                foreach (ProductPart productPart in partsToHeat)
                {
                    productPart.stats.TakeFlavours(partsTasteTick, partsMassByType, productPart.Quantity,
                        partsTotalMass + fluidTotalMass);
                    productPart.stats.TakeFlavours(fluidsTastes, partsMassByType, productPart.Quantity, partsTotalMass);
                }
            }

            // The mixture absorbs taste from the parts whenever this block runs, including with
            // negative heat.
            var mixture = virtualProductsToHeat.Find(vp => vp.productID == Constants.Me.fluidInfos.MixtureID);
            if (mixture != null)
            {
                mixture.TakeFlavours(partsTasteTick, partsMassByType, fluidTotalMass, partsTotalMass + fluidTotalMass);
            }
        }
    }

    private void CalculatePartsMassRatios()
    {
        partsTypeMass.Clear();
        foreach (ProductPart productPart in parts)
        {
            // Sums Quantity per product ID, so two parts of the same ID share one entry.
            if (!partsTypeMass.ContainsKey(productPart.ID))
                partsTypeMass.Add(productPart.ID, 0);

            partsTypeMass[productPart.ID] += productPart.Quantity;
        }
    }

    private void CalculatePartsTotalMass()
    {
        // Sum of the direct parts' Quantity, and 0 with no parts.
        partsTotalMass = parts.Sum(p => p.Quantity);
    }

    public static float CalculateFluidMass(List<ProductPartStats> virtualProducts)
    {
        float mass = 0;
        foreach (var vp in virtualProducts)
        {
            // Only liquid entries count toward fluid mass.
            if (vp.type.Is(ProductType.Liquid))
                mass += vp.Mass;
        }

        return mass;
    }

    public void CalculateFluidMass()
    {
        this.fluidMass = CalculateFluidMass(this.virtualProductPartStats);
    }

    public virtual void AddVirtualProductToContainer(ProductPartStats newPPS, float pQuantity)
    {
        // Four cases follow: a liquid with or without an existing mixture, and a non-liquid with
        // or without one.
        ProductPartStats product = GetFluid();
        if (newPPS.type.Is(ProductType.Liquid))
        {
            if (product != null)
            {
                // The incoming stats object's quantity is overwritten before MixFluids merges it
                // into the mixture.
                newPPS.quantity = pQuantity;
                float flavourThreshold;
                ProductPartStatsExtensions.MixFluids(product, newPPS, out flavourThreshold, GameManager.Me.GameLogic);
            }
            else
            {
                var productGroup = ProductsManager.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);
                // Starts a new mixture from a clone of the poured liquid: flavours cleared, the id
                // set to MixtureID and the catalyst rate taken from the mixture product group.
                product = newPPS.Clone();
                product.takenFlavours.Clear();
                product.productID = Constants.Me.fluidInfos.MixtureID;
                product.flavour.flavourToCatalystPerSecond = productGroup.stats.Flavour.flavourToCatalystPerSecond;
                product.quantity = pQuantity;
                // Trims the cloned color amount to the poured quantity. Example: 300 recorded and
                // 100 poured subtracts 200.
                product.fluidsColorData.SubtractAmount(product.fluidsColorData.OverallAmount - pQuantity);
                // One thermal area is created and set, per goodness type, to the poured liquid's
                // average value.
                product.thermalGoodness.CreateArea(true);
                
                foreach (var goodness in GoodnessTypes.Array)
                {
                    var averageGoodness = newPPS.thermalGoodness.GetAverageValue(goodness);
                    foreach (var area in product.thermalGoodness.Areas)
                    {
                        area.SetVisualValue(averageGoodness);
                        area.SetPointValue(goodness, averageGoodness);
                    }
                }

                foreach (var takenFlavour in newPPS.takenFlavours)
                {
                    ProductPartStatsExtensions.AddTakenTaste(product, takenFlavour.Key, takenFlavour.Value);
                }
                // A plain liquid tastes of itself, as MixFluids counts every later pour of it.
                if (newPPS.productID != Constants.Me.fluidInfos.MixtureID)
                {
                    ProductPartStatsExtensions.AddTakenTaste(product, newPPS.productID, pQuantity * 100);
                }

                // Walks backwards so removals are safe. Each non-liquid entry becomes taste worth
                // quantity × FlavourValue and is then removed.
                for (int i = this.virtualProductPartStats.Count - 1; i >= 0; i--)
                {
                    if (!this.virtualProductPartStats[i].type.Is(ProductType.Liquid))
                    {
                        float newVPaste = this.virtualProductPartStats[i].quantity * this.virtualProductPartStats[i].flavour.FlavourValue;
                        if(newVPaste > 0)
                            ProductPartStatsExtensions.AddTakenTaste(product, this.virtualProductPartStats[i].productID, newVPaste);

                        this.virtualProductPartStats.Remove(this.virtualProductPartStats[i]);
                    }
                }
                this.virtualProductPartStats.Add(product);
            }
        } 
        else
        {
            // With a mixture present, a non-liquid only adds taste and no entry is created.
            if (product != null)
            {
                float vPasteAdd = pQuantity * newPPS.flavour.FlavourValue;
                ProductPartStatsExtensions.AddTakenTaste(product, newPPS.productID, vPasteAdd);
            }
            else
            {
                // Without a mixture, non-liquids of the same productID stack into one entry, or a
                // clone is added.
                var existingPP = virtualProductPartStats.Find(fpps => fpps.productID == newPPS.productID);
                if (existingPP != null)
                {
                    existingPP.quantity += pQuantity;
                }
                else
                {
                    existingPP = newPPS.Clone();
                    existingPP.quantity = pQuantity;
                    virtualProductPartStats.Add(existingPP);
                }

                ProductPartStatsExtensions.MixFlavour(existingPP, newPPS, pQuantity);

            }
        }

        // The quantity-change event fires only for liquids.
        if (newPPS.type.Is(ProductType.Liquid) && this.OnFluidQuantityChange != null)
        {
            this.OnFluidQuantityChange();
        }
    }

    #endregion

    #region CONTENT_TASTING
    //-------------------------------------- TASTING -------------------------------------------

    public void TasteContent()
    {
        // Batter is hidden from the taste window in the Baking state.
        var ingredients = GetFluidFlavours();

        if (GameManager.Me.GameState.HasFlag(GameState.Baking) && ingredients.ContainsKey(Game.Configurations.Baking.Common.BatterID))
        {
            ingredients.Remove(Game.Configurations.Baking.Common.BatterID);
        }

        GUIKitchen.Me.hoverWindow.ShowTaste(this, ingredients);

        float drinkableAmount = Constants.Me.fluidInfos.tasteContentValue;
        var mixture = this.virtualProductPartStats.Find(p => p.productID == Constants.Me.fluidInfos.MixtureID);

        bool tasted = false;
        // Keys are copied because flavours are changed and removed inside the loop. Each flavour
        // loses value × drinkable / FluidsQuantity; for example, a drinkable amount of 10 from 200
        // units removes 5 percent of each.
        foreach (var flavourId in new List<int>(mixture.takenFlavours.Keys))
        {
            if (!GameManager.Me.GameState.HasFlag(GameState.Baking) || flavourId != Game.Configurations.Baking.Common.BatterID)
            {
                float fQuant = mixture.takenFlavours[flavourId] * (drinkableAmount / this.FluidsQuantity);
                mixture.takenFlavours[flavourId] -= fQuant;
                if (mixture.takenFlavours[flavourId] <= 0)
                {
                    mixture.takenFlavours.Remove(flavourId);
                }

                tasted = true;
            }
        }

        // Quantity and height drop by the drinkable amount once per tasting, when a flavour
        // that is not batter was tasted.
        if (tasted)
        {
            mixture.quantity -= drinkableAmount;
            this.water.ChangeHeight(-drinkableAmount);

            if (mixture.quantity <= 0)
            {
                this.virtualProductPartStats.Remove(mixture);
                this.water.Active = false;
                this.SetFluidsTemperature(0.0f);
            }
        }
    }

    public Dictionary<int, float> GetFluidFlavours()
    {
        Dictionary<int, float> result = new Dictionary<int, float>();

        if (this.IsAnyFluid)
        {
            // Proportions sum to 1: flavours {a: 30, b: 10} give 0.75 and 0.25. Each one is also
            // logged.
            ProductPartStats ppstats = this.virtualProductPartStats.Find(ss => ss.productID == Constants.Me.fluidInfos.MixtureID);
            float takenSum = ppstats.takenFlavours.Values.Sum();
            foreach (KeyValuePair<int, float> ff in ppstats.takenFlavours)
            {
                result.Add(ff.Key, ff.Value / takenSum);
                Debug.Log($"I can taste: {Localization.Get(ProductsManager.Me.GetProductGroup(ff.Key))}     proportion: {ff.Value / takenSum}");
            }
        }

        return result;
    }

    /// <summary>
    /// Zwraca cel force'a transportera w którym siê znajduje, zwraca Mixturê jeœli zawiera wiêcej ni¿ jeden fluid.
    /// </summary>
    /// <returns>ID produktu</returns>
    public int GetContainerFluidState()
    {
        // When the classification is plain mixture, at most one liquid flavour returns the main
        // flavour, otherwise MixtureID. Any other classification, including -1 without fluid, is
        // returned as is.
        int mixtureId = Constants.Me.fluidInfos.MixtureID;

        int containerFluidId = GetContainerFluidId();
        if (containerFluidId == mixtureId)
        {
            if (GetNumberOfFluids() <= 1)
            {
                return GetMainFlavour();
            }
            return mixtureId;
        }

        return containerFluidId;
    }

    /// <summary>
    /// Zwraca id Waty w conteinerze
    /// </summary>
    public int GetContainerFluidId()
    {
        // Returns -1 without a mixture.
        if (this.GetFluid() == null)
        {
            return -1;
        }
        
        float ratio = GetFluidTasteRatio();
        int id = 0;
        
        // In the Baking state the batter check comes first. After that, the first ratio threshold
        // met wins, checked in the order Cream, Dressing, Soup.
        if (GameManager.Me.GameState.HasFlag(GameState.Baking) && BakingProductExtensions.MixtureIsButter(GetFluid()))
        {
            id = Game.Configurations.Baking.Common.BatterID;
        }
        else if (ratio >= Constants.Me.fluidInfos.CreamRatio)
        {
            id = Constants.Me.fluidInfos.CreamID;
        }
        else if (ratio >= Constants.Me.fluidInfos.DressingRatio)
        {
            id = Constants.Me.fluidInfos.DressingID;
        }
        else if (ratio >= Constants.Me.fluidInfos.SoupRatio)
        {
            id = Constants.Me.fluidInfos.SoupID;
        }
        else
        {
            id = Constants.Me.fluidInfos.MixtureID;
        }
        
        return id;
    }

    private float GetFluidTasteRatio()
    {
        var mixture = GetFluid();
        if (!HasProductPartStatsAnyTakenFlavours(mixture))
        {
            return 0;
        }

        // Flavours of liquid products go to otherThanSpicesQuantity. Flavours of products that are
        // neither liquid nor Spice go to spiceQuantity, and Spice-typed flavours count in neither.
        // Example: liquid 300 and a vegetable at 100 give 100 / 400 = 0.25.
        var spiceQuantity = 0f;
        var otherThanSpicesQuantity = 0f;
        foreach (var fff in mixture.takenFlavours)
        {
            var product = ProductsManager.Me.GetProductGroup(fff.Key);
            if (product.type.Is(ProductType.Liquid))
            {
                otherThanSpicesQuantity += fff.Value;
            }
            else if (!product.type.Is(ProductType.Spice))
            {
                spiceQuantity += fff.Value;
            }
        }

        // With nothing counted the ratio is 0 and there is no division.
        if(Mathf.Approximately(spiceQuantity + otherThanSpicesQuantity, 0))
        {
            return 0;
        }

        return spiceQuantity / (spiceQuantity + otherThanSpicesQuantity);
    }

    private int GetNumberOfFluids()
    {
        var mixture = GetFluid();
        var numOfFluids = 0;
        if (!HasProductPartStatsAnyTakenFlavours(mixture))
        {
            return numOfFluids;
        }

        // Counts taken-flavour keys whose product is liquid-typed, not their amounts.
        foreach (var fff in mixture.takenFlavours)
        {
            if (ProductsManager.Me.GetProductGroup(fff.Key).type.Is(ProductType.Liquid))
            {
                numOfFluids += 1;
            }
        }
        return numOfFluids;
    }

    private bool HasProductPartStatsAnyTakenFlavours(ProductPartStats productPartStats)
    {
        // Requires some liquid entry and a non-null stats object with at least one flavour.
        if (!this.IsAnyFluid)
        {
            return false;
        }

        if (productPartStats == null || !productPartStats.takenFlavours.Any())
        {
            return false;
        }

        return true;
    }

    public int GetMainFlavour()
    {
        if (this.IsAnyFluid)
        {
            // Returns the flavour with the largest positive amount, or -1 if none is positive.
            // Without fluid, MixtureID is returned.
            ProductPartStats ppstats = this.virtualProductPartStats.Find(ss => ss.productID == Constants.Me.fluidInfos.MixtureID);
            int biggestFlavour = -1;
            float biggestQuantity = 0;
            foreach (KeyValuePair<int, float> ff in ppstats.takenFlavours)
            {
                if (ff.Value > biggestQuantity)
                {
                    biggestQuantity = ff.Value;
                    biggestFlavour = ff.Key;
                }
            }

            return biggestFlavour;
        }
        else
        {
            return Constants.Me.fluidInfos.MixtureID;
        }
    }

    #endregion

    #region MOVING

    public void UpdateColliders()
    {
        // Acts only while this is the player's active container and the player is not moving.
        // Holding Shift, or a context movable being active, restores the default colliders;
        // releasing Shift clones them again. _canChangeColliders keeps each switch to a single
        // time.
        if (Player.Me.ActiveContainer == this && !Player.Me.IsMoving)
        {
            if ((Game.KitchenServices.KitchenInput.Shift && !this._canChangeColliders) || (ContextStrategyController.Me.CurrentMovable != null))
            {
                this._canChangeColliders = true;
                if (this._clonedColliders != null)
                {
                    this.SetDefaultColliders();
                }
            }
            else if (!Game.KitchenServices.KitchenInput.Shift && this._canChangeColliders)
            {
                this._canChangeColliders = false;
                if(this._clonedColliders == null)
                {
                    this.SetClonedColliders();
                }
            }
        }

        // The clone is unparented, so it is moved to the container pose on every Update and
        // FixedUpdate.
        if (this._clonedColliders != null)
        {
            this._clonedColliders.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);
        }
    }

    public void OnPickUpdateColliders(bool isPickedOnAnotherContainer)
    {
        StartCoroutine(WaitForEndMove(() =>
        {
            // Any existing clone is dropped first, except on checkout plates. A new clone is then
            // made after the move ends.
            if (this._clonedColliders != null && !this.IsCheckoutPlate)
            {
                this.SetDefaultColliders();
            }
            this.SetClonedColliders(isPickedOnAnotherContainer);
        }));
    }

    public void OnDropUpdateColliders()
    {
        StartCoroutine(WaitForEndMove(() =>
        {
            this.SetDefaultColliders();
        }));
    }

    public void OnThrowUpdateColliders()
    {
        this.SetDefaultColliders();
    }

    public void OnDestroyUpdateColliders()
    {
        if (this._clonedColliders != null)
        {
            // Only the clone object goes; contents reparented to it are not handled here.
            Destroy(this._clonedColliders);
        }
    }

    public void SetDefaultColliders()
    {
        // Checkout plates keep their current collider setup.
        if (this.IsCheckoutPlate)
        {
            return;
        }

        // The override parent is cleared only when it points at an existing clone.
        if (this.ContainsTrigger != null && this._clonedColliders != null && ContainsTrigger.OverrideParent == this._clonedColliders.transform)
        {
            this.ContainsTrigger.OverrideParent = null;
        }

        // The source colliders get back their original layers.
        this._mbCollidersToClone.RevertBackupLayer();
        this._mbCollidersToClone.RevertLayer();

        // Every nested movable is detached from the clone, has its layer reverted and is
        // unparented. Pizzas get their rigidbody and colliders back.
        foreach (var movable in MovablesRecursive)
        {
            MovableBackup mb = movable.PhysicsController.MovableBackup;
            var go = movable.gameObject;
            MovableBackup.RevertLayer(movable);
            mb.Detach();
            go.SetParentWithBones(null);
            if (movable is Pizza.PizzaBase pizza)
            {
                pizza.SetRigidbody(false, false);
                pizza.ToggleColliders(true);
            }
        }

        this._mbClonedColliders = null;
        Destroy(this._clonedColliders);
    }

    public void SetClonedColliders(bool isPickedOnAnotherContainer = false)
    {
        // The clone is created without a parent at the source pose and activated, with a
        // MovableBackup ensured and initialized.
        this._clonedColliders = UnityEngine.Object.Instantiate(this._collidersToClone, this._collidersToClone.transform.position, this._collidersToClone.transform.rotation);
        this._clonedColliders.gameObject.SetActive(true);
        this._mbClonedColliders = this._clonedColliders.GetComponent<MovableBackup>();
        if (this._mbClonedColliders == null)
        {
            this._mbClonedColliders = this._clonedColliders.AddComponent<MovableBackup>();
        }
        this._mbClonedColliders.Init();
        // The contains trigger is pointed at the clone so its attachments go there while the clone
        // exists.
        if (this.ContainsTrigger != null)
        {
            this.ContainsTrigger.OverrideParent = this._clonedColliders.transform;
        }

        // Every nested movable is moved under the clone. Pizzas are switched with
        // SetRigidbody(true, false) and have their colliders turned off.
        foreach (var movable in MovablesRecursive)
        {
            MovableBackup mb = movable.PhysicsController.MovableBackup;
            var go = movable.gameObject;
            mb.Detach();
            go.SetParentWithBones(this._clonedColliders.transform);
            mb.Attach(this._clonedColliders.transform);
            if(movable is Pizza.PizzaBase pizza)
            {
                pizza.SetRigidbody(true, false);
                pizza.ToggleColliders(false);
            }
        }
        this._mbCollidersToClone.Init();

        // Unless picked from another container, the source colliders move to the InContainer
        // layer.
        if (!isPickedOnAnotherContainer)
        {
            this._mbCollidersToClone.ChangeBackupLayer(LayerMask.NameToLayer("InContainer"));
            this._mbCollidersToClone.SetLayer(LayerMask.NameToLayer("InContainer"));
        }
    }

    public IEnumerator WaitForEndMove(Action callback)
    {
        // Waits at least until the end of the current frame, then until IsMoving is false.
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() => !this.IsMoving);
        callback.Invoke();
    }

    #endregion

    /// <summary>
    /// These exist only between SetClonedColliders and SetDefaultColliders or destruction. A true
    /// _canChangeColliders means the next Shift release in UpdateColliders will clone.
    /// </summary>
    MovableBackup _mbClonedColliders;
    GameObject _clonedColliders;
    protected MovableBackup _mbCollidersToClone;
    private bool _canChangeColliders = true;
    public static Dictionary<int, float> GetProductsByMass(List<ProductPart> inputProducts)
    {
        // Sums stats.quantity per productID. Example: two parts of id 5 holding 100 and 50 give
        // {5: 150}.
        Dictionary<int, float> result = new Dictionary<int, float>();
        foreach (var productPart in inputProducts)
        {
            if (result.ContainsKey(productPart.stats.productID))
            {
                result[productPart.stats.productID] += productPart.stats.quantity;
            }
            else
            {
                result.Add(productPart.stats.productID, productPart.stats.quantity);
            }
        }
        return result;
    }

    public ProductPartStats GetFluid()
    {
        // Returns null when there is no mixture entry.
        return this.virtualProductPartStats.Find(x => x.productID == Constants.Me.fluidInfos.MixtureID);
    }

    /// <summary>
    /// Empties the container before it is destroyed: the fluid first, then every part, movable and
    /// virtual product entry.
    /// </summary>
    public void ClearAllContains()
    {
        // The lists are cleared directly, so no detach events, ownership resets or kinematic
        // changes run for the contents.
        this.ClearContaierFromFluid();
        this.parts.Clear();
        this.movables.Clear();
        this.virtualProductPartStats.Clear();
    }

    public void ClearContaierFromFluid()
    {
        ProductPartStats fluid = this.GetFluid();

        // Only the mixture is removed. The surface drops by its quantity and is hidden, color data
        // is cleared and mass is recomputed. The temperature reset then has an effect only if
        // another liquid entry remains.
        if (fluid != null)
        {
            if (!this.water.IsNull())
            {
                this.water.ChangeHeight(-fluid.quantity, true);
                this.water.Active = false;
            }
            fluid.fluidsColorData.Clear();
            this.virtualProductPartStats.Remove(fluid);
            this.CalculateFluidMass();
            this.SetFluidsTemperature(0);
        }
    }

    public bool IsAPlate()
    {
        // Without a ContextObjectData component the container is never a plate.
        if (contextObjectData == null) return false;
        else return contextObjectData.Type == ContextObjectsTypes.Plate;
    }

    public bool IsProductInContaier(int id)
    {
        bool contains = false;

        // Checks direct parts and skewer products first, then the mixture's taken flavours.
        for (int i = 0; i < this.Parts.Count; ++i)
        {
            if (this.Parts[ i ].ID == id)
            {
                contains = true;
                break;
            }
        }
        if(!contains)
        {
            contains = this.GetFluidFlavours().ContainsKey(id);
        }
        return contains;
    }

    public bool CanMakeExceptionForIgnoreRaycast()
    {
        //umowmy ze sie nie da klikniecia jak to la aktive container
        return this != Player.Me.ActiveContainer;
    }
}
