/*
 * Models one piece of a kitchen product as it is heated, handled, cut and seasoned. Awake
 * registers the part for saving, and its UpdateBounds call creates or finds the MovablePhysics.
 * Start gathers rigidbodies and builds thermal areas from the stats. Each simulation tick, Update
 * asks PhysicsController for heat and passes it to GainHeat. KnifeCut hands the mesh to Sliceable
 * and gives every resulting slice cloned stats, scaled to the slice's share of the volume. Loose
 * spices and liquids that touch the part are stored in virtualProductPartStats up to a cap, and
 * their flavour is added to stats.takenFlavours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Baking;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DranoRia.MuffinSlicer;
using Sushi;
using UnityEngine;

/// <summary>
/// A single component plays the movable, clickable, decoration-item and saveable roles. Most of its
/// state lives in stats and in the MovablePhysics reached through PhysicsController.
/// </summary>
public class ProductPart : BlendablePart, IMovable, IOwnerable, IClickable, IProductDecorationItem, IDecorationItem, Baking.IDecorationTool, IIgnoreRaycast, ISaveable, IRangeMultiSelectable
{
	/// <summary>
	/// Raised at the end of Start, after thermal areas and outline lists are set up, so handlers
	/// see a fully initialised part.
	/// </summary>
	public static event Action<ProductPart> Spawned;

	/// <summary>
	/// Raised at the end of Awake, before Start has built the thermal areas.
	/// </summary>
	public static event Action<ProductPart> Created;

	/// <summary>
	/// Raised on every assignment to stats, including null and re-assigning the same object.
	/// </summary>
	public event ProductPart.ProductPartStatsSetHandler StatsSet;

	public ProductPartStats stats
	{
		get
		{
			return this._stats;
		}
		set
		{
			this._stats = value;
			// The field is written before the event fires, so handlers that read stats get the new
			// value.
			this.StatsSet?.Invoke(this, this.stats);
		}
	}

	public bool BlockHandRotation { get; set; }

	public List<Rigidbody> Rigidbodies { get; private set; }

	public DecorationPhase AssignDecorationPhase
	{
		get
		{
			return DecorationPhase.AdditionalObjects;
		}
	}

	public event Action<Collision> OnThrowCollisionEvent;

	public SpawnPoint OwnerSpawnPoint { get; set; }

	public Skewer OwnerSkewer { get; set; }

	public bool BlockPuttingDown { get; set; }

	public bool FromBrokenPackage { get; set; }

	public SpawnPoint PreviousSpawnPoint { get; set; }

	/// <summary>
	/// Rounds the float quantity with Mathf.RoundToInt, so 12.4 gives 12; it returns 0 when no
	/// stats are set.
	/// </summary>
	public int Quantity
	{
		get
		{
			if (this.stats == null)
			{
				return 0;
			}
			return Mathf.RoundToInt(this.stats.quantity);
		}
	}

	public bool IsAutoThrown { get; private set; }

	public Vector3 PivotOffset
	{
		get
		{
			return this.pivotOffset;
		}
	}

	/// <summary>
	/// Quantity times the stats' conversion multiplier: 200 × 1.1 gives 220.
	/// ReportLooseProductAdded multiplies the per-millilitre seasoning caps by this value.
	/// </summary>
	public float GToMl
	{
		get
		{
			if (this.stats == null)
			{
				return 0f;
			}
			return this.stats.quantity * this.stats.gramsToMililitersMultiplier;
		}
	}

	public Vector3 PivotInHand { get; set; }

	public Vector3 RotateInHand
	{
		get
		{
			return this.rotateInHand;
		}
	}

	public Vector3 MoveToContainerPivot
	{
		get
		{
			return this.moveToContainerPivot;
		}
	}

	public Vector3 RotateOffset
	{
		get
		{
			return this.rotateOffset;
		}
	}

	public bool IsMoving { get; set; }

	public virtual bool CanThrow
	{
		get
		{
			return true;
		}
	}

	public virtual bool CanDump
	{
		get
		{
			return this.canDump;
		}
	}

	public bool BlockSpearOnSkewer
	{
		get
		{
			return this.blockSpearOnSkewer;
		}
	}

	public virtual bool CanPutOnFloor
	{
		get
		{
			return true;
		}
	}

	public MovableDestination MainDestination
	{
		get
		{
			return MovableDestination.Any;
		}
	}

	public MovableAnimationController AnimationController
	{
		get
		{
			return null;
		}
	}

	public Bounds LocalSpaceBounds
	{
		get
		{
			return this.PhysicsController.LocalSpaceBounds;
		}
	}

	/// <summary>
	/// Finds or adds the MovablePhysics on first access. Several members read the physicsController
	/// field directly, so they rely on this getter having run; Awake ensures this through
	/// UpdateBounds.
	/// </summary>
	public virtual MovablePhysics PhysicsController
	{
		get
		{
			if (this.physicsController == null)
			{
				this.physicsController = base.GetComponent<MovablePhysics>();
				if (this.physicsController == null)
				{
					this.physicsController = base.gameObject.AddComponent<MovablePhysics>();
				}
			}
			return this.physicsController;
		}
	}

	public bool PhysicsEnabled
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// The getter also changes the list: it adds the move rigidbody's transform if that transform
	/// is missing, then drops destroyed entries. Callers that later destroy these transforms
	/// therefore also destroy the move rigidbody's object.
	/// </summary>
	public List<Transform> NullParentWhenInHand
	{
		get
		{
			if (this.nullParentWhenInHand != null && this.PhysicsEnabled && this.PhysicsController != null && this.PhysicsController.MoveRigidbody != null && !this.nullParentWhenInHand.Contains(this.PhysicsController.MoveRigidbody.transform))
			{
				this.nullParentWhenInHand.Add(this.PhysicsController.MoveRigidbody.transform);
			}
			this.nullParentWhenInHand.RemoveAll((Transform p) => p == null);
			return this.nullParentWhenInHand;
		}
	}

	public int UniqueId
	{
		get
		{
			return this.uniqueId;
		}
	}

	public Stand Owner { get; set; }

	/// <summary>
	/// Reading productID from null stats throws; the catch logs the object name and returns -1.
	/// </summary>
	public int ID
	{
		get
		{
			int productID;
			try
			{
				productID = this.stats.productID;
			}
			catch
			{
				Debug.LogError(this.gameObject.name + " can't be save");
				productID = -1;
			}
			return productID;
		}
	}

	public bool IsThrow { get; set; }

	public Sliceable Sliceable
	{
		get
		{
			if (this.sliceable == null)
			{
				this.sliceable = base.GetComponent<Sliceable>();
			}
			return this.sliceable;
		}
	}

	public JointCorrections JointCorrection
	{
		get
		{
			if (this.jointCorrections == null)
			{
				this.jointCorrections = base.GetComponent<JointCorrections>();
			}
			return this.jointCorrections;
		}
		set
		{
			this.jointCorrections = value;
		}
	}

	/// <summary>
	/// int.MinValue means no id yet. The first read takes a new id from the SaveLoadManager, and
	/// later reads return the same id.
	/// </summary>
	public int GlobalId
	{
		get
		{
			if (this.globalId == -2147483648)
			{
				this.globalId = Game.SaveLoadManager.GetGlobalId();
			}
			return this.globalId;
		}
		set
		{
			this.globalId = value;
		}
	}

	public bool IsAttachedToMovable
	{
		get
		{
			return !(this.GlobalId == -2147483648);
		}
	}

	public bool LoadStart { get; set; }

	public int AssetId
	{
		get
		{
			return this.ID;
		}
	}

	/// <summary>
	/// Reads the field rather than PhysicsController, so it needs the physics component to be
	/// created first.
	/// </summary>
	public float Temperature
	{
		get
		{
			return this.physicsController.Temperature;
		}
	}

	public TemperatureRange TemperatureRange
	{
		get
		{
			return ProductPart.GetTemperatureRange(this.Temperature);
		}
	}

	public IMovable AttachedMovable { get; set; }

	public float ProductVolumeMultiplier
	{
		get
		{
			return this.productVolumeMultiplier;
		}
	}

	/// <summary>
	/// Loose products never take raycasts. Any other part ignores raycasts only while it is
	/// attached to a movable and the player is holding something.
	/// </summary>
	public override bool RaycastDisabled
	{
		get
		{
			return (this.stats != null && this.stats.type == ProductType.LooseProduct) || (this.AttachedMovableGlobalID != -2147483648 && Player.Me.ActiveMovable != null);
		}
	}

	public static event Action<ProductPart> OnBlend;

	public event Action OnPicked;

	public event Action OnThrew;

	/// <summary>
	/// Removes the same fraction from every absorbed seasoning. That fraction is the taken quantity
	/// over the part's quantity, clamped to 0..1. Example: with quantity 200 and 50 taken, the
	/// ratio is 0.25, so a virtual stat of 8 drops to 6. Entries that reach about zero are removed,
	/// and the index steps back so the next entry is not skipped. stats.quantity itself is not
	/// changed here.
	/// </summary>
	public void SubstractTakenTastes(float quantity)
	{
		float ratio = Mathf.Clamp01(quantity / this.stats.quantity);
		for (int i = 0; i < this.virtualProductPartStats.Count; i++)
		{
			ProductPartStats partStats = this.virtualProductPartStats[i];
			partStats.SubtractQuantity(partStats.quantity * ratio, true);
			if (Mathf.Approximately(partStats.quantity, 0f))
			{
				this.virtualProductPartStats.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// The Rigidbodies list must exist before Start calls CollectRigidbodies. UpdateBounds is the
	/// first use of PhysicsController, so it also creates the physics component that later field
	/// reads depend on.
	/// </summary>
	public override void Awake()
	{
		// Registration with the object container is skipped if the services are absent. The save
		// manager is not null-checked.
		Game.KitchenServices?.ObjectContainer?.RegisterObject<ProductPart>(this);
		Game.SaveLoadManager.RegisterToSave(this);
		base.Awake();
		this.Rigidbodies = new List<Rigidbody>();
		this.UpdateBounds();
		this.IsAutoThrown = true;
		Action<ProductPart> created = ProductPart.Created;
		if (created != null)
		{
			created(this);
		}
	}

	public void UpdateBounds()
	{
		this.PhysicsController.UpdateBounds();
	}

	/// <summary>
	/// Bone rigidbodies from JointCorrections are added only while the part is uncut, because
	/// cutting removes the bone components. The list is never cleared here, so each call adds to
	/// what is already there.
	/// </summary>
	public void CollectRigidbodies()
	{
		if (this.PhysicsController.MoveRigidbody != null)
		{
			this.Rigidbodies.Add(this.PhysicsController.MoveRigidbody);
		}
		if (this.JointCorrection != null && this.Sliceable != null && this.Sliceable.CutCount == 0)
		{
			this.Rigidbodies.AddRange(this.JointCorrection.BonesRigidbodies);
		}
		if (this.PhysicsController.MoveRigidbody != null && !this.Rigidbodies.Contains(this.PhysicsController.MoveRigidbody))
		{
			this.Rigidbodies.Add(this.PhysicsController.MoveRigidbody);
		}
		this.SetRigidbodiesDistinct();
	}

	/// <summary>
	/// createMeshInstance stays true only for an uncut part that is not being loaded. It is settled
	/// before base.Start runs.
	/// </summary>
	protected override void Start()
	{
		if (this.createMeshInstance && this.Sliceable != null)
		{
			this.createMeshInstance = (this.Sliceable.CutCount == 0 && !this.LoadStart);
		}
		base.Start();
		this.CollectRigidbodies();
		if (this.stats != null)
		{
			// When loading: if there are checkers, no saved areas and no cuts, a fresh area is
			// created for each checker. If there are checkers and no saved areas but the part is
			// cut, nothing is created. Otherwise saved area 0 becomes the single area for the
			// whole mesh.
			if (this.LoadStart)
			{
				if (this.thermalAreaCheckers != null && this.thermalAreaCheckers.Count > 0 && this.stats.thermalGoodness.Areas.Count == 0)
				{
					if (this.Sliceable.CutCount == 0)
					{
						for (int i = 0; i < this.thermalAreaCheckers.Count; i++)
						{
							this.thermalAreaCheckers[i].Init(this.stats.thermalGoodness.CreateArea(false), this);
						}
					}
				}
				else
				{
					this.singleThermalArea = this.stats.thermalGoodness.LoadArea(0);
					this.blendAllMesh = true;
				}
			}
			else if (this.thermalAreaCheckers != null && this.thermalAreaCheckers.Count > 0 && this.Sliceable.CutCount == 0 && this.stats.thermalGoodness.Areas.Count == 0)
			{
				this.AssignThermalAreaCheckersIds();
				for (int j = 0; j < this.thermalAreaCheckers.Count; j++)
				{
					this.thermalAreaCheckers[j].Init(this.stats.thermalGoodness.CreateArea(false), this);
				}
			}
			else
			{
				// Every other case collapses the heat data into one area. Its point values are the
				// per-type averages, and its visual value is the old average thermal goodness, or
				// 0 if there were no areas.
				float visualValue = 0f;
				Dictionary<GoodnesType, float> averageValues = new Dictionary<GoodnesType, float>();
				// Averages are read before Areas.Clear, which would otherwise discard the data
				// they come from.
				foreach (GoodnesType key in GoodnessTypes.Array)
				{
					averageValues[key] = this.stats.thermalGoodness.GetAverageValue(key);
				}
				if (this.stats.thermalGoodness.Areas.Count > 0)
				{
					visualValue = this.stats.thermalGoodness.AverageThermalGoodness;
					this.stats.thermalGoodness.Areas.Clear();
				}
				this.singleThermalArea = this.stats.thermalGoodness.CreateArea(true);
				this.singleThermalArea.SetVisualValue(visualValue);
				foreach (GoodnesType goodnessType in GoodnessTypes.Array)
				{
					this.singleThermalArea.SetPointValue(goodnessType, averageValues[goodnessType]);
				}
				this.singleThermalArea.areaCheckerId = 0;
				this.singleThermalArea.active = true;
				this.blendAllMesh = true;
			}
		}
		this.HandleOutlineSettings();
		Action<ProductPart> spawned = ProductPart.Spawned;
		if (spawned == null)
		{
			return;
		}
		spawned(this);
	}

	/// <summary>
	/// Keeps only outline renderers that still exist and sit under this transform. A cut or bake
	/// can destroy or detach them. If a list had entries but all were dropped, the current renderer
	/// takes their place, so a configured outline never ends up empty.
	/// </summary>
	public void HandleOutlineSettings()
	{
		bool hadCustomOutline = this.customOutline.Count > 0;
		bool hadCustomInteractOutline = this.customInteractOutline.Count > 0;
		List<Renderer> validOutline = new List<Renderer>();
		foreach (Renderer renderer in this.customOutline)
		{
			if (renderer != null && LanleTix.Utils.HasParent(renderer.transform, base.transform, false))
			{
				validOutline.Add(renderer);
			}
		}
		this.customOutline = validOutline;
		List<Renderer> validInteractOutline = new List<Renderer>();
		foreach (Renderer outlineRenderer in this.customInteractOutline)
		{
			if (outlineRenderer != null && LanleTix.Utils.HasParent(outlineRenderer.transform, base.transform, false))
			{
				validInteractOutline.Add(outlineRenderer);
			}
		}
		this.customInteractOutline = validInteractOutline;
		if (hadCustomOutline && this.customOutline.Count == 0 && this.physicsController.CurrentRenderer != null)
		{
			this.customOutline.Add(this.physicsController.CurrentRenderer);
		}
		if (hadCustomInteractOutline && this.customInteractOutline.Count == 0 && this.physicsController.CurrentRenderer != null)
		{
			this.customInteractOutline.Add(this.physicsController.CurrentRenderer);
		}
	}

	/// <summary>
	/// Does nothing without thermal stats. One call applies a single simulation tick of heat. It
	/// then updates, in this order: the blend-shape scale, the sizzling sound, the textures, the
	/// burnt-smell flavour and the water visuals of the container the part sits in.
	/// </summary>
	public virtual void GainHeat(float heat, GoodnesType goodnesType, bool playSound = true)
	{
		if (this.stats == null || this.stats.thermalGoodness == null)
		{
			return;
		}
		this.stats.ReceiveHeating(Game.KitchenServices.Stands.SimTickTime, heat, goodnesType, false);
		// The average visual value becomes the weight of blend shape 0 (see TransformScale).
		this.TransformScale(this.stats.thermalGoodness.AverageVisualValue);
		if (playSound && !this.SoundIsPlaying)
		{
			this.PlaySound(goodnesType);
		}
		this.BlendTextures();
		this.CheckPreciptationSmellOfBurning();
		if (this.PhysicsController.ContainsTriggerContainer != null)
		{
			Container containsTriggerContainer = this.PhysicsController.ContainsTriggerContainer;
			if (containsTriggerContainer.water != null && containsTriggerContainer.water.Active)
			{
				containsTriggerContainer.ChangeWaterVisuals(this.stats);
			}
		}
	}

	/// <summary>
	/// On a simulation tick with heat taken, GainHeat runs and the method returns early, which
	/// skips the smoke and sound stops. Smoke is stopped on every other frame. Sound is stopped
	/// only on ticks without heat, so it keeps playing between ticks.
	/// </summary>
	public virtual void Update()
	{
		this.TryDisplayHint();
		float heat;
		GoodnesType heatType;
		if (Game.KitchenServices.Stands.SimTick && this.PhysicsController.HeatTaken(out heat, out heatType))
		{
			this.GainHeat(heat, heatType, true);
			return;
		}
		if (this._smokeParticles != null)
		{
			this._smokeParticles.Stop();
		}
		if (Game.KitchenServices.Stands.SimTick && this.SoundIsPlaying)
		{
			this.StopSound();
		}
	}

	/// <summary>
	/// The pickup hint shows only when the player's hand is empty and this part is hovered. It is
	/// suppressed while the locked stand is a nigiri creation stand.
	/// </summary>
	protected virtual void TryDisplayHint()
	{
		if (Stand.LockedStand is NigiriCreationStand)
		{
			return;
		}
		if (LanleTix.Extensions.IsNull(Player.Me.ActiveMovable) && base.IsHovered)
		{
			Game.Input.LeftClick.ShowUIHint("tut_pickup");
		}
	}

	/// <summary>
	/// When the current heat source is marked damaged, its burn ratio is added to the taken
	/// flavours under the smell-of-burning id.
	/// </summary>
	private void CheckPreciptationSmellOfBurning()
	{
		if (this.physicsController.CurrentHeatTrigger != null && this.physicsController.CurrentHeatTrigger.damaged)
		{
			this.stats.takenFlavours.Add(Constants.Me.SmellOfBurningID, this.physicsController.CurrentHeatTrigger.ownerActionDestructable.PrecipitationSmellOfBurnRatio);
		}
	}

	/// <summary>
	/// Unregisters the part, detaches it from the container trigger it is in, destroys bone objects
	/// and stops its sound. Unity throws MissingReferenceException when a destroyed object is
	/// accessed during teardown, and the catch discards it.
	/// </summary>
	protected override void OnDestroy()
	{
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject<ProductPart>(this);
		Game.SaveLoadManager.UnregisterFromSave(this);
		if (this.physicsController != null && this.PhysicsController.ContainsTriggerContainer != null)
		{
			try
			{
				if (this.PhysicsController != null)
				{
					this.PhysicsController.Detach();
				}
			}
			catch (MissingReferenceException)
			{
			}
		}
		this.DestroyBonesIfExist();
		if (this.SoundIsPlaying)
		{
			this.StopSound();
		}
	}

	/// <summary>
	/// Renderer.bounds is a world-space box, so its height depends on rotation. The transform is
	/// turned to the desired rotation, measured and restored. The collision skinned renderer is
	/// preferred, then the main renderer, then any MeshRenderer; 0 is returned if none is found.
	/// </summary>
	public float GetProductPartYbounds(Quaternion desiredRotation)
	{
		Quaternion rotation = base.transform.rotation;
		base.transform.rotation = desiredRotation;
		float result = 0f;
		if (this.myRendererColl != null)
		{
			result = this.myRendererColl.bounds.size.y;
		}
		else if (this.myRenderer != null)
		{
			result = this.myRenderer.bounds.size.y;
		}
		else
		{
			MeshRenderer meshRenderer = base.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				result = meshRenderer.bounds.size.y;
			}
		}
		base.transform.rotation = rotation;
		return result;
	}

	/// <summary>
	/// Ignored while clicks are blocked or the part rides on a movable in hand.
	/// </summary>
	public override void OnLeftClick()
	{
		if (!this.CanBeClicked || this.IsAttachedToMovableInHand)
		{
			return;
		}
		IMovable activeMovable = Player.Me.ActiveMovable;
		Container activeContainer = Player.Me.ActiveContainer;
		ContextObjectData clickedData = base.gameObject.GetComponent<ContextObjectData>();
		// With an empty hand or a held container other than a Pipette, the click runs the context
		// strategy with no active object and detaches the part from any cake. This is skipped if
		// the part is moving and the player lacks the school ability to pick up product parts.
		if (activeMovable == null || (activeContainer != null && !(activeContainer is Pipette)))
		{
			if (!this.IsMoving || Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpProductParts))
			{
				ContextStrategyController.Me.Execute(null, clickedData);
				this.RemoveProductFromCake();
				return;
			}
		}
		else
		{
			ContextObjectData activeData = activeMovable.gameObject.GetComponent<ContextObjectData>();
			// An empty fork or spatula picks the part up directly. A loaded one does nothing.
			if (activeData.Type == ContextObjectsTypes.Fork || activeData.Type == ContextObjectsTypes.Spatula)
			{
				Tool activeTool = Player.Me.ActiveTool;
				if ((activeTool is Fork && !((Fork)activeTool).HoldsItem()) || (activeTool is SpatulaController && !((SpatulaController)activeTool).IsToolWithProducts()))
				{
					ActionsManager.Me.Pick(this, null, null, true, false);
					this.RemoveProductFromCake();
					return;
				}
			}
			else if (this.attachedCakeGlobalID == -2147483648)
			{
				ContextStrategyController.Me.Execute(activeData, clickedData);
			}
		}
	}

	/// <summary>
	/// Takes the part out of the cake's decoration list and releases the prediction collider.
	/// Gravity is restored, the attachment id is reset and the collider copies are destroyed only
	/// when copies exist.
	/// </summary>
	private void RemoveProductFromCake()
	{
		Cake cake = DecorationItemsHelper.FindAttachedCake(this.AttachedMovableGlobalID);
		cake?.DecorationComponent.Decorations.RemoveItem(this);
		// The prediction collider is kept by the bottom cake of the stack.
		cake?.StackingComponent.StackBottomCake.DecorationComponent.Decorations.DetachPridictCollisionCollider(this);
		if (this.ColliderCopies != null && this.ColliderCopies.Count > 0)
		{
			this.Rigidbodies.ForEach(delegate(Rigidbody x)
			{
				x.useGravity = true;
			});
			this.AttachedMovableGlobalID = int.MinValue;
			foreach (Collider collider in this.ColliderCopies)
			{
				Component component = collider;
				// Each copy's backup is detached before its object is destroyed.
				component.GetComponent<MovableBackup>()?.Detach();
				UnityEngine.Object.Destroy(component.gameObject);
			}
			this.ColliderCopies.Clear();
		}
	}

	/// <summary>
	/// Filled by OnHover when range hovering is active.
	/// </summary>
	public List<IMovable> MovablesInRange { get; private set; }

	public int ProductPartsInRangeCount
	{
		get
		{
			if (this.MovablesInRange == null)
			{
				return 0;
			}
			return this.MovablesInRange.Count;
		}
	}

	public List<Collider> ColliderCopies
	{
		get
		{
			if (this.colliderCopies == null)
			{
				this.colliderCopies = new List<Collider>();
			}
			return this.colliderCopies;
		}
	}

	/// <summary>
	/// int.MinValue means the part is not attached to a cake; OnLeftClick and RemoveProductFromCake
	/// test for it.
	/// </summary>
	public int AttachedMovableGlobalID
	{
		get
		{
			return this.attachedCakeGlobalID;
		}
		set
		{
			this.attachedCakeGlobalID = value;
		}
	}

	public bool UsePivotAsAttachPoint
	{
		get
		{
			return false;
		}
	}

	public float AttachPointUpwardOffset
	{
		get
		{
			return this.attachPointUpwardOffset;
		}
	}

	public bool SaveInDefaultSave
	{
		get
		{
			return true;
		}
	}

	public int SavePriority
	{
		get
		{
			return SAVE_PRIORITY;
		}
	}

	/// <summary>
	/// Reads the field, so the physics component must already exist.
	/// </summary>
	public CollisionPredictionController collisionPredictionController
	{
		get
		{
			return this.physicsController.CPController;
		}
	}

	/// <summary>
	/// Returns an empty dictionary outside the Baking game state. Hashtags from each baking stat
	/// are merged in. With includeBinary, binary hashtags derived from the product ids are added
	/// with weight 0, and only when the key is not already present.
	/// </summary>
	public Dictionary<string, float> GetHashtags(bool includeBinary)
	{
		Dictionary<string, float> hashtags = new Dictionary<string, float>();
		if (LanleTix.Singleton<GameManager>.Me.GameStateHasFlag(GameState.Baking))
		{
			float productDecorationIntensityMultiplier = Game.Configurations.Baking.DecorationItems.GetProductDecorationIntensityMultiplier(this.ID);
			// The configured decoration intensity for this product id scales the baking stats.
			List<BakingProductStats> bakingProductStats = this.stats.GetBakingProductStats(productDecorationIntensityMultiplier);
			List<int> productIds = new List<int>();
			foreach (BakingProductStats productStats in bakingProductStats)
			{
				LanleTix.Extensions.Add<string>(hashtags, productStats.GetHashtags());
				productIds.Add(productStats.ProductID);
			}
			if (includeBinary)
			{
				foreach (string key in Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(productIds))
				{
					if (!hashtags.ContainsKey(key))
					{
						hashtags.Add(key, 0f);
					}
				}
			}
		}
		return hashtags;
	}

	/// <summary>
	/// While the part rides on a movable in hand it is always reported as not hovered. Nothing
	/// happens while it is moving.
	/// </summary>
	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		if (this.IsAttachedToMovableInHand)
		{
			base.OnHover(false, false, false);
			return;
		}
		if (!this.IsMoving)
		{
			IKitchenInputService kitchenInput = Game.KitchenServices.KitchenInput;
			// Repeating the same hover state for the part already last hovered is a no-op.
			if (this.IsHovered == over && kitchenInput.LastHovered == this)
			{
				return;
			}
			bool hoverWindowShown = false;
			// Range hovering applies only with a positive hoverRange, when this part is the
			// current hovered (entering) or the last hovered (leaving), and when the caller allows
			// it.
			if ((kitchenInput.hoverRange > 0f && ((over && kitchenInput.CurrentHovered == this) || (!over && kitchenInput.LastHovered == this))) && LookForRange)
			{
				// Each movable found must be a Clickable, or the Cast throws. Neighbours get
				// LookForRange false, so they do not start their own range searches.
				this.MovablesInRange = base.GetMovablesInRange(this, kitchenInput.hoverRange, kitchenInput.HoverAllTypes, false, null).ToList<IMovable>();
				kitchenInput.hoveredRangeClickables = this.MovablesInRange.Cast<Clickable>().ToList<Clickable>();
				foreach (Clickable clickable in kitchenInput.hoveredRangeClickables)
				{
					clickable.OnHover(over, beforeClick, false);
				}
				if (over && this.ProductPartsInRangeCount > 0)
				{
					// The grouped hover window lists the other product parts in range, excluding
					// this one.
					List<ProductPart> partsInRange = (from x in this.MovablesInRange
					where x is ProductPart
					select x).Cast<ProductPart>().ToList<ProductPart>();
					partsInRange.RemoveAll((ProductPart p) => p == this);
					CS.GUI.GUIKitchen.Me.hoverWindow.Show(this, partsInRange);
					hoverWindowShown = true;
				}
				base.OnHover(over, beforeClick, true);
			}
			else
			{
				base.OnHover(over, beforeClick, true);
			}
			// Without a grouped window, the single window is shown for the current hovered part
			// and hidden otherwise.
			if (!hoverWindowShown)
			{
				if (Game.KitchenServices.KitchenInput.CurrentHovered == this & over)
				{
					CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
					return;
				}
				CS.GUI.GUIKitchen.Me.hoverWindow.Hide(this);
			}
		}
	}

	/// <summary>
	/// Turns physics for the whole part on or off: rigidbodies become kinematic and colliders are
	/// disabled together.
	/// </summary>
	public void SetInteraction(bool interactionEnabled)
	{
		foreach (Rigidbody rigidbody in this.Rigidbodies)
		{
			rigidbody.isKinematic = !interactionEnabled;
		}
		foreach (Collider collider in this.PhysicsController.colliders)
		{
			collider.enabled = interactionEnabled;
		}
	}

	/// <summary>
	/// Only acts on a skinned renderer with at least one blend shape; p is used directly as the
	/// weight of shape 0.
	/// </summary>
	public virtual void TransformScale(float p)
	{
		if (this.smr != null && this.smr.sharedMesh.blendShapeCount > 0)
		{
			this.smr.SetBlendShapeWeight(0, p);
		}
	}

	public void SetRigidbodiesDistinct()
	{
		this.Rigidbodies.Distinct<Rigidbody>();
	}

	/// <summary>
	/// Null entries and the excepted rigidbody keep their current kinematic state.
	/// </summary>
	public void SetRigidbodiesKinematic(bool value, Rigidbody exceptThis = null)
	{
		foreach (Rigidbody rigidbody in this.Rigidbodies)
		{
			if (!(rigidbody == null) && !(rigidbody == exceptThis))
			{
				rigidbody.isKinematic = value;
			}
		}
	}

	public void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
	}

	public void UnRegisterFromSpawnPoint()
	{
	}

	/// <summary>
	/// MeshFilter.mesh returns the filter's own mesh instance rather than the shared asset. Without
	/// a filter, a skinned renderer's shared mesh is returned, or null.
	/// </summary>
	public Mesh GetProductMesh()
	{
		if (this.meshFilter != null)
		{
			return this.meshFilter.mesh;
		}
		return (this.myRenderer as SkinnedMeshRenderer != null) ? (this.myRenderer as SkinnedMeshRenderer).sharedMesh : null;
	}

	/// <summary>
	/// The order of the checks decides the result. Automatic cutter spawn points come first, then
	/// useSpawnRotation, hooks, tables, tongs, grids, custom setups, and finally the spawn point's
	/// own rotation.
	/// </summary>
	public virtual Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
	{
		if (spawnPoint is AutomaticCutterProductSpawnPoint)
		{
			Mesh productMesh = this.GetProductMesh();
			if (productMesh != null)
			{
				// The longer of the mesh's x and z extents is turned onto the y axis. With bounds
				// 0.3 × 0.1 (x × z), a 90° roll about z is used.
				if (productMesh.bounds.size.x > productMesh.bounds.size.z)
				{
					return Quaternion.Euler(0f, 0f, 90f);
				}
				return Quaternion.Euler(90f, 0f, 0f);
			}
		}
		if (spawnPoint.useSpawnRotation)
		{
			return base.transform.rotation;
		}
		if (spawnPoint is HookSpawnPoint)
		{
			if (this.PhysicsController.hookPoint == null)
			{
				return Quaternion.identity;
			}
			// The hook point's local direction is turned to face back, relative to the hook's
			// rotation; without a hook point the identity is returned.
			return spawnPoint.transform.rotation * Quaternion.FromToRotation(this.PhysicsController.hookPoint.localPosition, Vector3.back);
		}
		if (spawnPoint is TableSpawnPoint)
		{
			return Player.Me.LookRotation;
		}
		if (spawnPoint is TongsSpawnPoint)
		{
			Quaternion result = Quaternion.Euler(Player.Me.LookRotation.eulerAngles + this.inTongsRotation);
			if (this.physicsController != null)
			{
				// upDot compares the part's up axis with world right. Below 0.03 in size (about
				// 1.7° from perpendicular), the part keeps its own rotation plus the tongs offset.
				// A negative value uses the player's inverse look rotation instead of the look
				// rotation.
				float upDot = Vector3.Dot(this.physicsController.MoveRigidbody.transform.up, Vector3.right);
				if (Mathf.Abs(upDot) < 0.03f)
				{
					result = Quaternion.Euler(this.physicsController.MoveRigidbody.transform.rotation.eulerAngles + this.inTongsRotation);
				}
				else if (upDot < 0f)
				{
					result = Quaternion.Euler(Player.Me.InverseLookRotation.eulerAngles + this.inTongsRotation);
				}
			}
			return result;
		}
		if (spawnPoint is Spawnpoints.GridPositionsSpawnPoint gridPositionsSpawnPoint)
		{
			return gridPositionsSpawnPoint.GetWorldPlacementRotation(this.LocalSpaceBounds);
		}
		if (spawnPoint.ProvideMoveEndSetup)
		{
			return spawnPoint.GetMoveEndRotation(this);
		}
		return spawnPoint.transform.rotation;
	}

	/// <summary>
	/// moveOffset applies only for spawn points owned by a Container, and only when the part is not
	/// in the player's hand or the last hovered object is a container.
	/// </summary>
	public Vector3 MoveOffset(SpawnPoint forThis)
	{
		if (forThis.Owner != null && forThis.Owner is Container && (!Game.KitchenServices.KitchenInput.IsInPlayerHand(this) || Game.KitchenServices.KitchenInput.LastHovered is Container))
		{
			return this.moveOffset;
		}
		return Vector3.zero;
	}

	public void OnMoveStart(SpawnPoint to)
	{
	}

	public void OnMoveMiddle()
	{
	}

	private System.Collections.IEnumerator enableClick(float time)
	{
		yield return new WaitForSecondsRealtime(time);
		this.CanBeClicked = true;
		yield break;
	}

	/// <summary>
	/// Clicks are blocked for 0.75 s of real time after every move. The move rigidbody and the
	/// other rigidbodies take the kinematic flags for hand or table.
	/// </summary>
	public void OnMoveEnd(SpawnPoint to, Vector3 offset)
	{
		this.CanBeClicked = false;
		base.StartCoroutine(this.enableClick(0.75f));
		bool inHand = to.InHand;
		LanleTix.Extensions.IsKinematicExtended(this.PhysicsController.MoveRigidbody, inHand ? this.PhysicsController.kinematicInHand : this.PhysicsController.kinematicOnTable);
		this.SetRigidbodiesKinematic(inHand ? this.PhysicsController.kinematicPartsInHand : this.PhysicsController.kinematicPartsOnTable, this.PhysicsController.MoveRigidbody);
		// When the move rigidbody sits on a child object, parents are cleared first, the part is
		// placed at the offset with identity rotation, and the hierarchy is collapsed again.
		if (this.PhysicsController.MoveRigidbody.gameObject != base.gameObject)
		{
			MovableBackup.NullMovableParents(this);
			base.transform.parent = to.transform;
			base.transform.localPosition = offset;
			base.transform.localRotation = Quaternion.identity;
			MovableBackup.CollapseMovable(this);
		}
		else
		{
			base.transform.parent = to.transform;
		}
		// Without bone-distance checking, the contains trigger is cycled so overlaps at the new
		// spot are detected.
		if (!this.checkBonesDistance)
		{
			base.StartCoroutine(this.ResetContainsTrigger());
		}
		MovableBackup.NullMovableParents(this);
	}

	/// <summary>
	/// Disables the contains trigger until the end of the frame and then enables it again, so
	/// physics reports its current overlaps afresh.
	/// </summary>
	private System.Collections.IEnumerator ResetContainsTrigger()
	{
		this.PhysicsController.myContainsTrigger.enabled = false;
		yield return new WaitForEndOfFrame();
		this.PhysicsController.myContainsTrigger.enabled = true;
		yield break;
	}

	public bool OnMoveToSpawnPointStart(SpawnPoint spawnPoint)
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

	public virtual void OnThrowChangeColliders()
	{
	}

	/// <summary>
	/// Wakes sleeping joints so the bones react to the throw, then raises OnThrew.
	/// </summary>
	public void OnThrow()
	{
		if (this.JointCorrection != null)
		{
			this.JointCorrection.WakeUpWhenIsSleeping(-1f);
		}
		Action onThrew = this.OnThrew;
		if (onThrew == null)
		{
			return;
		}
		onThrew();
	}

	public virtual SpawnPoint OnPick(SpawnPoint @where)
	{
		Action onPicked = this.OnPicked;
		if (onPicked != null)
		{
			onPicked();
		}
		return @where;
	}

	public virtual SpawnPoint OnDrop(SpawnPoint @where)
	{
		return @where;
	}

	public virtual void OnThrowCollision(Collision collision)
	{
		Action<Collision> onThrowCollisionEvent = this.OnThrowCollisionEvent;
		if (onThrowCollisionEvent == null)
		{
			return;
		}
		onThrowCollisionEvent(collision);
	}

	/// <summary>
	/// Returns null when slicing is disabled and an empty list when Slice yields nothing. When
	/// Slice returns a single object, this part is converted in place and the list stays empty.
	/// Otherwise every non-null slice becomes a new part, and the returned list holds them.
	/// </summary>
	public List<ProductPart> KnifeCut(Vector4 planeInLocalSpace)
	{
		if (!this.sliceEnabled)
		{
			return null;
		}
		List<ProductPart> cutParts = new List<ProductPart>();
		PaintData sourcePaint = null;
		// Only the first child that carries PaintData is copied to the slices.
		foreach (Transform child in base.transform)
		{
			sourcePaint = child.GetComponent<PaintData>();
			if (sourcePaint != null)
			{
				break;
			}
		}
		// A skinned part is baked to a static mesh first, so Slice gets a plain mesh.
		this.TransformSkinnedIfNeeded();
		List<GameObject> slices = this.Sliceable.Slice(planeInLocalSpace, false);
		if (slices == null || slices.Count == 0)
		{
			return cutParts;
		}
		this.meshFilter.sharedMesh = this.partMesh;
		if (slices.Count == 1)
		{
			this.TransformProductPartAfterCut(this.Sliceable.CutCount - 1);
			return cutParts;
		}
		// The slices take their thermal areas from the source's checkers by index, so the source
		// list is copied before it changes.
		List<ThermalAreaChecker> original = new List<ThermalAreaChecker>(this.thermalAreaCheckers);
		float mass = this.PhysicsController.MoveRigidbody.mass;
		float volume = this.PhysicsController.Volume;
		float quantity = this.stats.quantity;
		// Example: mass 0.5 and volume 0.25 give density 2; quantity 100 gives 400 per unit of
		// volume. Each slice's mass and quantity come from its own volume.
		float density = mass / volume;
		float quantityPerVolume = quantity / volume;
		ContainsTrigger firstContainsTrigger = this.PhysicsController.FirstContainsTrigger;
		for (int j = 0; j < slices.Count; j++)
		{
			if (!(slices[j] == null))
			{
				ProductPart productPart = slices[j].GetComponent<ProductPart>();
				if (sourcePaint != null)
				{
					PaintData paint = productPart.gameObject.AddComponent<PaintData>();
					paint.Resolution = sourcePaint.Resolution;
					paint.Multiplier = sourcePaint.Multiplier;
					paint.Id = sourcePaint.Id;
					paint.ShouldDisableCollider = false;
					paint.StainMask = sourcePaint.StainMask;
					paint.Mesh = productPart.GetComponent<MeshFilter>().mesh;
				}
				productPart.TransformProductPartAfterCut(this.Sliceable.CutCount);
				productPart.stats = this.stats.Clone();
				productPart.RefreshThermalAreasAfterCut(original);
				productPart.Rigidbodies.Clear();
				MovableBackup.AddBackup(productPart.gameObject, true);
				productPart.PhysicsController.MovableBackup.Detach();
				productPart.PhysicsController.MoveRigidbody.ResetCenterOfMass();
				if (firstContainsTrigger != null)
				{
					firstContainsTrigger.Attach(productPart.PhysicsController, productPart.PhysicsController.MovableBackup, null);
				}
				productPart.PhysicsController.AddTrigger(productPart.PhysicsController);
				// Both volume fields are zeroed before Volume is read for the new mass and
				// quantity.
				productPart.PhysicsController.cachedVolume = 0f;
				productPart.physicsController.customVolume = 0f;
				productPart.PhysicsController.MoveRigidbody.mass = productPart.PhysicsController.Volume * density;
				productPart.PhysicsController.MoveRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				productPart.physicsController.Temperature = this.physicsController.Temperature;
				productPart.stats.quantity = productPart.PhysicsController.Volume * quantityPerVolume;
				cutParts.Add(productPart);
			}
		}
		// The rebalance reads only the first two parts. Example: quantity 100 split into 30 and 60
		// gives a ratio of 1.111. The smaller part becomes Round(33.3) = 33, and the larger takes
		// the remainder, 67. Mass is handled the same way, so both totals match the original.
		float massRatio = mass / (cutParts[0].PhysicsController.MoveRigidbody.mass + cutParts[1].PhysicsController.MoveRigidbody.mass);
		float quantityRatio = quantity / (cutParts[0].stats.quantity + cutParts[1].stats.quantity);
		if (quantityRatio != 1f)
		{
			if (cutParts[0].stats.quantity < cutParts[1].stats.quantity)
			{
				cutParts[0].PhysicsController.MoveRigidbody.mass *= massRatio;
				cutParts[0].stats.quantity = Mathf.Round(cutParts[0].stats.quantity * quantityRatio);
				cutParts[1].PhysicsController.MoveRigidbody.mass = mass - cutParts[0].PhysicsController.MoveRigidbody.mass;
				cutParts[1].stats.quantity = quantity - cutParts[0].stats.quantity;
			}
			else
			{
				cutParts[1].PhysicsController.MoveRigidbody.mass *= massRatio;
				cutParts[1].stats.quantity = Mathf.Round(cutParts[1].stats.quantity * quantityRatio);
				cutParts[0].PhysicsController.MoveRigidbody.mass = mass - cutParts[1].PhysicsController.MoveRigidbody.mass;
				cutParts[0].stats.quantity = quantity - cutParts[1].stats.quantity;
			}
		}
		foreach (ProductPart part in cutParts)
		{
			foreach (KeyValuePair<int, float> keyValuePair in new Dictionary<int, float>(part.stats.takenFlavours))
			{
				// Flavours scale by the part's share of the source's rounded Quantity. this.stats
				// still holds the original quantity. Example: 33 of 100 turns a flavour of 10 into
				// 3.3.
				part.stats.takenFlavours[keyValuePair.Key] *= part.Quantity / (float)this.Quantity;
			}
			part.virtualProductPartStats.ForEach(delegate(ProductPartStats value)
			{
				value.quantity *= part.Quantity / (float)this.Quantity;
			});
			part.OnAfterKnifeCut(this);
			part.UpdateBounds();
		}
		return cutParts;
	}

	protected virtual void OnAfterKnifeCut(ProductPart cutSourcePart)
	{
	}

	/// <summary>
	/// Runs only when the part is in a contains trigger and TryBlend succeeds. The stats are
	/// blended into the mixture product and poured into the container at the part's temperature.
	/// The objects in NullParentWhenInHand, which include the move rigidbody's object, are then
	/// destroyed.
	/// </summary>
	public void MixCut()
	{
		ContainsTrigger firstContainsTrigger = this.PhysicsController.FirstContainsTrigger;
		if (firstContainsTrigger != null && this.TryBlend(firstContainsTrigger.Container, LanleTix.Singleton<GameManager>.Me.GameLogic))
		{
			Action<ProductPart> onBlend = ProductPart.OnBlend;
			if (onBlend != null)
			{
				onBlend(this);
			}
			ProductPartStats mixture = this.stats.BlendProduct(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, LanleTix.Singleton<GameManager>.Me.GameLogic);
			if (firstContainsTrigger.Container != null)
			{
				firstContainsTrigger.Container.AddFluidToContainer(mixture, mixture.quantity, this.PhysicsController.Temperature);
			}
			foreach (Transform transform in this.NullParentWhenInHand)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
	}

	/// <summary>
	/// Returns false for non-skinned parts. Otherwise the skinned setup is turned into a static
	/// one: every root collider is replaced by one convex MeshCollider baked from the collision
	/// renderer, and the render mesh is baked into a new MeshRenderer and MeshFilter. Bone children
	/// and bone-driven components are then removed.
	/// </summary>
	public bool TransformSkinnedIfNeeded()
	{
		SkinnedMeshRenderer skinned = this.myRenderer as SkinnedMeshRenderer;
		if (skinned == null)
		{
			return false;
		}
		SkinnedMeshRenderer colliderSkinned = this.myRendererColl;
		// The baked meshes are in the renderer's local space, so its transform is matched to the
		// root with unit scale first.
		skinned.transform.position = base.transform.position;
		skinned.transform.rotation = base.transform.rotation;
		skinned.transform.localScale = Vector3.one;
		Collider[] colliders = base.gameObject.GetComponents<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			UnityEngine.Object.Destroy(colliders[i]);
		}
		MeshCollider meshCollider = base.gameObject.AddComponent<MeshCollider>();
		Mesh colliderMesh = new Mesh();
		colliderSkinned.BakeMesh(colliderMesh);
		meshCollider.convex = true;
		meshCollider.sharedMesh = colliderMesh;
		Rigidbody rigidbody = base.gameObject.GetComponent<Rigidbody>();
		if (rigidbody == null)
		{
			// Mass is summed over the root and bone rigidbodies before the bones are destroyed
			// below.
			float massFromRigidbody = this.GetMassFromRigidbody();
			rigidbody = base.gameObject.AddComponent<Rigidbody>();
			rigidbody.mass = massFromRigidbody;
			if (this.physicsController != null && this.physicsController.MoveRigidbody != null)
			{
				rigidbody.isKinematic = this.physicsController.MoveRigidbody.isKinematic;
			}
			this.PhysicsController.SetMoveRigidbody(rigidbody);
		}
		Mesh renderMesh = new Mesh();
		Material sharedMaterial = skinned.sharedMaterial;
		skinned.BakeMesh(renderMesh);
		this.myRenderer = base.gameObject.AddComponent<MeshRenderer>();
		this.meshFilter = base.gameObject.AddComponent<MeshFilter>();
		this.meshFilter.sharedMesh = renderMesh;
		this.myRenderer.sharedMaterial = sharedMaterial;
		this.Rigidbodies.Clear();
		this.PhysicsController.MovableBackup.DetachChildren();
		List<Transform> children = this.PhysicsController.MovableBackup.Children;
		int destroyedCount = 0;
		// The loop runs backwards because entries are removed from NullParentWhenInHand as it
		// goes.
		for (int j = children.Count - 1; j >= 0; j--)
		{
			if (this.NullParentWhenInHand.Contains(children[j]))
			{
				this.NullParentWhenInHand.Remove(children[j]);
				UnityEngine.Object.Destroy(children[j].gameObject);
				destroyedCount++;
			}
		}
		if (destroyedCount > 0)
		{
			UpdateTransform updateTransform = base.GetComponent<UpdateTransform>();
			if (updateTransform != null)
			{
				UnityEngine.Object.Destroy(updateTransform);
			}
			if (this.JointCorrection != null)
			{
				UnityEngine.Object.Destroy(this.JointCorrection);
			}
		}
		foreach (ThermalAreaChecker thermalAreaChecker in this.thermalAreaCheckers)
		{
			// Thermal checkers are moved to the root so the child cleanup below does not destroy
			// them.
			thermalAreaChecker.transform.SetParent(base.transform, true);
		}
		List<GameObject> childrenToDestroy = new List<GameObject>();
		foreach (Transform childTransform in base.transform)
		{
			// Children holding skinned renderers or colliders are destroyed, except the collision
			// prediction controller's object.
			if ((childTransform.GetComponentsInChildren<SkinnedMeshRenderer>(true).Any<SkinnedMeshRenderer>() || childTransform.GetComponentsInChildren<Collider>(true).Any<Collider>()) && childTransform != this.physicsController.CPController.transform)
			{
				childrenToDestroy.Add(childTransform.gameObject);
			}
		}
		childrenToDestroy.ForEach(delegate(GameObject child)
		{
			// Destroy is deferred to the end of the frame, so children are unparented first to
			// take them out of the hierarchy at once.
			child.transform.SetParent(null);
			UnityEngine.Object.Destroy(child);
		});
		this.RemoveBoneDependantComponents();
		return true;
	}

	/// <summary>
	/// With more than one entry in NullParentWhenInHand, every entry except the root transform is
	/// destroyed. All JointCorrections and the UpdateTransform on the root are removed as well.
	/// </summary>
	private void RemoveBoneDependantComponents()
	{
		if (this.NullParentWhenInHand.Count > 1)
		{
			for (int i = this.NullParentWhenInHand.Count - 1; i >= 0; i--)
			{
				if (this.NullParentWhenInHand[i] != base.transform || this.NullParentWhenInHand[i] == null)
				{
					Transform transform = this.NullParentWhenInHand[i];
					this.NullParentWhenInHand.RemoveAt(i);
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
		}
		foreach (JointCorrections jointCorrection in base.GetComponents<JointCorrections>())
		{
			UnityEngine.Object.Destroy(jointCorrection);
		}
		UnityEngine.Object.Destroy(base.GetComponent<UpdateTransform>());
	}

	/// <summary>
	/// Rebuilds colliders after a cut. MeshColliders stay. Every other root collider is destroyed,
	/// and those registered with the physics are replaced by a trigger box or sphere, whichever has
	/// the smaller volume. The contains trigger is scaled by the cut multipliers. CutCount is set
	/// last.
	/// </summary>
	public void TransformProductPartAfterCut(int cutCount)
	{
		this.RemoveBoneDependantComponents();
		MovablePhysics movablePhysics = this.PhysicsController;
		this.thermalAreaCheckers.Clear();
		this.FindAllThermalAreaCheckers();
		Collider[] colliders = base.GetComponents<Collider>();
		int removedCount = 0;
		int replacedCount = 0;
		bool containsTriggerReplaced = false;
		for (int i = colliders.Length - 1; i >= 0; i--)
		{
			if (!(colliders[i] is MeshCollider))
			{
				Collider oldCollider = colliders[i];
				if (movablePhysics != null && movablePhysics.colliders.Contains(colliders[i]))
				{
					bool isContainsTrigger = movablePhysics.myContainsTrigger == colliders[i];
					movablePhysics.colliders.Remove(colliders[i]);
					replacedCount++;
					// Unity sizes newly added box and sphere colliders to the mesh. Example: a 0.2
					// × 0.1 × 0.1 box (0.002) against a sphere of radius 0.1 (about 0.0042) picks
					// the box.
					SphereCollider sphereCollider = base.gameObject.AddComponent<SphereCollider>();
					BoxCollider boxCollider = base.gameObject.AddComponent<BoxCollider>();
					if (isContainsTrigger)
					{
						boxCollider.size = Vector3.Scale(this.boxContainsTriggerCutSizeMultiplier, boxCollider.size);
						sphereCollider.radius *= this.sphereContainsTriggerCutSizeMultiplier;
					}
					Collider collider = null;
					float boxVolume = boxCollider.size.x * boxCollider.size.y * boxCollider.size.z;
					float sphereVolume = 1.3333334f * sphereCollider.radius * sphereCollider.radius * sphereCollider.radius * Mathf.PI;
					if (boxVolume <= sphereVolume)
					{
						collider = boxCollider;
						UnityEngine.Object.Destroy(sphereCollider);
					}
					else
					{
						collider = sphereCollider;
						UnityEngine.Object.Destroy(boxCollider);
					}
					if (collider != null)
					{
						collider.isTrigger = true;
						movablePhysics.colliders.Add(collider);
					}
					if (isContainsTrigger)
					{
						containsTriggerReplaced = true;
						movablePhysics.myContainsTrigger = null;
						if (collider != null)
						{
							movablePhysics.myContainsTrigger = collider;
						}
					}
				}
				UnityEngine.Object.Destroy(oldCollider);
				removedCount++;
			}
		}
		// A contains trigger on a separate object that was not replaced is destroyed together with
		// its object.
		if (!containsTriggerReplaced && movablePhysics.myContainsTrigger != null && movablePhysics.myContainsTrigger.gameObject != movablePhysics.gameObject)
		{
			if (movablePhysics.colliders.Contains(movablePhysics.myContainsTrigger))
			{
				movablePhysics.colliders.Remove(movablePhysics.myContainsTrigger);
			}
			UnityEngine.Object.Destroy(movablePhysics.myContainsTrigger.gameObject);
		}
		// Counts the colliders still in place. Example: one MeshCollider and one unregistered box
		// give 2 − 1 + 0 = 1, so a new contains trigger is added.
		if (colliders.Length - removedCount + replacedCount <= 1)
		{
			SphereCollider triggerSphere = base.gameObject.AddComponent<SphereCollider>();
			BoxCollider triggerBox = base.gameObject.AddComponent<BoxCollider>();
			triggerBox.size = Vector3.Scale(this.boxContainsTriggerCutSizeMultiplier, triggerBox.size);
			triggerSphere.radius *= this.sphereContainsTriggerCutSizeMultiplier;
			Collider newContainsTrigger = null;
			float triggerBoxVolume = triggerBox.size.x * triggerBox.size.y * triggerBox.size.z;
			float triggerSphereVolume = 1.3333334f * triggerSphere.radius * triggerSphere.radius * triggerSphere.radius * Mathf.PI;
			if (triggerBoxVolume <= triggerSphereVolume)
			{
				newContainsTrigger = triggerBox;
				UnityEngine.Object.Destroy(triggerSphere);
			}
			else
			{
				newContainsTrigger = triggerSphere;
				UnityEngine.Object.Destroy(triggerBox);
			}
			if (newContainsTrigger != null)
			{
				newContainsTrigger.isTrigger = true;
				movablePhysics.colliders.Add(newContainsTrigger);
				movablePhysics.myContainsTrigger = null;
				movablePhysics.myContainsTrigger = newContainsTrigger;
			}
		}
		movablePhysics.Clear();
		this.HandleOutlineSettings();
		// New slices get the source's CutCount + 1. The single-slice path passes CutCount − 1, so
		// its count ends equal to the current CutCount.
		base.GetComponent<ISliceable>().CutCount = cutCount + 1;
	}

	/// <summary>
	/// With PreserveThermalAreas, inactive checkers are destroyed and the rest take the original
	/// checkers' areas by matching index. If none remain, the areas are left as they are.
	/// </summary>
	private void RefreshThermalAreasAfterCut(List<ThermalAreaChecker> original)
	{
		if (LanleTix.TemporalSingleton<ProductsManager>.Me.PreserveThermalAreas)
		{
			for (int i = this.thermalAreaCheckers.Count - 1; i >= 0; i--)
			{
				if (!this.thermalAreaCheckers[i].gameObject.activeSelf)
				{
					GameObject checkerObject = this.thermalAreaCheckers[i].gameObject;
					this.thermalAreaCheckers.Remove(this.thermalAreaCheckers[i]);
					UnityEngine.Object.Destroy(checkerObject);
				}
			}
			if (this.thermalAreaCheckers.Count > 0)
			{
				this.stats.thermalGoodness.Areas.Clear();
				for (int j = 0; j < this.thermalAreaCheckers.Count; j++)
				{
					this.thermalAreaCheckers[j].thermalArea = original[j].thermalArea;
					this.stats.thermalGoodness.Areas.Add(this.thermalAreaCheckers[j].thermalArea);
				}
				return;
			}
		}
		else
		{
			this.thermalAreaCheckers.Clear();
			float[] averages = new float[GoodnessTypes.Array.Length];
			float[] sums = new float[GoodnessTypes.Array.Length];
			float[] weights = new float[GoodnessTypes.Array.Length];
			int index = 0;
			foreach (GoodnesType key in GoodnessTypes.Array)
			{
				averages[index] = this.stats.thermalGoodness.GetAverageValue(key);
				index++;
			}
			foreach (ThermalGoodness.ThermalGoodnessArea thermalGoodnessArea in this.stats.thermalGoodness.Areas)
			{
				index = 0;
				foreach (GoodnesType goodnessType in GoodnessTypes.Array)
				{
					float pointValue = thermalGoodnessArea.GetPointValue(goodnessType);
					if (pointValue > averages[index] - averages[index] * Constants.Me.ThermalsInAveragePeriodCut && pointValue < averages[index] + averages[index] * Constants.Me.ThermalsInAveragePeriodCut)
					{
						sums[index] += pointValue;
						weights[index] += 1f;
					}
					else if (pointValue < averages[index])
					{
						sums[index] += pointValue * Constants.Me.ThermalsUnderAverageCut;
						weights[index] += Constants.Me.ThermalsUnderAverageCut;
					}
					else
					{
						sums[index] += pointValue * Constants.Me.ThermalsAboveAverageCut;
						weights[index] += Constants.Me.ThermalsAboveAverageCut;
					}
					index++;
				}
			}
			index = 0;
			while (index < sums.Length)
			{
				sums[index] /= weights[index];
				index++;
			}
			this.stats.thermalGoodness.Areas.Clear();
			this.stats.thermalGoodness.CreateArea(true);
			index = 0;
			foreach (GoodnesType goodnessType in GoodnessTypes.Array)
			{
				this.stats.thermalGoodness.SetAverageValue(goodnessType, sums[index], this.stats.thermalGoodness.Areas.Count);
				index++;
			}
		}
	}

	public void ReEnterTriggers()
	{
		base.StartCoroutine(this.ResetContainsTrigger());
	}

	/// <summary>
	/// Returns an empty dictionary when no stats are set; otherwise the stats transport flavours
	/// over deltaTime.
	/// </summary>
	public Dictionary<int, float> GetTransportedTaste(float deltaTime)
	{
		if (this.stats == null)
		{
			return new Dictionary<int, float>();
		}
		return this.stats.TransportFlavours(deltaTime, 1f, null);
	}

	/// <summary>
	/// The mass is the move rigidbody plus all live bone rigidbodies. Any exception, such as a
	/// missing move rigidbody, yields -1.
	/// </summary>
	public float GetMassFromRigidbody()
	{
		float result;
		try
		{
			float mass = this.PhysicsController.MoveRigidbody.mass;
			if (this.JointCorrection != null)
			{
				foreach (Rigidbody rigidbody in this.JointCorrection.BonesRigidbodies)
				{
					mass += ((rigidbody != null) ? rigidbody.mass : 0f);
				}
			}
			result = mass;
		}
		catch
		{
			result = -1f;
		}
		return result;
	}

	/// <summary>
	/// Quantity divided by 1000: 250 gives 0.25. Returns -1 without stats.
	/// </summary>
	public virtual float GetMass()
	{
		if (this.stats == null)
		{
			return -1f;
		}
		return this.stats.quantity / 1000f;
	}

	/// <summary>
	/// Reports pouring for the product with the largest share in the sphere, and only when the
	/// sphere's owner has a transporter.
	/// </summary>
	private void ReportDelta(VirtualProductSphereTrigger sphere)
	{
		if (sphere.Owner && sphere.Owner.ownerTransporter)
		{
			int productID = (from x in sphere.virtualProducts
			orderby x.Value descending
			select x).First<KeyValuePair<ProductPartStats, float>>().Key.productID;
			CS.GUI.GUIKitchen.Me.pouring.ReportPouring(this, this.AttachedMovable as Container, productID);
		}
	}

	public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
	{
		// Empty spheres are ignored, which also keeps ReportDelta's First call from running on an
		// empty set.
		if (sphere.virtualProducts.Count <= 0)
		{
			return;
		}
		List<ProductPartStats> virtualsKeys = new List<ProductPartStats>(sphere.virtualProducts.Keys);
		this.ReportLooseProductAdded(virtualsKeys, sphere);
	}

	/// <summary>
	/// Logs and returns on a null or empty list. Mixture entries are broken into their spice and
	/// liquid flavours. Other products are taken from the sphere whole. In both cases the amount is
	/// capped per product at the template's per-millilitre cap times GToMl.
	/// </summary>
	public void ReportLooseProductAdded(List<ProductPartStats> virtualsKeys, VirtualProductSphereTrigger sphere = null)
	{
		if (virtualsKeys == null || virtualsKeys.Count == 0)
		{
			Debug.LogError("Passed empty or null list, early return");
			return;
		}
		if (sphere != null)
		{
			this.ReportDelta(sphere);
		}
		foreach (ProductPartStats productPartStats in virtualsKeys)
		{
			if (productPartStats.productID == Constants.Me.fluidInfos.MixtureID)
			{
				ProductStats productStatsTemplate = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductStatsTemplate(this.stats.productID);
				Dictionary<int, float> takenFlavours = new Dictionary<int, float>(productPartStats.takenFlavours);
				bool added = false;
				foreach (KeyValuePair<int, float> takenTaste in takenFlavours)
				{
					float addedQuantity = 0f;
					ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(takenTaste.Key);
					if (productGroup.type.Is(ProductType.Spice) || productGroup.type.Is(ProductType.Liquid))
					{
						// Flavour values are 100 times the quantity. Example: a taste of 250 is
						// 2.5; with a cap of 0.01 × 220 = 2.2 and nothing absorbed yet, 2.2 is
						// added, and the sphere's flavour drops by 220 to 30.
						float tasteQuantity = takenTaste.Value / 100f;
						float cap = productGroup.type.Is(ProductType.Spice) ? productStatsTemplate.onProductSpiceCapPerMilliliter : productStatsTemplate.onProductFluidCapPerMilliliter;
						cap *= this.GToMl;
						ProductPartStats virtualStats = this.virtualProductPartStats.Find((ProductPartStats fpps) => fpps.productID == takenTaste.Key);
						if (virtualStats == null)
						{
							virtualStats = productGroup.stats.CloneToPartStats(takenTaste.Key, productGroup.type, tasteQuantity);
							virtualStats.quantity = 0f;
						}
						if (virtualStats.quantity < cap)
						{
							addedQuantity = ((virtualStats.quantity + tasteQuantity <= cap) ? tasteQuantity : (cap - virtualStats.quantity));
							this.AddQuantityToProduct(virtualStats, virtualStats, addedQuantity);
							added = true;
						}
					}
					if (added && sphere != null)
					{
						ProductPartStats sphereStats = sphere.virtualProducts.FirstOrDefault((KeyValuePair<ProductPartStats, float> d) => d.Key == productPartStats).Key;
						if (sphereStats != null)
						{
							sphereStats.takenFlavours[takenTaste.Key] -= addedQuantity * 100f;
							if (sphereStats.takenFlavours[takenTaste.Key] <= 0f)
							{
								sphereStats.takenFlavours.Remove(takenTaste.Key);
							}
						}
					}
				}
				if (sphere != null)
				{
					ProductPartStats sphereKey = sphere.virtualProducts.Keys.FirstOrDefault((ProductPartStats d) => d == productPartStats);
					if (sphereKey != null && sphereKey.takenFlavours.Count == 0)
					{
						// The mixture key leaves the sphere once all its flavours are used up.
						sphere.RemoveContains(sphereKey);
					}
				}
			}
			else if (sphere != null)
			{
				ProductGroup group = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productPartStats.productID);
				ProductStats template = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductStatsTemplate(this.stats.productID);
				if (group.type.Is(ProductType.Spice) || group.type.Is(ProductType.Liquid))
				{
					ProductPartStats product = productPartStats;
					// The quantity is the sphere's quantity times this product's share, written
					// onto the sphere's own stats object.
					float quantity = sphere.quantity * sphere.virtualProducts[productPartStats];
					product.quantity = quantity;
					float productCap = group.type.Is(ProductType.Spice) ? template.onProductSpiceCapPerMilliliter : template.onProductFluidCapPerMilliliter;
					productCap *= this.GToMl;
					ProductPartStats productVirtualStats = this.virtualProductPartStats.Find((ProductPartStats fpps) => fpps.productID == product.productID);
					if (productVirtualStats == null)
					{
						productVirtualStats = product.Clone();
						productVirtualStats.quantity = 0f;
					}
					// All or nothing: the whole amount is added only if the total stays strictly
					// under the cap. The sphere's share is then zeroed and the entry removed.
					if (productVirtualStats.quantity + quantity < productCap)
					{
						this.AddQuantityToProduct(productVirtualStats, product, quantity);
						sphere.virtualProducts[productPartStats] -= sphere.virtualProducts[productPartStats];
						if (sphere.virtualProducts[productPartStats] <= 0f)
						{
							sphere.RemoveContains(productPartStats);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Amounts of zero or less are ignored. The amount goes to the first virtual stat with the same
	/// product id, and the taken flavour grows by FlavourValue × amount. Example: 2.2 at flavour 50
	/// adds 110.
	/// </summary>
	private void AddQuantityToProduct(ProductPartStats ppsTemplate, ProductPartStats product, float value)
	{
		if (value <= 0f)
		{
			return;
		}
		if (!this.virtualProductPartStats.Contains(ppsTemplate))
		{
			this.virtualProductPartStats.Add(ppsTemplate);
		}
		this.virtualProductPartStats.First((ProductPartStats p) => p.productID == ppsTemplate.productID).quantity += value;
		if (!this.stats.takenFlavours.ContainsKey(product.productID))
		{
			this.stats.takenFlavours.Add(product.productID, 0f);
		}
		this.stats.takenFlavours[product.productID] += product.flavour.FlavourValue * value;
	}

	public virtual ISavePack SaveYourself()
	{
		return new ProductPartSave().Set(this);
	}

	protected override void sendInfoToHoverWindow()
	{
		Debug.LogError("ProductPart doesn't implement this");
	}

	/// <summary>
	/// The ranges are half-open: below 5 is Cold, below 22 Cool, below 50 Warm, and anything else
	/// Hot. Exactly 22 is Warm.
	/// </summary>
	public static TemperatureRange GetTemperatureRange(float Temperature)
	{
		if (Temperature < coolThreshold)
		{
			return TemperatureRange.Cold;
		}
		if (Temperature < warmThreshold)
		{
			return TemperatureRange.Cool;
		}
		if (Temperature < hotThreshold)
		{
			return TemperatureRange.Warm;
		}
		return TemperatureRange.Hot;
	}

	public float GetSummarizedHeat()
	{
		return this.stats.thermalGoodness.GetSummarizedHeat();
	}

	/// <summary>
	/// Destroys the bone objects listed by JointCorrections, if present.
	/// </summary>
	public void DestroyBonesIfExist()
	{
		if (this.JointCorrection != null)
		{
			this.JointCorrection.Bones.ForEach(delegate(GameObject x)
			{
				UnityEngine.Object.Destroy(x);
			});
		}
	}

	/// <summary>
	/// When the player holds nothing, an attached part may ignore the raycast exception rule and be
	/// hit. It may not while its cake is the held movable or sits in the active container.
	/// </summary>
	public bool CanMakeExceptionForIgnoreRaycast()
	{
		if (this.IsAttachedToMovable)
		{
			if (Player.Me.ActiveMovable == null)
			{
				return true;
			}
			Cake cake = DecorationItemsHelper.FindAttachedCake(this.AttachedMovableGlobalID);
			if (cake != null)
			{
				if (cake.AttachedMovable != null)
				{
					return !cake.AttachedMovable.Equals(Player.Me.ActiveContainer);
				}
				if (cake == Player.Me.ActiveMovable)
				{
					return false;
				}
			}
		}
		return this.AttachedMovable == null || !this.AttachedMovable.Equals(Player.Me.ActiveContainer);
	}

	/// <summary>
	/// Nothing plays for an empty sound name. A sound starts only if its group is not already
	/// playing on the sound parent, and SoundIsPlaying is set only then.
	/// </summary>
	public void PlaySound(GoodnesType gt)
	{
		string heatSoundName = this.GetHeatSoundName(gt);
		if (string.IsNullOrEmpty(heatSoundName))
		{
			return;
		}
		Transform soundParent = this.GetSoundParent();
		if (!MasterAudio.IsTransformPlayingSoundGroup(heatSoundName, soundParent))
		{
			this.SoundIsPlaying = true;
			MasterAudio.PlaySound3DAtTransformAndForget(heatSoundName, soundParent, 1f, null, 0f, null, null);
		}
	}

	/// <summary>
	/// Frying and grilling play the frying sound except in the Shelter game state.
	/// </summary>
	protected virtual string GetHeatSoundName(GoodnesType gt)
	{
		if ((gt == GoodnesType.ThermalFrying || gt == GoodnesType.ThermalGrilled) && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
		{
			return "Frying";
		}
		return "";
	}

	/// <summary>
	/// A part on a skewer plays and stops sounds on the skewer's transform.
	/// </summary>
	protected virtual Transform GetSoundParent()
	{
		Transform result = base.transform;
		if (this.OwnerSkewer != null)
		{
			result = this.OwnerSkewer.transform;
		}
		return result;
	}

	/// <summary>
	/// Stops every sound on the sound parent, which for skewered parts includes the skewer's other
	/// sounds.
	/// </summary>
	private void StopSound()
	{
		this.SoundIsPlaying = false;
		MasterAudio.StopAllSoundsOfTransform(this.GetSoundParent());
	}

	/// <summary>
	/// Multi-picking is allowed only for unskewered parts with the flag set. A non-ProductPart
	/// partner always fails.
	/// </summary>
	public bool CanRangeMultiSelectStateWise(IMovable otherMovable = null)
	{
		if (otherMovable == null)
		{
			return this.canBeMultiPicked && this.OwnerSkewer == null;
		}
		if (this.canBeMultiPicked && this.OwnerSkewer == null && otherMovable is ProductPart otherPart)
		{
			return otherPart.OwnerSkewer == null;
		}
		return false;
	}

	/// <summary>
	/// Parts group only with movables of the same AssetId, which equals the product ID.
	/// </summary>
	public bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null)
	{
		return otherMovable == null || otherMovable.AssetId == this.AssetId;
	}

	public virtual List<MovableDestination> PossibleDestinations { get; } = new List<MovableDestination>
	{
		MovableDestination.Products
	};

	public bool cutDestroyAndChangeToFluid = true;

	/// <summary>
	/// Excluded from Unity serialisation; it is set through the stats property so StatsSet fires.
	/// </summary>
	[NonSerialized]
	private ProductPartStats _stats;

	[Header("ProductPart")]
	[SerializeField]
	private Vector3 pivotOffset;

	[SerializeField]
	private Vector3 rotateInHand;

	[SerializeField]
	private Vector3 moveToContainerPivot;

	[SerializeField]
	private Vector3 inTongsRotation;

	[SerializeField]
	private Vector3 rotateOffset;

	[SerializeField]
	private Vector3 moveOffset;

	/// <summary>
	/// Transforms destroyed or released by cut, bake and mix code. The getter keeps it pruned.
	/// </summary>
	[SerializeField]
	private List<Transform> nullParentWhenInHand = new List<Transform>();

	[SerializeField]
	private int uniqueId = -1;

	public bool canDump;

	[SerializeField]
	private bool blockSpearOnSkewer;

	[SerializeField]
	private bool canBeMultiPicked = true;

	/// <summary>
	/// The cut multipliers scale only the replacement contains trigger in
	/// TransformProductPartAfterCut.
	/// </summary>
	[SerializeField]
	private float sphereContainsTriggerCutSizeMultiplier = 1f;

	[SerializeField]
	private Vector3 boxContainsTriggerCutSizeMultiplier = Vector3.one;

	/// <summary>
	/// Assigned by the PhysicsController getter; members that read it directly need that getter to
	/// have run.
	/// </summary>
	protected MovablePhysics physicsController;

	public bool sliceEnabled;

	private Sliceable sliceable;

	private JointCorrections jointCorrections;

	public const float coolThreshold = 5f;

	public const float warmThreshold = 22f;

	public const float hotThreshold = 50f;

	/// <summary>
	/// When set, OnMoveEnd skips cycling the contains trigger.
	/// </summary>
	public bool checkBonesDistance;

	/// <summary>
	/// int.MinValue means no global id allocated yet.
	/// </summary>
	private int globalId = int.MinValue;

	/// <summary>
	/// Seasonings absorbed from loose products, each capped in ReportLooseProductAdded and scaled
	/// down when the part is cut or tasted.
	/// </summary>
	public List<ProductPartStats> virtualProductPartStats = new List<ProductPartStats>();

	private ParticleSystem _smokeParticles;

	[SerializeField]
	protected float productVolumeMultiplier = 1f;

	private List<Collider> colliderCopies = new List<Collider>();

	/// <summary>
	/// int.MinValue means the part is not attached to a cake.
	/// </summary>
	private int attachedCakeGlobalID = int.MinValue;

	[SerializeField]
	private float attachPointUpwardOffset;

	public const int SAVE_PRIORITY = 501;

	/// <summary>
	/// Set only when PlaySound actually starts a sound, and cleared by StopSound.
	/// </summary>
	private bool SoundIsPlaying;

	public delegate void ProductPartStatsSetHandler(ProductPart affectedProductPart, ProductPartStats newlySetStats);
}
