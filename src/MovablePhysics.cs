using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// The physical side of a movable: its rigidbody and colliders, the settings of the hand joint,
/// the contains triggers it sits in, the heat triggers that warm it, its temperature, and
/// breaking into its fractured copy.
/// </summary>
public class MovablePhysics : MonoBehaviour
{
	private const string PredictCollisionLayerName = "PredictCollision";
	private const float FallUnderMapHeight = -20f;
	private const float FallbackRoomTemperature = 20f;

	/// <summary>
	/// Raised with the movable whenever one breaks.
	/// </summary>
	public static event Action<IMovable> MovableBroken;

	[SerializeField]
	protected Rigidbody moveRigidbody;

	[Header("Kinematic")]
	public bool kinematicOnTable;
	public bool kinematicInHand;
	public bool kinematicPartsOnTable;
	public bool kinematicPartsInHand;
	public bool kinematicPartsWhenMove;

	[Header("Hand joint")]
	public bool usePlayerRotation = true;
	public float linearLimit;
	public float linearSpring;
	public float linearDamper;
	public float angularLimit;
	public float angularSpring;
	public float angularDamper;
	public float linearDriveSpring = 1000f;
	public float linearDriveDamper = 50f;
	public float angularDriveSpring = 1000f;
	public float angularDriveDamper = 50f;
	public float massScale = 1f;
	public float throwForceMod = 1f;

	[Header("Shape")]
	public Transform hookPoint;
	public List<Collider> colliders = new List<Collider>();
	public Collider myContainsTrigger;
	public List<Renderer> Renderers = new List<Renderer>();
	public bool useOnlyRenderersForMovableShadow;
	public float customVolume;
	public float cachedVolume;
	public bool SetCustomCenterOfMass;
	public Vector3 CustomCenterOfMass;

	[Header("Breaking")]
	[SerializeField]
	private bool canBreak;
	public GameObject FracturedObject;

	[Header("Temperature")]
	public bool temperatureReduction = true;
	[Tooltip("Share of the difference to room temperature lost per second.")]
	public float coolingRate = 0.01f;

	[HideInInspector]
	public List<ContainsTrigger> containsTriggers = new List<ContainsTrigger>();
	[HideInInspector]
	public bool ShouldBeTiedToSpawningContainer;
	[HideInInspector]
	public bool CannotBeAtached;
	[HideInInspector]
	public bool BlockRigidbodyCreation;

	private IMovable movable;
	private MovableBackup movableBackup;
	private CollisionPredictionController cpController;
	private readonly List<HeatTrigger> heatTriggers = new List<HeatTrigger>();
	private readonly Dictionary<ContainsTrigger, HashSet<Collider>> collidersInTriggers = new Dictionary<ContainsTrigger, HashSet<Collider>>();
	private Bounds localSpaceBounds;
	private bool boundsValid;
	private float baseMass = -1f;
	private bool temperatureSet;
	private float temperature;
	private Vector3 lastSafePosition;
	private bool broken;

	public virtual Rigidbody MoveRigidbody
	{
		get
		{
			if (moveRigidbody == null)
			{
				moveRigidbody = GetComponent<Rigidbody>();
				if (moveRigidbody == null && !BlockRigidbodyCreation)
				{
					moveRigidbody = gameObject.AddComponent<Rigidbody>();
				}
			}
			return moveRigidbody;
		}
		set
		{
			SetMoveRigidbody(value);
		}
	}

	/// <summary>
	/// The body that a throw pushes: the moving rigidbody.
	/// </summary>
	public Rigidbody ThrowRigidbody => MoveRigidbody;

	public IMovable Movable
	{
		get
		{
			if (movable == null)
			{
				movable = GetComponent<IMovable>();
			}
			return movable;
		}
	}

	public MovableBackup MovableBackup
	{
		get
		{
			if (movableBackup == null)
			{
				movableBackup = GetComponent<MovableBackup>();
			}
			return movableBackup;
		}
	}

	public CollisionPredictionController CPController
	{
		get => cpController;
		private set => cpController = value;
	}

	public bool CanBreak
	{
		get => canBreak;
		set => canBreak = value;
	}

	/// <summary>
	/// A product part's temperature is its stats' temperature, which its dish is scored by.
	/// </summary>
	public float Temperature
	{
		get
		{
			if (Movable is ProductPart part && part.stats != null)
			{
				return part.stats.temperature;
			}
			if (!temperatureSet)
			{
				temperature = RoomTemperature;
				temperatureSet = true;
			}
			return temperature;
		}
		set
		{
			if (Movable is ProductPart part && part.stats != null)
			{
				part.stats.temperature = value;
			}
			temperature = value;
			temperatureSet = true;
		}
	}

