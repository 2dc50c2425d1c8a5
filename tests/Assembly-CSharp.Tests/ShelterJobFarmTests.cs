using System.Collections.Generic;
using System.Reflection;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJobFarmTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	private static void Click(PlantPot pot, string action)
	{
		typeof(PlantPot).GetMethod(action, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pot, null);
	}

	[Fact]
	public void ASeedlingPlacedInAPotWateredAndCoveredGrowsOverTwoDaysAndIsHarvested()
	{
		ShelterService shelter = ShelterKitchen.Start();
		PlantPot pot = Object.FindObjectOfType<PlantPot>();
		// The seedling in the player's hand.
		var seedling = (Seedling)Game.KitchenServices.ObjectsFactory.CreateDummy(4101, Player.Me.MainSpawnPoint, false, false);

		Click(pot, "PlaceSeedling");
		Assert.Equal(PlantPot.PlantPotStates.Placed, pot.CurrentState);
		Assert.False(pot.CanPlantSeedling);
		pot.PlantPotContainer.AddIngredientsQuantity(new Dictionary<int, float> { { 4007, 100f } });
		Assert.True(pot.IsWatered);
		Click(pot, "PlantSeedling");
		Assert.True(pot.IsBuried);

		shelter.Farm.OnNewDay();
		Assert.Equal(Seedling.SeedlingState.FirstDayGrown, seedling.CurrentState);
		Assert.False(pot.IsWatered);
		shelter.Farm.OnNewDay();
		Assert.Equal(Seedling.SeedlingState.Grown, seedling.CurrentState);
		shelter.LimitedProductManager.TryGetProductCount(4001, out int potatoes);
		pot.HarvestSeedling();

		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4001, out int harvested));
		Assert.Equal(potatoes + 5, harvested);
		Assert.Equal(PlantPot.PlantPotStates.Empty, pot.CurrentState);
	}

	[Fact]
	public void WateringFillsThePotUpToItsCapacityAndEmptyingDrainsIt()
	{
		EngineLoop.Reset();
		PlantPotContainer pot = new GameObject("pot").AddComponent<PlantPotContainer>();
		int fullCount = 0;
		pot.OnFull += () => fullCount++;

		pot.AddIngredientsQuantity(new Dictionary<int, float> { { 7, 40f }, { 8, 20f } });
		Assert.False(pot.IsFull);

		pot.AddIngredientsQuantity(new Dictionary<int, float> { { 7, 50f } });
		pot.AddIngredientsQuantity(new Dictionary<int, float> { { 7, 50f } });

		Assert.True(pot.IsFull);
		Assert.Equal(1, fullCount);
		Assert.Equal(100f, pot.CurrentQuantityUnits);
		Assert.Equal(90f, pot.CurrentIngredients[7]);

		pot.Empty();
		Assert.False(pot.IsFull);
		Assert.Empty(pot.CurrentIngredients);
	}
}
