/*
 * Acts as a cooking-school task setup element that spawns one mutant per configured entry. Each
 * mutant appears at the mutant spawn point closest to that entry's transform, and the spawned
 * mutants are kept in a list. When the component is disabled, every mutant in the list is set
 * frightened, and the list is emptied on the next enable.
 */
namespace Shelter.Tutorial
{
	using System.Collections.Generic;
	using CS.CookingSchool;

	using Shelter.Mutants;

	using UnityEngine;

	using Random = UnityEngine.Random;

	public class CSTSShelterSpawnMutants : MonoBehaviour, ICookSchoolTaskSetupElement
	{
		[SerializeField]
		private List<MutantSpawnData> mutantSpawnDataCollection;

		private List<Mutant> spawnedMutants;

		private void Awake()
		{
			// Created in Awake because OnEnable, which runs after it, clears this list.
			this.spawnedMutants = new List<Mutant>();
		}

		private void OnEnable()
		{
			this.spawnedMutants.Clear();
		}

		public void Apply()
		{
			foreach (MutantSpawnData spawnData in this.mutantSpawnDataCollection)
			{
				var spawnPoint =
					LanleTix.TemporalSingleton<ShelterMutantsManager>.Me.GetClosestSpawnPoint(
						spawnData.MutantSpawnPoint.position, false);

				var mutant = LanleTix.TemporalSingleton<ShelterMutantSpawnersManager>.Me.SpawnMutant(spawnPoint,
					spawnData.MutantType);

				// Rifle events on the new mutant are deinitialized one frame after spawning, not
				// immediately.
				Game.Coroutines.StartWaitForNextFrame(mutant.DeinitializeRifleEvents);

				this.spawnedMutants.Add(mutant);
			}
		}

		private void OnDisable()
		{
			// The list is not cleared here; OnEnable clears it, so each mutant is frightened once
			// per disable.
			foreach (Mutant mutant in this.spawnedMutants)
			{
				mutant.SetFrightened();
			}
		}

		[System.Serializable]
		internal struct MutantSpawnData
		{
			public MutantType MutantType => this.mutantType;
			public Transform MutantSpawnPoint => this.mutantSpawnPoint;

			[SerializeField]
			private MutantType mutantType;

			[SerializeField]
			private Transform mutantSpawnPoint;
		}
	}
}