	public HeatTrigger CurrentHeatTrigger
	{
		get
		{
			heatTriggers.RemoveAll(h => h == null);
			HeatTrigger best = null;
			foreach (HeatTrigger heatTrigger in heatTriggers)
			{
				if (!heatTrigger.isActiveAndEnabled)
				{
					continue;
				}
				// A main trigger wins over the others; among equals the hottest one heats, and at the same heat the one
				// heating the container beats the container's own trigger that only passes that heat on.
				if (best == null || (heatTrigger.main && !best.main) || (heatTrigger.main == best.main && (heatTrigger.Heat > best.Heat
					|| (heatTrigger.Heat == best.Heat && best is ContainerHeatTrigger && !(heatTrigger is ContainerHeatTrigger)))))
				{
					best = heatTrigger;
				}
			}
			return best;
		}
	}

	public ContainsTrigger FirstContainsTrigger
	{
		get
		{
			containsTriggers.RemoveAll(t => t == null);
			return containsTriggers.FirstOrDefault();
		}
	}

	public Container ContainsTriggerContainer => FirstContainsTrigger?.Container;

	public Renderer CurrentRenderer
	{
		get
		{
			if (Renderers.Count == 0)
			{
				FindRenderers();
			}
			Renderer first = null;
			foreach (Renderer renderer in Renderers)
			{
				if (renderer == null)
				{
					continue;
				}
				if (renderer.enabled && renderer.gameObject.activeInHierarchy)
				{
					return renderer;
				}
				if (first == null)
				{
					first = renderer;
				}
			}
			return first;
		}
	}

	public Mesh CurrentMesh
	{
		get
		{
			Renderer renderer = CurrentRenderer;
			if (renderer == null)
			{
				return null;
			}
			if (renderer is SkinnedMeshRenderer skinned)
			{
				return skinned.sharedMesh;
			}
			MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();
			return meshFilter != null ? meshFilter.sharedMesh : null;
		}
	}

	/// <summary>
	/// Bounds of the renderers in this object's own space, computed once and again on UpdateBounds.
	/// </summary>
	public Bounds LocalSpaceBounds
	{
		get
		{
			if (!boundsValid)
			{
				UpdateBounds();
			}
			return localSpaceBounds;
		}
	}

	/// <summary>
	/// The custom volume when set, else the volume of the local bounds in world scale, cached.
	/// </summary>
	public float Volume
	{
		get
		{
			if (customVolume > 0f)
			{
				return customVolume;
			}
			if (cachedVolume <= 0f)
			{
				UpdateBounds();
				Vector3 size = Vector3.Scale(localSpaceBounds.size, transform.lossyScale);
				cachedVolume = Mathf.Abs(size.x * size.y * size.z);
			}
			return cachedVolume;
		}
	}

	private static float RoomTemperature
	{
		get
		{
			if (Constants.Me != null && Constants.Me.fluidInfos != null)
			{
				return Constants.Me.fluidInfos.StartingFluidsTemperature;
			}
			return FallbackRoomTemperature;
		}
	}

	protected virtual void Awake()
	{
		if (colliders.Count == 0)
		{
			colliders.AddRange(GetComponentsInChildren<Collider>(true));
		}
		if (myContainsTrigger == null)
		{
			myContainsTrigger = colliders.FirstOrDefault(c => c != null && c.isTrigger);
		}
		if (Renderers.Count == 0)
		{
			FindRenderers();
		}
		if (moveRigidbody == null)
		{
			moveRigidbody = GetComponent<Rigidbody>();
		}
		if (moveRigidbody != null)
		{
			baseMass = moveRigidbody.mass;
		}
		if (cpController == null)
		{
			cpController = GetComponentInChildren<CollisionPredictionController>(true);
		}
		lastSafePosition = transform.position;
	}

