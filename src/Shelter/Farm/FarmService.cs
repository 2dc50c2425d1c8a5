/*
 * Keeps the farm's registry of plant pots and its single booster spawner, and saves and restores
 * them. Pots register themselves from Awake, and each normal day start is passed to every
 * registered pot's OnNewDay. Saving copies booster counts per booster type and each pot's water,
 * burial, boosters and cooking progress into FarmServiceSave. Loading goes from AfterLoad to
 * ApplySave, which waits briefly, re-adds the boosters and reattaches scene seedlings to pots by
 * matching owner ID. Pot harvests and booster pickups are passed on to subscribers through events.
 */
namespace Shelter.Farm;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Initialization;
using UnityEngine;
using LanleTix;

public class FarmService : IInitializable, ISaveable
{
	public class FarmServiceSave : ISavePack
	{
		[Serializable]
		public class BoosterSpawnerDataCell
		{
			public Booster.Types type;

			public int count;
		}

		[Serializable]
		public class PlantPotDataCell
		{
			public int id;

			public bool isWatered;

			public bool isBuried;

			public List<Booster.Types> usedBoosters;

			/// <summary>
			/// Defaults to -1, so a cell built without a progress value carries -1 rather than 0.
			/// </summary>
			public float cookingProgress = -1f;
		}

		public List<BoosterSpawnerDataCell> boosterSpawnerDataCells = new List<BoosterSpawnerDataCell>();

		public List<PlantPotDataCell> plantPotsDataCells = new List<PlantPotDataCell>();

		public FarmServiceSave Set(FarmService farmService)
		{
			// The lists are rebuilt rather than appended to, so calling Set again on the same pack
			// replaces the earlier snapshot.
			boosterSpawnerDataCells = new List<BoosterSpawnerDataCell>();
			// Writes one cell for every enum value, including types with a zero count, because
			// GetBoosterCount returns 0 for types missing from the spawner's dictionary.
			foreach (Booster.Types boosterType in Enum.GetValues(typeof(Booster.Types)))
			{
				int boosterCount = farmService.GetBoosterCount(boosterType);
				BoosterSpawnerDataCell boosterSpawnerDataCell = new BoosterSpawnerDataCell
				{
					type = boosterType,
					count = boosterCount
				};
				boosterSpawnerDataCells.Add(boosterSpawnerDataCell);
			}
			plantPotsDataCells = new List<PlantPotDataCell>();
			foreach (PlantPot plantPot in farmService.PlantPots)
			{
				PlantPotDataCell plantPotDataCell = new PlantPotDataCell
				{
					id = plantPot.ID,
					isWatered = plantPot.IsWatered,
					isBuried = plantPot.IsBuried,
					usedBoosters = plantPot.PlantPotBoosters.ActiveBoosters.ToList(),
					cookingProgress = plantPot.PlantPotBoosters.CookingProgress
				};
				plantPotsDataCells.Add(plantPotDataCell);
			}
			return this;
		}

		public void AfterLoad()
		{
			// A nested class may reach the private ApplySave; the restore itself runs later in a
			// coroutine.
			Game.CurrentShelterGameService.Farm.ApplySave(boosterSpawnerDataCells, plantPotsDataCells);
		}

		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			// No binary payload: returns false with a sentinel id.
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}

