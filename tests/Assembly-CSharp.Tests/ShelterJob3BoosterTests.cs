using System.Collections.Generic;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob3BoosterTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child.AddComponent<T>();
	}

	[Fact]
	public void TheC60BoosterGrowsAPlantedSeedlingInItsShippedCookingTimeAndTurnsItIntoAMonsterIfNotTakenOut()
	{
		ShelterKitchen.Start();
		var seedlingObject = new GameObject("Seedling");
		seedlingObject.SetActive(false);
		Seedling seedling = seedlingObject.AddComponent<Seedling>();
		ShelterKitchen.Set(seedling, "seedlingGrowing", Child<SeedlingGrowing>(seedlingObject, "Growing"));
		ShelterKitchen.Set(seedling, "seedlingGrown", Child<SeedlingGrown>(seedlingObject, "Grown"));
		ShelterKitchen.Set(seedling, "monster", Child<SeedlingMonster>(seedlingObject, "Monster"));
		seedlingObject.SetActive(true);
		var potObject = new GameObject("Pot");
		potObject.SetActive(false);
		PlantPot pot = potObject.AddComponent<PlantPot>();
		PlantPotBoosters boosters = potObject.AddComponent<PlantPotBoosters>();
		ShelterKitchen.Set(pot, "plantPotContainer", Child<PlantPotContainer>(potObject, "Soil"));
		ShelterKitchen.Set(pot, "plantPotBoosters", boosters);
		potObject.SetActive(true);
		// A seedling set in the pot and covered with dirt.
		ShelterKitchen.Set(pot, "currentSeedling", seedling);
		ShelterKitchen.Set(pot, "currentState", PlantPot.PlantPotStates.Planted);
		seedling.SetOwner(pot);

		float appliedAt = Time.time;
		boosters.ApplyBooster(Booster.Types.C60);

		Assert.True(boosters.CookingViaBooster);
		Assert.False(boosters.CanApplyBooster(Booster.Types.Y3));
		Assert.True(EngineLoop.StepUntil(() => seedling.CurrentState == Seedling.SeedlingState.Grown, 9000));
		float grownAt = Time.time;
		Assert.True(EngineLoop.StepUntil(() => seedling.CurrentState == Seedling.SeedlingState.Monster, 9000));

		Assert.InRange(grownAt - appliedAt, 119.9f, 120.2f);
		Assert.InRange(Time.time - grownAt, 29.9f, 30.2f);
		Assert.False(boosters.CookingViaBooster);
		Assert.Equal(new[] { Booster.Types.C60 }, boosters.ActiveBoosters);
	}
}
