using System.Collections.Generic;
using Shelter.Farm;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShelterJobFarmTests
{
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
