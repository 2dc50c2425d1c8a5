using System.Collections.Generic;
using System.Reflection;
using Configuration;
using Shelter;
using Shelter.Mutants;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob3MutantsTests
{
	private static ShelterMutantsConfigurationNode.PopulationThresholdInfo Threshold(ShelterMutantSpawnersManager.PopulationThreshold type, int bottom)
	{
		return new ShelterMutantsConfigurationNode.PopulationThresholdInfo { thresholdType = type, bottomThreshold = bottom };
	}

	[Fact]
	public void AtDayEndUnlockedPopulationsRecoverFromRedAndGrowThroughYellowToGreen()
	{
		ShelterService shelter = ShelterJobGame.Start();
		ShelterMutantsConfiguration config = Game.Configurations.Shelter.Mutants;
		PizzaWorld.Set(config, "MutantTypes", new List<ShelterMutantsConfigurationNode.MutantPrefab>
		{
			new ShelterMutantsConfigurationNode.MutantPrefab { mutantType = MutantType.MutatedRat },
			new ShelterMutantsConfigurationNode.MutantPrefab { mutantType = MutantType.MutatedArmadillo },
			new ShelterMutantsConfigurationNode.MutantPrefab { mutantType = MutantType.MutatedVulture }
		});
		PizzaWorld.Set(config, "StartingMutantsPopulationNumber", 7);
		PizzaWorld.Set(config, "MaxMutantsPopulationNumber", 20);
		// No timed spawn comes during the test.
		PizzaWorld.Set(config, "TimeBetweenSpawnAttempts", 100000f);
		PizzaWorld.Set(config, "PopulationThresholdInfos", new List<ShelterMutantsConfigurationNode.PopulationThresholdInfo>
		{
			Threshold(ShelterMutantSpawnersManager.PopulationThreshold.Black, 0),
			Threshold(ShelterMutantSpawnersManager.PopulationThreshold.Red, 1),
			Threshold(ShelterMutantSpawnersManager.PopulationThreshold.Yellow, 4),
			Threshold(ShelterMutantSpawnersManager.PopulationThreshold.Green, 10)
		});
		new GameObject("RecipesManager").AddComponent<RecipesManager>();
		ShelterMutantSpawnersManager spawners = new GameObject("Spawners").AddComponent<ShelterMutantSpawnersManager>();
		ShelterMutantsManager mutants = new GameObject("Mutants").AddComponent<ShelterMutantsManager>();
		mutants.LoadSavedData(new Dictionary<MutantType, bool>
		{
			{ MutantType.MutatedRat, true },
			{ MutantType.MutatedArmadillo, true },
			{ MutantType.MutatedVulture, false }
		});
		spawners.SetMutantPopulation(MutantType.MutatedArmadillo, 2);
		int increased = 0;
		spawners.MutantsPopulationIncreased += () => increased++;
		MethodInfo endDay = typeof(DayFlowManager).GetMethod("OnDayEnded", BindingFlags.Instance | BindingFlags.NonPublic);

		Assert.False(shelter.Tutorial.IsActive);
		endDay.Invoke(shelter.ShelterDayFlowManager, null);

		Assert.Equal(8, spawners.GetMutantPopulation(MutantType.MutatedRat));
		Assert.Equal(4, spawners.GetMutantPopulation(MutantType.MutatedArmadillo));
		Assert.Equal(7, spawners.GetMutantPopulation(MutantType.MutatedVulture));
		Assert.Equal(1, increased);

		endDay.Invoke(shelter.ShelterDayFlowManager, null);

		// Within two of the Green bottom the population jumps to it.
		Assert.Equal(10, spawners.GetMutantPopulation(MutantType.MutatedRat));
		Assert.Equal(5, spawners.GetMutantPopulation(MutantType.MutatedArmadillo));

		endDay.Invoke(shelter.ShelterDayFlowManager, null);

		Assert.Equal(11, spawners.GetMutantPopulation(MutantType.MutatedRat));
		Assert.Equal(3, increased);
	}
}
