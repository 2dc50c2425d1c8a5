using System.Linq;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJob3BoosterTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheC60BoosterGrowsAPlantedSeedlingInItsShippedCookingTimeAndTurnsItIntoAMonsterIfNotTakenOut()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		PlantPot pot = shelter.Farm.PlantPots.First();
		PlantPotBoosters boosters = pot.PlantPotBoosters;
		Seedling seedling = ShelterKitchen.PlantSeedling(pot);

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
		Assert.Empty(errors.All);
	}
}