	protected virtual void Update()
	{
		if (moveRigidbody != null && !moveRigidbody.isKinematic && transform.position.y < FallUnderMapHeight)
		{
			HandleFallingUnderMap();
		}

		if (Game.KitchenServices == null || Game.KitchenServices.Stands == null || !Game.KitchenServices.Stands.SimTick)
		{
			return;
		}
		float tickTime = Game.KitchenServices.Stands.SimTickTime;
		if (HeatTaken(out float heat, out GoodnesType _))
		{
			Temperature = Mathf.Min(100f, Temperature + heat * tickTime);
		}
		else if (temperatureReduction && Temperature > RoomTemperature)
		{
			Temperature = Mathf.Max(RoomTemperature, Temperature - GetTemperatureCoolSpeed(Temperature) * tickTime);
		}
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		IMovable owner = Movable;
		if (owner != null && owner.IsThrow)
		{
			owner.IsThrow = false;
			owner.OnThrowCollision(collision);
		}
	}

	protected virtual void OnDestroy()
	{
		heatTriggers.Clear();
	}

	/// <summary>
	/// Degrees lost per second at the given temperature: the further above room temperature, the
	/// faster it cools.
	/// </summary>
	public float GetTemperatureCoolSpeed(float currentTemperature)
	{
		return Mathf.Max(0f, currentTemperature - RoomTemperature) * coolingRate;
	}

	public bool HeatTaken(out float heat, out GoodnesType type)
	{
		HeatTrigger heatTrigger = CurrentHeatTrigger;
		if (heatTrigger != null)
		{
			heat = heatTrigger.Heat;
			type = heatTrigger.ThermalGoodnesType;
			return heat > 0f;
		}
		heat = 0f;
		type = default(GoodnesType);
		return false;
	}

	public void AddHeatTrigger(HeatTrigger heatTrigger)
	{
		if (heatTrigger != null && !heatTriggers.Contains(heatTrigger))
		{
			heatTriggers.Add(heatTrigger);
		}
	}

	public void RemoveHeatTrigger(HeatTrigger heatTrigger)
	{
		heatTriggers.Remove(heatTrigger);
	}

	public void SetMoveRigidbody(Rigidbody rigidbody)
	{
		moveRigidbody = rigidbody;
		if (rigidbody != null)
		{
			baseMass = rigidbody.mass;
		}
	}

	/// <summary>
	/// The body weighs its own mass plus the given extra mass (e.g. the liquid it holds).
	/// </summary>
	public void UpdateMass(float additionalMass)
	{
		Rigidbody body = MoveRigidbody;
		if (body == null)
		{
			return;
		}
		if (baseMass < 0f)
		{
			baseMass = body.mass;
		}
		body.mass = baseMass + additionalMass;
	}

