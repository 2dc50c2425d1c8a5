/*
 * Drives one farm plant pot through its Empty, Placed and Planted states and handles the player
 * input for each. A held seedling is set into an empty pot, the pot is filled with water, and a
 * full pot lets the seedling be covered, which makes it Planted and owned by the pot. On each new
 * day FarmService calls OnNewDay, which drains the water and advances a planted seedling from
 * Default through FirstDayGrown to Grown, with a daily chance of turning a Grown one into a
 * Monster. Harvesting or taking the seedling out returns the pot to Empty, and ApplySave rebuilds
 * this state from a saved cell.
 */
namespace Shelter.Farm;

using System;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using Shelter.GUI;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;

public class PlantPot : Clickable
{
	public enum PlantPotStates
	{
		Empty,
		Placed,
		Planted
	}

	[Header("PlantPot")]
	[Tooltip("Used for saving")]
	[SerializeField]
	private int id;

	[SerializeField]
	private SpawnPoint seedlingSpawnPoint;

	[SerializeField]
	private PlantPotContainer plantPotContainer;

	[SerializeField]
	private PlantPotBoosters plantPotBoosters;

	[Header("Sounds")]
	[SerializeField]
	private string groundCoveringSound;

	[SerializeField]
	private float groundCoveringSoundDelay;

	[SerializeField]
	private string wateringCompleteSound;

	[SerializeField]
	private float wateringCompleteSoundDelay;

	[SerializeField]
	private string plantingSound;

	[SerializeField]
	private float plantingSoundDelay;

	private PlantPotStates currentState;

	private Seedling currentSeedling;

	public PlantPotContainer PlantPotContainer => plantPotContainer;

	public PlantPotBoosters PlantPotBoosters => plantPotBoosters;

	public PlantPotStates CurrentState => currentState;

	public Seedling Seedling => currentSeedling;

	/// <summary>
	/// Reset to 1 by Clear.
	/// </summary>
	public float CropCountMultiplier { get; set; } = 1f;

	[SerializeField]
	private float defaultChanceToSpawnMonster = 0.35f;

	/// <summary>
	/// Runtime chance; Clear restores it from defaultChanceToSpawnMonster.
	/// </summary>
	private float currentChanceToSpawnMonster = 0.35f;

	public float CurrentChanceToSpawnMonster
	{
		get
		{
			return currentChanceToSpawnMonster;
		}
		set
		{
			// Listeners are notified before the field changes, so reading the property inside a
			// handler still returns the old chance; the new one arrives as the argument.
			this.OnChanceToSpawnMonsterChange?.Invoke(value);
			currentChanceToSpawnMonster = value;
		}
	}

	public bool CanPlantSeedling
	{
		get
		{
			if (currentState == PlantPotStates.Placed)
			{
				// Covering needs the pot fully watered after the seedling is placed.
				return plantPotContainer.IsFull;
			}
			return false;
		}
	}

	/// <summary>
	/// Taking the seedling out requires empty hands.
	/// </summary>
	public bool CanTakeOutSeedling => currentState == PlantPotStates.Placed && Player.Me.ActiveMovable == null;

	public bool CanWaterPot
	{
		get
		{
			// Watering is allowed before or after placing, but not once the pot is full or
			// planted.
			if ((currentState == PlantPotStates.Empty || currentState == PlantPotStates.Placed) && !plantPotContainer.IsFull)
			{
				// An infinite fluid source always counts; otherwise the held container must hold
				// some fluid.
				if (!(Player.Me.ActiveMovable is InfiniteFluidProduct))
				{
					if (Player.Me.ActiveContainer != null)
					{
						return Player.Me.ActiveContainer.IsAnyFluid;
					}
					return false;
				}
				return true;
			}
			return false;
		}
	}

	public bool IsWatered => plantPotContainer.IsFull;

	public bool IsBuried
	{
		get
		{
			if (currentState == PlantPotStates.Planted)
			{
				// Buried means planted with the seedling's owner being this pot by ID; this is
				// what gets saved as isBuried.
				return currentSeedling.Owner.ID == ID;
			}
			return false;
		}
	}

	public bool CanPlaceSeedling
	{
		get
		{
			// Only a Default-state seedling held by the player may be placed.
			if (currentState == PlantPotStates.Empty && Player.Me.ActiveMovable is Seedling seedling)
			{
				return seedling.CurrentState == Seedling.SeedlingState.Default;
			}
			return false;
		}
	}

	public int ID => id;

	public event Action OnGrown;

	public event Action OnDirtCover;

	public event Action OnDirtCoverReset;

	public event Action<float> OnChanceToSpawnMonsterChange;

