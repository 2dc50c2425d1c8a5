using System.Collections.Generic;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob3BoosterTests
{
	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child.AddComponent<T>();
	}

	[Fact]
	public void TheC60BoosterGrowsAPlantedSeedlingInItsCookingTimeAndTurnsItIntoAMonsterIfNotTakenOut()
	{
		ShelterJobGame.Start();
		PizzaWorld.Set(Game.Configurations.Shelter.Farm, "CookingTimeC60", 3f);
		PizzaWorld.Set(Game.Configurations.Shelter.Farm, "TimeToTakeOutC60", 2f);
		var seedlingObject = new GameObject("Seedling");
		seedlingObject.SetActive(false);
		Seedling seedling = seedlingObject.AddComponent<Seedling>();
		PizzaWorld.Set(seedling, "seedlingGrowing", Child<SeedlingGrowing>(seedlingObject, "Growing"));
		PizzaWorld.Set(seedling, "seedlingGrown", Child<SeedlingGrown>(seedlingObject, "Grown"));
		PizzaWorld.Set(seedling, "monster", Child<SeedlingMonster>(seedlingObject, "Monster"));
		seedlingObject.SetActive(true);
		var potObject = new GameObject("Pot");
		potObject.SetActive(false);
		PlantPot pot = potObject.AddComponent<PlantPot>();
		PlantPotBoosters boosters = potObject.AddComponent<PlantPotBoosters>();
		PizzaWorld.Set(pot, "plantPotContainer", Child<PlantPotContainer>(potObject, "Soil"));
		PizzaWorld.Set(pot, "plantPotBoosters", boosters);
		potObject.SetActive(true);
		// A seedling set in the pot and covered with dirt.
		PizzaWorld.Set(pot, "currentSeedling", seedling);
		PizzaWorld.Set(pot, "currentState", PlantPot.PlantPotStates.Planted);
		seedling.SetOwner(pot);

		float appliedAt = Time.time;
		boosters.ApplyBooster(Booster.Types.C60);

		Assert.True(boosters.CookingViaBooster);
		Assert.False(boosters.CanApplyBooster(Booster.Types.Y3));
		Assert.True(EngineLoop.StepUntil(() => seedling.CurrentState == Seedling.SeedlingState.Grown, 600));
		float grownAt = Time.time;
		Assert.True(EngineLoop.StepUntil(() => seedling.CurrentState == Seedling.SeedlingState.Monster, 600));

		Assert.InRange(grownAt - appliedAt, 2.9f, 3.2f);
		Assert.InRange(Time.time - grownAt, 1.9f, 2.2f);
		Assert.False(boosters.CookingViaBooster);
		Assert.Equal(new[] { Booster.Types.C60 }, boosters.ActiveBoosters);
	}
}
