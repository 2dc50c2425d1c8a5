/*
 * Checks how the shelter's mutant spawners grow populations at day end and bring back spawned
 * mutants from a save. Both tests work on the ShelterMutantSpawnersManager and
 * ShelterMutantsManager singletons after ShelterKitchen.Start. Unlock state is loaded before any
 * day ends, since growth depends on it. Each day end is waited out by stepping the engine until
 * the next-day coroutine finishes, up to 6000 frames.
 */
using Shelter;
using Shelter.Mutants;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob3MutantsTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void AtDayEndUnlockedPopulationsGrowThroughYellowToGreenAndLockedOnesStay()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		ShelterMutantSpawnersManager spawners = ShelterMutantSpawnersManager.Me;
		// Rat and armadillo are unlocked and the vulture is locked; only unlocked populations
		// grow.
		ShelterMutantsManager.Me.LoadSavedData(new System.Collections.Generic.Dictionary<MutantType, bool>
		{
			{ MutantType.MutatedRat, true },
			{ MutantType.MutatedArmadillo, true },
			{ MutantType.MutatedVulture, false }
		});
		spawners.SetMutantPopulation(MutantType.MutatedArmadillo, 2);
		int increased = 0;
		spawners.MutantsPopulationIncreased += () => increased++;
		void EndDay()
		{
			shelter.DayFlow.EndDay();
			Assert.True(EngineLoop.StepUntil(() => !shelter.DayFlow.DuringNextDayCoroutine, 6000));
		}

		// The rat starts at 7 and the armadillo at the 2 set above. One day end takes them to 8
		// and 4 while the locked vulture stays at 7. The event fires once for the day, not once
		// per population.
		Assert.Equal(7, spawners.GetMutantPopulation(MutantType.MutatedRat));
		EndDay();

		Assert.Equal(8, spawners.GetMutantPopulation(MutantType.MutatedRat));
		Assert.Equal(4, spawners.GetMutantPopulation(MutantType.MutatedArmadillo));
		Assert.Equal(7, spawners.GetMutantPopulation(MutantType.MutatedVulture));
		Assert.Equal(1, increased);

		EndDay();

		// Within two of the Green bottom the population jumps to it.
		Assert.Equal(10, spawners.GetMutantPopulation(MutantType.MutatedRat));
		// The second day end takes the armadillo from 4 to 5.
		Assert.Equal(5, spawners.GetMutantPopulation(MutantType.MutatedArmadillo));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASaveLoadedWhileRatsHoldEveryGroundPointStillBringsBackItsVulture()
	{
		using var errors = new LoggedErrors();
		ShelterKitchen.Start();
		ShelterMutantSpawnersManager spawners = ShelterMutantSpawnersManager.Me;
		// Past the first spawn attempt, by which the spawner knows the scene's spawn points.
		float start = Time.time;
		Assert.True(EngineLoop.StepUntil(() => Time.time - start > 61f, 2 * Program.MaxFrames));
		// Rats fill every free ground point, so no ground point is left open when the save is
		// loaded.
		foreach (MutantSpawnPoint point in Object.FindObjectsOfType<MutantSpawnPoint>())
		{
			if (!point.forFlyingMutants && !point.IsOccupied)
			{
				spawners.SpawnMutant(point, MutantType.MutatedRat);
			}
		}
		var save = new ShelterMutantSpawnersManagerSave();
		save.mutantsSpawnedSerializablePairs.Add(new ShelterMutantSpawnersManagerSave.MutantTypeAmountSerializablePair(MutantType.MutatedRat, 1));
		save.mutantsSpawnedSerializablePairs.Add(new ShelterMutantSpawnersManagerSave.MutantTypeAmountSerializablePair(MutantType.MutatedVulture, 1));
		save.mutantsPopulationsSerializablePairs.Add(new ShelterMutantSpawnersManagerSave.MutantTypeAmountSerializablePair(MutantType.MutatedVulture, 7));

		save.AfterLoad();
		// A plain 300-frame wait: the condition is never true.
		EngineLoop.StepUntil(() => false, 300);

		// The vulture from the save is spawned again although every ground point is held by rats.
		Assert.Equal(1, spawners.MutantsSpawned[MutantType.MutatedVulture]);
		Assert.Empty(errors.All);
	}
}