	public override void Awake()
	{
		// Hands this pot to every child component implementing IPlantPotComponent before the pot
		// registers with the farm.
		IPlantPotComponent[] plantPotComponents = this.GetComponentsInChildren<IPlantPotComponent>();
		for (int i = 0; i < plantPotComponents.Length; i++)
		{
			plantPotComponents[i].SetOwner(this);
		}
		Game.CurrentShelterGameService.Farm.RegisterPlantPot(this);
		// Unsubscribed again in OnDestroy.
		plantPotContainer.OnFull += PlayWateringCompleteSound;
		base.Awake();
	}

	private void Start()
	{
		TemporalSingleton<GUIShelter>.Me.SpawnHover(this);
	}

	private void OnDestroy()
	{
		plantPotContainer.OnFull -= PlayWateringCompleteSound;
	}

	protected virtual void Update()
	{
		if (IsHovered)
		{
			CheckInput();
		}
	}

	private void CheckInput()
	{
		// The pot takes no input while context mode is active; the check runs both from Update
		// while hovered and from the click overrides.
		if (Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
		{
			return;
		}
		switch (currentState)
		{
		case PlantPotStates.Empty:
			CheckInputForEmptyPot();
			break;
		case PlantPotStates.Placed:
			CheckInputForPlacedSeedling();
			break;
		case PlantPotStates.Planted:
			CheckInputForPlantedSeedling();
			break;
		}
	}

	public override void OnLeftClick()
	{
		CheckInput();
		base.OnLeftClick();
	}

	public override void OnRightClick()
	{
		CheckInput();
		base.OnRightClick();
	}

	public void OnNewDay()
	{
		// Water drains every day whatever the state, so pots must be watered again.
		PlantPotContainer.Empty();
		if (currentState != PlantPotStates.Planted)
		{
			return;
		}
		// A seedling that is cooking via booster when the day turns is stopped and made a Monster;
		// the switch below has no Monster case, so it stays a Monster.
		if (plantPotBoosters.CookingViaBooster)
		{
			plantPotBoosters.StopCooking();
			currentSeedling.SetState(Seedling.SeedlingState.Monster);
		}
		switch (currentSeedling.CurrentState)
		{
		case Seedling.SeedlingState.Default:
			SetSeedlingState(Seedling.SeedlingState.FirstDayGrown);
			this.OnGrown?.Invoke();
			Game.CurrentShelterGameService.AchievementsService.UpdateGrownSeedlingsCount(currentSeedling.id);
			break;
		case Seedling.SeedlingState.FirstDayGrown:
			SetSeedlingState(Seedling.SeedlingState.Grown);
			break;
		case Seedling.SeedlingState.Grown:
			// Random.value lies in [0,1]; with a chance of 0.35, a roll of 0.2 spawns a monster
			// and a roll of 0.5 does not.
			if (UnityEngine.Random.value < CurrentChanceToSpawnMonster)
			{
				SetSeedlingState(Seedling.SeedlingState.Monster);
			}
			break;
		}
	}

	public void SetSeedlingState(Seedling.SeedlingState seedlingState)
	{
		// No-op when there is no seedling.
		if (!(currentSeedling == null))
		{
			// With the B17 booster active, reaching Grown first swaps in a seedling of another
			// configured type, and the Grown state is then set on that replacement.
			if (seedlingState == Seedling.SeedlingState.Grown && plantPotBoosters.ActiveBoosters.Contains(Booster.Types.B17))
			{
				ReplaceSeedlingWithRandomType();
			}
			currentSeedling.SetState(seedlingState);
		}
	}

	private void CheckInputForEmptyPot()
	{
		// Placing wins over watering on the same click.
		if (CanPlaceSeedling)
		{
			if (Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_placeSeedling"))
			{
				PlaceSeedling();
			}
		}
		else if (CanWaterPot && Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_waterSeedling"))
		{
			ExecuteContext();
		}
	}

	private void PlayWateringCompleteSound()
	{
		MasterAudio.PlaySound3DAtVector3AndForget(wateringCompleteSound, base.transform.position, 1f, null, wateringCompleteSoundDelay);
	}

	private void CheckInputForPlacedSeedling()
	{
		if (CanTakeOutSeedling)
		{
			if (Game.Input.SpecialAction.GetButtonDown(showLabel: true, "tut_takeOutSeedling"))
			{
				TakeOutSeedling();
			}
		}
		else if (CanWaterPot && Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_waterSeedling"))
		{
			ExecuteContext();
		}
		// Checked separately from the branch above, so covering is still offered after the
		// take-out or watering check.
		if (CanPlantSeedling && Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_coverSeedling"))
		{
			PlantSeedling();
		}
	}

	private void CheckInputForPlantedSeedling()
	{
		// FirstDayGrown has no input case; the seedling waits for the next day.
		switch (currentSeedling.CurrentState)
		{
		case Seedling.SeedlingState.Default:
			HandleDefaultInput();
			break;
		case Seedling.SeedlingState.Grown:
			HandleGrownInput();
			break;
		case Seedling.SeedlingState.Monster:
			HandleMonsterInput();
			break;
		}
		void HandleDefaultInput()
		{
			// A held booster is applied through the context system, and only if the pot's boosters
			// accept its type.
			Booster booster = Player.Me.ActiveMovable as Booster;
			if (booster != null && plantPotBoosters.CanApplyBooster(booster.CurrentType) && Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_addBooster"))
			{
				ExecuteContext();
			}
			// Sandbox-only shortcuts that force Grown or Monster.
			if (Singleton<GameManager>.Me.IsSandboxMode)
			{
				if (Game.Input.SpecialAction.GetButtonDown(showLabel: true, "tut_instantGrowPlant"))
				{
					SetSeedlingState(Seedling.SeedlingState.Grown);
				}
				if (Game.Input.RightClick.GetButtonDown(showLabel: true, "tut_instantGrowMonster"))
				{
					SetSeedlingState(Seedling.SeedlingState.Monster);
				}
			}
		}
	}

	private void HandleMonsterInput()
	{
		// A monster pot is emptied only once its monster is dead and the player's hands are free.
		if (currentSeedling.Monster.IsDead && Player.Me.ActiveMovable == null && Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_takeOutSeedling"))
		{
			TakeOutSeedling();
		}
	}

	public void HandleGrownInput()
	{
		if (Game.Input.LeftClick.GetButtonDown(showLabel: true, "tut_harvestSeedling"))
		{
			HarvestSeedling();
		}
	}

	public void ExecuteContext()
	{
		ContextObjectData targetData = base.gameObject.GetComponent<ContextObjectData>();
		if (!(targetData == null))
		{
			if (Player.Me.ActiveMovable == null)
			{
				// With nothing held, the context runs with a null source.
				Singleton<ContextStrategyController>.Me.Execute(null, targetData);
				return;
			}
			ContextObjectData sourceData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
			Singleton<ContextStrategyController>.Me.Execute(sourceData, targetData);
		}
	}

	private void TakeOutSeedling()
	{
		// Does nothing while picking or dropping is locked.
		if (!Singleton<ActionsManager>.Me.PickIsLocked && !Singleton<ActionsManager>.Me.DropIsLocked)
		{
			seedlingSpawnPoint.OnLeftClick();
			currentState = PlantPotStates.Empty;
			// The owner is cleared and colliders are restored so the seedling acts as a loose
			// object again.
			if (!currentSeedling.IsNull())
			{
				currentSeedling.SetOwner(null);
				currentSeedling.EnableColliders();
			}
			currentSeedling = null;
			seedlingSpawnPoint.UnregisterMovable();
		}
	}

	public void HarvestSeedling()
	{
		// A crop spawns only for a Grown seedling not yet harvested; in any other state the
		// seedling is still destroyed and the pot cleared.
		if (currentSeedling.CurrentState == Seedling.SeedlingState.Grown && !currentSeedling.Grown.AlreadyHarvested)
		{
			currentSeedling.Grown.SpawnCrop();
		}
		seedlingSpawnPoint.UnregisterMovable();
		UnityEngine.Object.Destroy(currentSeedling.gameObject);
		Clear();
		plantPotContainer.Empty();
		// FarmService relays this as its PotContentHarvested event.
		Game.CurrentShelterGameService.Farm.NotifySeedlingHarvested(this);
	}

	private void PlaceSeedling()
	{
		if (Singleton<ActionsManager>.Me.PickIsLocked || Singleton<ActionsManager>.Me.DropIsLocked)
		{
			return;
		}
		seedlingSpawnPoint.UnregisterMovable();
		// The held movable becomes the pot's seedling; CanPlaceSeedling has already checked that
		// it is a Default seedling.
		currentSeedling = Player.Me.ActiveMovable as Seedling;
		if (!currentSeedling.IsNull())
		{
			currentSeedling.DisableColliders();
		}
		// Stopping the sound first keeps repeated placements from stacking the planting sound.
		MasterAudio.StopAllOfSound(plantingSound);
		MasterAudio.PlaySound3DAtVector3AndForget(plantingSound, base.transform.position, 1f, null, plantingSoundDelay);
		currentState = PlantPotStates.Placed;
		seedlingSpawnPoint.OnLeftClick();
	}

	private void PlantSeedling()
	{
		currentState = PlantPotStates.Planted;
		currentSeedling.SetOwner(this);
		MasterAudio.PlaySound3DAtVector3AndForget(groundCoveringSound, base.transform.position, 1f, null, groundCoveringSoundDelay);
		this.OnDirtCover?.Invoke();
	}

	/// <summary>
	/// Order matters: the seedling is seated (Placed), water is restored, a buried pot is then
	/// covered (Planted) and its seedling snapped to the spawn point, and boosters resume last with
	/// the seedling's state, or Default when no seedling was found.
	/// </summary>
	public void ApplySave(FarmService.FarmServiceSave.PlantPotDataCell dataCell, Seedling plantedSeedling = null)
	{
		if (plantedSeedling != null)
		{
			PlaceLoadedSeedling(plantedSeedling);
			// Kinematic, so physics does not move the restored seedling off its point.
			plantedSeedling.GetComponent<Rigidbody>().isKinematic = true;
		}
		if (dataCell.isWatered)
		{
			plantPotContainer.FillManually();
		}
		if (dataCell.isBuried)
		{
			PlantSeedling();
			plantedSeedling.transform.position = seedlingSpawnPoint.transform.position;
		}
		if (!dataCell.usedBoosters.IsNull() && dataCell.usedBoosters.Count > 0)
		{
			ApplyLoadedBoosters(dataCell, plantedSeedling?.CurrentState ?? Seedling.SeedlingState.Default);
		}
	}

	private void ApplyLoadedBoosters(FarmService.FarmServiceSave.PlantPotDataCell dataCell, Seedling.SeedlingState seedlingState)
	{
		foreach (Booster.Types usedBooster in dataCell.usedBoosters)
		{
			// Entries equal to the enum's zero value are skipped.
			if (usedBooster != 0)
			{
				plantPotBoosters.ResumeBooster(usedBooster, seedlingState, dataCell.cookingProgress);
			}
		}
	}

	private void PlaceLoadedSeedling(Seedling plantedSeedling)
	{
		seedlingSpawnPoint.UnregisterMovable();
		currentSeedling = plantedSeedling;
		if (!currentSeedling.IsNull())
		{
			currentSeedling.DisableColliders();
		}
		currentState = PlantPotStates.Placed;
		// Moves the loaded seedling onto the spawn point through ActionsManager, whereas
		// PlaceSeedling takes it from the player's hands.
		Singleton<ActionsManager>.Me.Move(plantedSeedling, seedlingSpawnPoint, null, null, -1f);
	}

	public void Clear()
	{
		if (currentSeedling != null)
		{
			currentSeedling.SetOwner(null);
		}
		currentSeedling = null;
		currentState = PlantPotStates.Empty;
		// Writes the field directly, so OnChanceToSpawnMonsterChange is not raised on reset.
		currentChanceToSpawnMonster = defaultChanceToSpawnMonster;
		CropCountMultiplier = 1f;
		plantPotBoosters.ResetBoosters();
		this.OnDirtCoverReset?.Invoke();
	}

	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		base.OnHover(over, beforeClick);
		if (over)
		{
			shouldDisplayOnHover = true;
			Game.Coroutines.StartCoroutine(DisplayOnHover(0f));
		}
		else
		{
			shouldDisplayOnHover = false;
		}
	}

	protected override void sendInfoToHoverWindow()
	{
		GUIKitchen.Me.hoverWindow.Show(this);
	}

	private void ReplaceSeedlingWithRandomType()
	{
		// At least two configured seedling ids are needed so that a different one can be drawn.
		if (Game.Configurations.Shelter.Farm.SeedlingIds.Count < 2)
		{
			Debug.LogError("Missing seedlings configuration, cancelling B17 booster effect.");
			return;
		}
		int seedlingId;
		// Redraws until the id differs from the current seedling's id.
		while (true)
		{
			seedlingId = Game.Configurations.Shelter.Farm.SeedlingIds.RandomElement();
			if (seedlingId != currentSeedling.id)
			{
				break;
			}
		}
		// If spawning fails, the old seedling is kept.
		if (!(Game.KitchenServices.ObjectsFactory.CreateDummy(seedlingId, seedlingSpawnPoint, false, false) is Seedling seedling))
		{
			Debug.LogError("Failed to spawn new seedling, cancelling B17 booster effect.");
			return;
		}
		// The old seedling is released and destroyed only after its replacement exists.
		currentSeedling.SetOwner(null);
		UnityEngine.Object.Destroy(currentSeedling.gameObject);
		currentSeedling = seedling;
		seedling.SetOwner(this);
	}
}
