/*
 * Save pack for mutant spawner data: the per-type spawned counts and each type's population. Set
 * copies the manager's MutantsSpawned entries, plus a population entry for every MutantType value,
 * into two serializable lists of type and amount pairs. AfterLoad turns both lists back into
 * dictionaries and passes them to ShelterMutantSpawnersManager.Me.LoadSavedData.
 */
namespace Shelter.Mutants;

using System;
using System.Collections.Generic;
using UnityEngine;

public class ShelterMutantSpawnersManagerSave : ISavePack
{
	[Serializable]
	public class MutantTypeAmountSerializablePair
	{
		public MutantType mutantType;

		public int amount;

		public MutantTypeAmountSerializablePair(MutantType mutantType, int amount)
		{
			this.mutantType = mutantType;
			this.amount = amount;
		}
	}

	public List<MutantTypeAmountSerializablePair> mutantsSpawnedSerializablePairs = new List<MutantTypeAmountSerializablePair>();

	public List<MutantTypeAmountSerializablePair> mutantsPopulationsSerializablePairs = new List<MutantTypeAmountSerializablePair>();

	public void BeforeSave()
	{
	}

	public bool BinaryData(out int id, out byte[] data)
	{
		id = int.MinValue;
		data = null;
		// No binary payload: returns false with a sentinel id.
		return false;
	}

	public void DeserializeBinary(Dictionary<int, byte[]> data)
	{
	}

	public void AfterLoad()
	{
		Dictionary<MutantType, int> mutantsSpawned = new Dictionary<MutantType, int>();
		foreach (MutantTypeAmountSerializablePair spawnedPair in mutantsSpawnedSerializablePairs)
		{
			// Dictionary.Add throws on a repeated mutant type, so each list may hold each type at
			// most once.
			mutantsSpawned.Add(spawnedPair.mutantType, spawnedPair.amount);
		}
		Dictionary<MutantType, int> mutantsPopulations = new Dictionary<MutantType, int>();
		foreach (MutantTypeAmountSerializablePair populationPair in mutantsPopulationsSerializablePairs)
		{
			mutantsPopulations.Add(populationPair.mutantType, populationPair.amount);
		}
		ShelterMutantSpawnersManager.Me.LoadSavedData(mutantsSpawned, mutantsPopulations);
	}

	public ISavePack Set(ShelterMutantSpawnersManager mutantSpawnersManager)
	{
		// Appends to the existing lists without clearing them first.
		foreach (KeyValuePair<MutantType, int> spawnedEntry in mutantSpawnersManager.MutantsSpawned)
		{
			MutantTypeAmountSerializablePair spawnedPair = new MutantTypeAmountSerializablePair(spawnedEntry.Key, spawnedEntry.Value);
			mutantsSpawnedSerializablePairs.Add(spawnedPair);
		}
		MutantType[] mutantTypes = (MutantType[])Enum.GetValues(typeof(MutantType));
		// Populations are written for every enum value, so the population list covers each type
		// even when MutantsSpawned has no entry for it.
		foreach (MutantType mutantType in mutantTypes)
		{
			MutantTypeAmountSerializablePair populationPair = new MutantTypeAmountSerializablePair(mutantType, mutantSpawnersManager.GetMutantPopulation(mutantType));
			mutantsPopulationsSerializablePairs.Add(populationPair);
		}
		return this;
	}
}
