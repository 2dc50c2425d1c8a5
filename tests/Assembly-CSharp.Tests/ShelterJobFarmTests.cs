using System.Collections.Generic;
using System.Linq;
using Parcel;
using Shelter;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJobFarmTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void WaterBoughtFromTheCaravanWatersAPotByClickAndTheSeedlingCoveredThereGrowsOverTwoDaysAndIsHarvested()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		PlantPot pot = shelter.Farm.PlantPots.First();
		var door = ShelterKitchen.ParcelChute().GetComponent<CS.InteractableDoor.InteractableDoorController>();
		// Two bottles of water from the caravan come in a box at the door; the player puts it down.
		shelter.Trade.AddBoughtItem(Game.Configurations.Common.Prices.GetPriceData(4007, AssetBundleType.PRODUCTS), 2);
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();
		shelter.ShelterTimeManager.UpdateDayTime(parcel.DeliveryDuration + 1f);
		EngineLoop.Step(2);
		door.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ParcelBox, 600));
		var box = (ParcelBox)Player.Me.ActiveMovable;
		ActionsManager.Me.Throw(box);
		EngineLoop.Step();
		// The seedling in the player's hand is set in the pot.
		var seedling = (Seedling)Game.KitchenServices.ObjectsFactory.CreateDummy(4101, Player.Me.MainSpawnPoint, false, false);
		ShelterKitchen.Click(pot);
		Assert.Equal(PlantPot.PlantPotStates.Placed, pot.CurrentState);
		Assert.False(pot.CanPlantSeedling);

		// A bottle taken out of the box waters the pot: clicked, the bottle is held over it and pours while the click is held.
		box.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is InfiniteFluidProduct held && !held.IsMoving, 300));
		var water = (InfiniteFluidProduct)Player.Me.ActiveMovable;
		Assert.Equal(4007, water.ID);
		ShelterKitchen.WaterAndCover(pot);
		Assert.Equal(100f, pot.PlantPotContainer.CurrentIngredients[4007]);
		Assert.True(water.stats.quantity <= water.group.stats.quantity - 100f);

		shelter.Farm.OnNewDay();
		Assert.Equal(Seedling.SeedlingState.FirstDayGrown, seedling.CurrentState);
		Assert.False(pot.IsWatered);
		shelter.Farm.OnNewDay();
		Assert.Equal(Seedling.SeedlingState.Grown, seedling.CurrentState);
		shelter.LimitedProductManager.TryGetProductCount(4001, out int potatoes);
		ShelterKitchen.Click(pot);

		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4001, out int harvested));
		Assert.Equal(potatoes + 5, harvested);
		Assert.Equal(PlantPot.PlantPotStates.Empty, pot.CurrentState);
		Assert.Empty(errors.All);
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
		Assert.Equal(80f, pot.CurrentIngredients[7]);

		pot.Empty();
		Assert.False(pot.IsFull);
		Assert.Empty(pot.CurrentIngredients);
	}
}
