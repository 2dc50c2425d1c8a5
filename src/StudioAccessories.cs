/*
 * A movable studio fixture with a detachable light part and hard box, durability-driven materials
 * and an on/off switch. Setup waits for the GameManager's scene-load event. At that point it
 * caches child renderers and the start pose, applies the Normal durability material, hooks the
 * switch and HP events, and keeps inactive clones of both parts. HP changes step the material
 * through durabilityVisuals and raise OnHpChanged. ReturnToStart rebuilds lost parts from the
 * clones, restores pose and material, and raises OnRepaired. The nested save class captures pose,
 * HP, switch state and part transforms, then reapplies them to the matching object on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;

[RequireComponent(typeof(DestructibleBase))]
[RequireComponent(typeof(StudioAccessoriesDestructable))]
[RequireComponent(typeof(Repairable))]
public class StudioAccessories : DummyMovable
{
	[Serializable]
	public class StudioAccessoriesSave : DummySave
	{
		public float hpSave;

		public int id;

		public bool isOff;

		public StudioAccessoriesStateDestruction StudioAccessoriesStateDestruction;

		public Vector3 currentPosition;

		public Quaternion currentRotation;

		public Vector3 hardBoxCurrentPos;

		public Quaternion hardBoxRotation;

		public Vector3 lightPartCurrentPos;

		public Quaternion lightPartBoxRotation;

		public override IMovable AfterLoadMovable()
		{
			// The lookup falls back to StudioCamera objects with the same UniqueId; a missing
			// service, container or match yields null.
			StudioAccessories studioAccessories = Game.KitchenServices?.ObjectContainer?.GetObjects<StudioAccessories>(false).Find((StudioAccessories f) => f.UniqueId == id);
			if (studioAccessories == null)
			{
				studioAccessories = Game.KitchenServices?.ObjectContainer?.GetObjects<StudioCamera>(false).Find((StudioCamera f) => f.UniqueId == id);
			}
			if (studioAccessories != null)
			{
				studioAccessories.Set(this);
			}
			return studioAccessories;
		}

		public override MovableSave Set(IMovable movable)
		{
			base.Set(movable);
			StudioAccessories studioAccessories = movable as StudioAccessories;
			hpSave = studioAccessories.DurabilityLevel;
			id = studioAccessories.UniqueId;
			currentPosition = studioAccessories.transform.position;
			currentRotation = studioAccessories.transform.rotation;
			// A part that is missing or destroyed tests false here, so its saved transform stays
			// at default values.
			if ((bool)studioAccessories.hardBox)
			{
				hardBoxRotation = studioAccessories.hardBox.transform.rotation;
				hardBoxCurrentPos = studioAccessories.hardBox.transform.position;
			}
			if ((bool)studioAccessories.lightPart)
			{
				lightPartBoxRotation = studioAccessories.lightPart.transform.rotation;
				lightPartCurrentPos = studioAccessories.lightPart.transform.position;
			}
			isOff = studioAccessories.isOff;
			return this;
		}
	}

	public enum StudioAccessoriesStateDestruction
	{
		Normal,
		Half,
		Destroy
	}

	[Serializable]
	public class DurabilityVisual
	{
		public StudioAccessoriesStateDestruction state;

		public float percentValue;

		public Material material;
	}

	[Header("Studio Accessories")]
	[Header("Binds")]
	[SerializeField]
	protected StudioEmmisionPart lightPart;

	[SerializeField]
	protected StudioAccessorisesPart hardBox;

	[SerializeField]
	[FormerlySerializedAs("switch")]
	protected Switch switchConsole;

	[SerializeField]
	private List<Collider> collidersToDisable = new List<Collider>();

	[SerializeField]
	protected List<DurabilityVisual> durabilityVisuals = new List<DurabilityVisual>();

	/// <summary>
	/// Null until OnLoadSceneComplete finds a Normal entry; UpdateStatus does nothing while it is
	/// null.
	/// </summary>
	protected DurabilityVisual currentDurabilityVisual;

	protected List<MeshRenderer> meshRenderer;

	protected DestructibleBase destructibleBase;

	/// <summary>
	/// Inactive clones made at scene load; ReturnToStart instantiates these to replace a light part
	/// or hard box that no longer exists.
	/// </summary>
	private StudioEmmisionPart studioEmmisionPartBackup;

	private StudioAccessorisesPart studioAccessorisesPartBackup;

	private Transform lightParent;

	protected bool isOff;

	public StudioEmmisionPart LightPart => lightPart;

	public StudioAccessorisesPart HardBox => hardBox;

	public Vector3 StartPositions { get; private set; }

	public Quaternion StartRotation { get; private set; }

	public float DurabilityLevel
	{
		get
		{
			if (!(DestructibleBase == null))
			{
				return DestructibleBase.CurrentHP;
			}
			return 0f;
		}
		set
		{
			if (DestructibleBase != null)
			{
				DestructibleBase.CurrentHP = value;
			}
		}
	}

	public DurabilityVisual CurrentDurabilityVisual => currentDurabilityVisual;

	public ReadOnlyCollection<MeshRenderer> Renderers => meshRenderer.AsReadOnly();

	public float PercentHpValue => DestructibleBase?.PercentageCondition ?? 0f;

	public bool IsEmissionOff => isOff;

	public DestructibleBase DestructibleBase
	{
		get
		{
			if (destructibleBase == null)
			{
				destructibleBase = GetComponent<DestructibleBase>();
			}
			return destructibleBase;
		}
	}

	public event Action OnHpChanged;

	public event Action OnChangeEmission;

	public event Action OnRepaired;

	public override void Awake()
	{
		base.Awake();
		// All further setup waits for scene loading to finish, so renderers, start pose and
		// backups are unavailable before then.
		Singleton<GameManager>.Me.OnLoadSceneComplete += OnLoadSceneComplete;
	}

	private void OnLoadSceneComplete()
	{
		meshRenderer = GetComponentsInChildren<MeshRenderer>().ToList();
		StartPositions = base.transform.position;
		StartRotation = base.transform.rotation;
		currentDurabilityVisual = durabilityVisuals.Find((DurabilityVisual f) => f.state == StudioAccessoriesStateDestruction.Normal);
		// Without a Normal entry in durabilityVisuals, none of the switch, HP or backup wiring
		// below happens.
		if (currentDurabilityVisual != null)
		{
			ChangeMaterial();
			if ((bool)switchConsole)
			{
				switchConsole.OnSwitchOn += SwitchOn;
				switchConsole.OnSwitchOff += SwitchOff;
			}
			DestructibleBase.OnHpChange += OnHpChange;
			if (hardBox != null)
			{
				// The clone is parented to this object and kept inactive until ReturnToStart
				// copies it.
				studioAccessorisesPartBackup = UnityEngine.Object.Instantiate(hardBox);
				studioAccessorisesPartBackup.gameObject.SetActive(value: false);
				studioAccessorisesPartBackup.transform.SetParent(base.transform);
			}
			if (lightPart != null)
			{
				studioEmmisionPartBackup = UnityEngine.Object.Instantiate(lightPart);
				studioEmmisionPartBackup.gameObject.SetActive(value: false);
				studioEmmisionPartBackup.transform.SetParent(base.transform);
				lightParent = lightPart.transform.parent;
				AttachEventToLight();
			}
		}
	}

	public void AttachEventToLight()
	{
		lightPart.OnDetached += LightPartOnOnDetached;
	}

	/// <summary>
	/// Detaching the light turns off every listed collider; ReturnToStart turns them back on.
	/// </summary>
	protected virtual void LightPartOnOnDetached()
	{
		foreach (Collider item in collidersToDisable)
		{
			if (!(item == null))
			{
				item.enabled = false;
			}
		}
	}

	private void ChangeMaterial()
	{
		foreach (MeshRenderer item in meshRenderer)
		{
			item.material = currentDurabilityVisual.material;
		}
	}

	/// <summary>
	/// Applies a snapshot: pose and HP first, then OnHpChange so the durability material matches
	/// the loaded HP. Part transforms are restored only for parts currently flagged isSaperate.
	/// </summary>
	public void Set(StudioAccessoriesSave saveData)
	{
		base.transform.position = saveData.currentPosition;
		base.transform.rotation = saveData.currentRotation;
		DestructibleBase.CurrentHP = saveData.hpSave;
		isOff = saveData.isOff;
		OnHpChange();
		if (hardBox != null && hardBox.isSaperate)
		{
			hardBox.transform.position = saveData.hardBoxCurrentPos;
			hardBox.transform.rotation = saveData.hardBoxRotation;
		}
		if (lightPart != null && lightPart.isSaperate)
		{
			lightPart.transform.position = saveData.lightPartCurrentPos;
			lightPart.transform.rotation = saveData.lightPartBoxRotation;
		}
	}

	public override MovableSave SaveMovable()
	{
		return new StudioAccessoriesSave().Set(this);
	}

	/// <summary>
	/// Resets the fixture: drops destroyed renderers and physics entries, rebuilds missing parts
	/// from backups, restores the start pose and the Normal material, raises OnRepaired and
	/// re-enables the colliders. HP itself is not changed here.
	/// </summary>
	public virtual void ReturnToStart()
	{
		meshRenderer.RemoveAll((MeshRenderer r) => r == null);
		PhysicsController.colliders.RemoveAll((Collider r) => r == null);
		PhysicsController.Renderers.RemoveAll((Renderer r) => r == null);
		// The light part is rebuilt first so an existing hard box can be reparented onto it and
		// the detach handler is wired to the new instance.
		if (lightPart == null && studioEmmisionPartBackup != null)
		{
			lightPart = UnityEngine.Object.Instantiate(studioEmmisionPartBackup);
			lightPart.gameObject.SetActive(value: true);
			lightPart.transform.SetParent(base.transform);
			lightPart.Init();
			if (hardBox != null)
			{
				hardBox.SetNewParent(lightPart.transform);
			}
			AttachEventToLight();
		}
		if (hardBox == null && studioAccessorisesPartBackup != null)
		{
			hardBox = UnityEngine.Object.Instantiate(studioAccessorisesPartBackup);
			hardBox.gameObject.SetActive(value: true);
			hardBox.transform.SetParent(base.transform);
			hardBox.Init();
			// Reparented onto the light part only when one exists.
			if (lightPart != null)
			{
				hardBox.SetNewParent(lightPart.transform);
			}
		}
		base.transform.position = StartPositions;
		base.transform.rotation = StartRotation;
		currentDurabilityVisual = durabilityVisuals.Find((DurabilityVisual f) => f.state == StudioAccessoriesStateDestruction.Normal);
		ChangeMaterial();
		this.OnRepaired?.Invoke();
		foreach (Collider item in collidersToDisable)
		{
			if (!(item == null))
			{
				item.enabled = true;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton<GameManager>.Me.OnLoadSceneComplete -= OnLoadSceneComplete;
		if ((bool)switchConsole)
		{
			switchConsole.OnSwitchOn -= SwitchOn;
			switchConsole.OnSwitchOff -= SwitchOff;
		}
	}

	/// <summary>
	/// Refreshes the material, lets DestructibleBase update its state, then notifies listeners;
	/// when PercentageCondition is 0.99 or more, HP is then cut by a tenth.
	/// </summary>
	public virtual void OnHpChange()
	{
		UpdateStatus();
		DestructibleBase.UpdateState();
		this.OnHpChanged?.Invoke();
		if (DestructibleBase.PercentageCondition >= 0.99f)
		{
			// Example: a CurrentHP of 100 at condition 1.0 becomes 90.
			DestructibleBase.CurrentHP *= 0.9f;
		}
	}

	private void UpdateStatus()
	{
		if (CurrentDurabilityVisual == null)
		{
			return;
		}
		List<DurabilityVisual> list = durabilityVisuals;
		// Picks the first entry, in list order, that meets three conditions: its threshold is at
		// or above the current condition, its state differs from the current visual, and its
		// threshold is not above the current one. Example with Normal 1.0, Half 0.5, Destroy 0.1
		// and condition 0.05, starting from Normal: Half is chosen first, and a later call from
		// Half reaches Destroy.
		DurabilityVisual durabilityVisual = ((list != null) ? list.FirstOrDefault((DurabilityVisual f) => f.percentValue >= PercentHpValue && f.state != currentDurabilityVisual.state && f.percentValue <= currentDurabilityVisual.percentValue) : null);
		if (durabilityVisual != null)
		{
			currentDurabilityVisual = durabilityVisual;
			ChangeMaterial();
		}
	}

	/// <summary>
	/// isOff is what IsEmissionOff reports and what the save snapshot stores; OnChangeEmission
	/// listeners read it after the change.
	/// </summary>
	private void SwitchOff()
	{
		isOff = true;
		this.OnChangeEmission?.Invoke();
	}

	private void SwitchOn()
	{
		isOff = false;
		this.OnChangeEmission?.Invoke();
	}
}