		public void BeforeSave()
		{
		}
	}

	private const float LOADING_DATA_DELAY = 0.1f;

	private List<PlantPot> plantPots = new List<PlantPot>();

	private BoosterSpawner boosterSpawner;

	public IReadOnlyList<PlantPot> PlantPots => plantPots;

	public bool Initialized { get; private set; }

	public event Action<PlantPot> PotContentHarvested;

	public event Action BoosterPicked;

	public void Initialize(Action initialized)
	{
		// The guard makes repeated calls no-ops, so the day handler and save registration are
		// added once; the callback is not invoked on those repeat calls.
		if (!Initialized)
		{
			Game.Services.CurrentGameService.Time.OnNormalDayStart += OnNewDay;
			Game.SaveLoadManager.RegisterToSave(this);
			Initialized = true;
			initialized?.Invoke();
		}
	}

	public void Deinitialize()
	{
		Game.Services.CurrentGameService.Time.OnNormalDayStart -= OnNewDay;
		Game.SaveLoadManager.UnregisterFromSave(this);
		// The pot list and spawner are dropped, so pots and the spawner must register again before
		// the service is used after re-initialising.
		plantPots.Clear();
		boosterSpawner = null;
		Initialized = false;
	}

	public void RegisterPlantPot(PlantPot plantPot)
	{
		// Duplicate registrations are ignored.
		if (!plantPots.Contains(plantPot))
		{
			plantPots.Add(plantPot);
		}
	}

	public void RegisterBoosterSpawner(BoosterSpawner boosterSpawner)
	{
		// Replaces any previously registered spawner; only one is tracked.
		this.boosterSpawner = boosterSpawner;
	}

	public void NotifySeedlingHarvested(PlantPot plantPot)
	{
		this.PotContentHarvested?.Invoke(plantPot);
	}

	public void NotifyBoosterPicked()
	{
		this.BoosterPicked?.Invoke();
	}

	public void OnNewDay()
	{
		foreach (PlantPot plantPot in plantPots)
		{
			plantPot.OnNewDay();
		}
	}

	public void AddBooster(Booster.Types boosterType, int value)
	{
		// Waits on the predicate until a spawner has been registered, then adds to it.
		Game.Coroutines.StartWaitForPredicate(() => boosterSpawner != null, delegate
		{
			boosterSpawner.Add(boosterType, value);
		}, 1f);
	}

	public int GetBoosterCount(Booster.Types boosterType)
	{
		// A type missing from the dictionary leaves value at its default of 0 through TryGetValue,
		// so it reports zero.
		boosterSpawner.BoostersCount.TryGetValue(boosterType, out var value);
		return value;
	}

	public Booster.Types GetBoosterType(PricesConfigurationData.PriceData priceData)
	{
		// Maps a price entry to a booster type by treating its Id as a booster prefab id.
		return boosterSpawner.GetBoosterTypeByPrefabId(priceData.Id);
	}

	private void ApplySave(List<FarmServiceSave.BoosterSpawnerDataCell> boostersDataCells, List<FarmServiceSave.PlantPotDataCell> plantPotsCells)
	{
		Game.Coroutines.StartCoroutine(DelayLoadingData(boostersDataCells, plantPotsCells));
	}

	public void UnlockBoosters()
	{
		Booster.Types[] boosterTypes = (Booster.Types[])Enum.GetValues(typeof(Booster.Types));
		foreach (Booster.Types boosterType in boosterTypes)
		{
			// Calls Add with 999 for every booster type.
			boosterSpawner.Add(boosterType, 999);
		}
	}

	private IEnumerator DelayLoadingData(List<FarmServiceSave.BoosterSpawnerDataCell> boostersDataCells, List<FarmServiceSave.PlantPotDataCell> plantPotsCells)
	{
		// Waits 0.1 s before restoring; a pot that has not registered by then is not restored.
		yield return new WaitForSeconds(0.1f);
		foreach (FarmServiceSave.BoosterSpawnerDataCell boosterDataCell in boostersDataCells)
		{
			AddBooster(boosterDataCell.type, boosterDataCell.count);
		}
		// Scene seedlings are gathered once and matched to pots by OwnerID, because a save cell
		// holds only the pot ID.
		List<Seedling> seedlings = UnityEngine.Object.FindObjectsOfType<Seedling>().ToList();
		foreach (PlantPot plantPot in plantPots)
		{
			FarmServiceSave.PlantPotDataCell plantPotDataCell = plantPotsCells.FirstOrDefault((FarmServiceSave.PlantPotDataCell x) => x.id == plantPot.ID);
			// A pot without a saved cell keeps its current state.
			if (plantPotDataCell == null)
			{
				continue;
			}
			Seedling plantedSeedling = seedlings.FirstOrDefault((Seedling x) => x.OwnerID == plantPot.ID);
			if (plantedSeedling != null)
			{
				// Ownership is set before the pot applies its cell; a pot with no matching
				// seedling passes null.
				plantedSeedling.SetOwner(plantPot);
			}
			plantPot.ApplySave(plantPotDataCell, plantedSeedling);
		}
	}

	public bool SaveInDefaultSave { get; }

	public int SavePriority { get; }

	public ISavePack SaveYourself()
	{
		// Each save builds a fresh pack from the live state.
		return new FarmServiceSave().Set(this);
	}
}