	public void FindRenderers()
	{
		Renderers.Clear();
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			if (renderer is MeshRenderer || renderer is SkinnedMeshRenderer)
			{
				if (CPController == null || !renderer.transform.IsChildOf(CPController.transform))
				{
					Renderers.Add(renderer);
				}
			}
		}
	}

	public void UpdateBounds()
	{
		bool any = false;
		Bounds result = new Bounds(Vector3.zero, Vector3.zero);
		foreach (Renderer renderer in Renderers)
		{
			if (renderer == null)
			{
				continue;
			}
			Mesh mesh = renderer is SkinnedMeshRenderer skinned ? skinned.sharedMesh : renderer.GetComponent<MeshFilter>()?.sharedMesh;
			if (mesh == null)
			{
				continue;
			}
			Bounds meshBounds = mesh.bounds;
			Vector3 min = meshBounds.min;
			Vector3 max = meshBounds.max;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				Vector3 local = transform.InverseTransformPoint(renderer.transform.TransformPoint(corner));
				if (!any)
				{
					result = new Bounds(local, Vector3.zero);
					any = true;
				}
				else
				{
					result.Encapsulate(local);
				}
			}
		}
		localSpaceBounds = result;
		boundsValid = true;
	}

	/// <summary>
	/// Forgets destroyed colliders and renderers and the cached shape, after the object's colliders
	/// or meshes changed.
	/// </summary>
	public void Clear()
	{
		colliders.RemoveAll(c => c == null);
		Renderers.RemoveAll(r => r == null);
		if (Renderers.Count == 0)
		{
			FindRenderers();
		}
		foreach (HashSet<Collider> inside in collidersInTriggers.Values)
		{
			inside.RemoveWhere(c => c == null);
		}
		boundsValid = false;
		cachedVolume = 0f;
	}

	/// <summary>
	/// Gives the object a trigger collider around its bounds that contains triggers can detect.
	/// </summary>
	public void CreateContainsTrigger()
	{
		if (myContainsTrigger != null)
		{
			return;
		}
		Bounds bounds = LocalSpaceBounds;
		SphereCollider trigger = gameObject.AddComponent<SphereCollider>();
		trigger.center = bounds.center;
		trigger.radius = Mathf.Max(bounds.extents.x, Mathf.Max(bounds.extents.y, bounds.extents.z));
		trigger.isTrigger = true;
		colliders.Add(trigger);
		myContainsTrigger = trigger;
	}

	/// <summary>
	/// Makes sure that the given physics has a contains trigger and counts it among these colliders.
	/// </summary>
	public void AddTrigger(MovablePhysics physics)
	{
		if (physics == null)
		{
			return;
		}
		if (physics.myContainsTrigger == null)
		{
			physics.CreateContainsTrigger();
		}
		if (physics.myContainsTrigger != null && !colliders.Contains(physics.myContainsTrigger))
		{
			colliders.Add(physics.myContainsTrigger);
		}
	}

	/// <summary>
	/// Builds a trigger copy of the solid colliders under a CollisionPredictionController, used to
	/// test where the carried object would fit.
	/// </summary>
	public void SetupPredictingCollisions()
	{
		if (CPController != null)
		{
			Destroy(CPController.gameObject);
			CPController = null;
		}
		GameObject root = new GameObject(name + " CollisionPrediction");
		root.transform.SetParent(transform, false);
		int layer = LayerMask.NameToLayer(PredictCollisionLayerName);
		if (layer >= 0)
		{
			root.layer = layer;
		}
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;

		foreach (Collider source in colliders)
		{
			if (source == null || source.isTrigger)
			{
				continue;
			}
			GameObject copy = new GameObject(source.name);
			copy.transform.SetParent(root.transform, false);
			copy.transform.localPosition = transform.InverseTransformPoint(source.transform.position);
			copy.transform.localRotation = Quaternion.Inverse(transform.rotation) * source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			copy.layer = root.layer;
			Collider created = CopyCollider(source, copy);
			if (created != null)
			{
				created.isTrigger = true;
			}
		}
		CPController = root.AddComponent<CollisionPredictionController>();
		CPController.CollectColliders();
	}

	private static Collider CopyCollider(Collider source, GameObject target)
	{
		switch (source)
		{
			case BoxCollider box:
			{
				BoxCollider copy = target.AddComponent<BoxCollider>();
				copy.center = box.center;
				copy.size = box.size;
				return copy;
			}
			case SphereCollider sphere:
			{
				SphereCollider copy = target.AddComponent<SphereCollider>();
				copy.center = sphere.center;
				copy.radius = sphere.radius;
				return copy;
			}
			case CapsuleCollider capsule:
			{
				CapsuleCollider copy = target.AddComponent<CapsuleCollider>();
				copy.center = capsule.center;
				copy.radius = capsule.radius;
				copy.height = capsule.height;
				copy.direction = capsule.direction;
				return copy;
			}
			case MeshCollider mesh:
			{
				MeshCollider copy = target.AddComponent<MeshCollider>();
				copy.sharedMesh = mesh.sharedMesh;
				copy.convex = true;
				return copy;
			}
		}
		return null;
	}

	public bool IsContainerInContainsTriggers(Container container)
	{
		return containsTriggers.Any(t => t != null && t.Container == container);
	}

	/// <summary>
	/// Notes that the collider (or the whole object, for null) entered the trigger.
	/// </summary>
	public void ColliderContainsAttached(Collider collider, ContainsTrigger trigger)
	{
		if (trigger == null)
		{
			return;
		}
		if (!collidersInTriggers.TryGetValue(trigger, out HashSet<Collider> inside))
		{
			inside = new HashSet<Collider>();
			collidersInTriggers[trigger] = inside;
		}
		if (collider != null)
		{
			inside.Add(collider);
		}
	}

	/// <summary>
	/// Notes that the collider left the trigger (null: the whole object left it). True when none of
	/// the object's colliders is left in it.
	/// </summary>
	public bool ColliderContainsDetached(Collider collider, ContainsTrigger trigger)
	{
		if (trigger == null || !collidersInTriggers.TryGetValue(trigger, out HashSet<Collider> inside))
		{
			return true;
		}
		if (collider == null)
		{
			collidersInTriggers.Remove(trigger);
			return true;
		}
		inside.Remove(collider);
		inside.RemoveWhere(c => c == null);
		if (inside.Count == 0)
		{
			collidersInTriggers.Remove(trigger);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Leaves every contains trigger that the object no longer overlaps, or that is gone.
	/// </summary>
	public void CheckDetach()
	{
		if (this == null)
		{
			return;
		}
		foreach (ContainsTrigger trigger in containsTriggers.ToList())
		{
			if (trigger == null || !trigger.isActiveAndEnabled)
			{
				containsTriggers.Remove(trigger);
				if (trigger != null)
				{
					collidersInTriggers.Remove(trigger);
				}
				continue;
			}
			Collider triggerCollider = trigger.GetComponent<Collider>();
			bool overlaps = triggerCollider != null && colliders.Any(c => c != null && c.bounds.Intersects(triggerCollider.bounds));
			if (!overlaps && MovableBackup != null)
			{
				trigger.Detach(this, MovableBackup, null);
			}
		}
	}

	/// <summary>
	/// Takes the object out of every contains trigger it sits in.
	/// </summary>
	public void Detach()
	{
		foreach (ContainsTrigger trigger in containsTriggers.ToList())
		{
			if (trigger == null)
			{
				containsTriggers.Remove(trigger);
				continue;
			}
			if (MovableBackup != null)
			{
				trigger.Detach(this, MovableBackup, null);
			}
			else
			{
				containsTriggers.Remove(trigger);
				collidersInTriggers.Remove(trigger);
			}
		}
	}

	/// <summary>
	/// While carried with bones, the other bodies follow kinematically and the moving body hangs
	/// under the given transform; off, they simulate again under the given parent.
	/// </summary>
	public void SetKinematicBonesWhenMove(bool value, Transform parent)
	{
		Rigidbody body = MoveRigidbody;
		if (body == null)
		{
			return;
		}
		Rigidbody[] bones = GetComponentsInChildren<Rigidbody>().Where(r => r != body && (CPController == null || !r.transform.IsChildOf(CPController.transform))).ToArray();
		if (bones.Length == 0)
		{
			return;
		}
		foreach (Rigidbody bone in bones)
		{
			bone.isKinematic = value;
		}
		if (body.transform != transform)
		{
			body.transform.SetParent(parent, true);
		}
	}

	public virtual void OnMoveStart()
	{
		if (MoveRigidbody != null)
		{
			MoveRigidbody.isKinematic = true;
		}
	}

	public virtual void OnMoveEnd()
	{
		lastSafePosition = transform.position;
	}

	public void OnRegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
		if (spawnPoint is PlayerHandSpawnPoint hand)
		{
			OnRegisterToPlayerHand(hand);
		}
		else if (spawnPoint is TableSpawnPoint)
		{
			lastSafePosition = transform.position;
			OnRegisterToTable(spawnPoint);
		}
	}

	public void OnUnregisterFromSpawnPoint(SpawnPoint spawnPoint)
	{
		if (spawnPoint is TableSpawnPoint)
		{
			OnUnregisterFromTable(spawnPoint);
		}
	}

	public virtual void OnRegisterToTable(SpawnPoint spawnPoint)
	{
		if (MoveRigidbody != null)
		{
			MoveRigidbody.isKinematic = kinematicOnTable;
		}
	}

	public virtual void OnUnregisterFromTable(SpawnPoint spawnPoint)
	{
	}

	public virtual void OnRegisterToPlayerHand(PlayerHandSpawnPoint hand)
	{
		if (MoveRigidbody != null)
		{
			MoveRigidbody.isKinematic = kinematicInHand;
		}
	}

	/// <summary>
	/// Puts an object that fell through the floor back where it last rested, at rest.
	/// </summary>
	protected virtual void HandleFallingUnderMap()
	{
		transform.position = lastSafePosition + Vector3.up * 0.1f;
		if (moveRigidbody != null)
		{
			moveRigidbody.velocity = Vector3.zero;
			moveRigidbody.angularVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Shatters the object: plays the sound, swaps in the fractured copy (pushed apart with the given
	/// strength), tells the listeners and removes the object.
	/// </summary>
	public void Break(string sound, float strength = 12f)
	{
		if (broken)
		{
			return;
		}
		broken = true;
		if (!string.IsNullOrEmpty(sound))
		{
			MasterAudio.PlaySound3DAtVector3AndForget(sound, transform.position);
		}
		Detach();
		if (FracturedObject != null && Game.KitchenServices != null && Game.KitchenServices.FracturedObjects != null)
		{
			Game.KitchenServices.FracturedObjects.SetFracturedObject(FracturedObject, gameObject, strength);
		}
		MovableBroken?.Invoke(Movable);
		Destroy(gameObject);
	}
}
