/*
 * Checks a bare cutter machine's rules for what it will take: it refuses a product it cannot
 * slice, holds one product only up to a weight limit, reports that it has no bemar, and forgets
 * its product once emptied. Any error logged during the test fails it.
 */
using System.Collections.Generic;
using Pizza;
using Pizza.Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Pizza2CutterTests : System.IDisposable
{
	public void Dispose()
	{
		// Every test in the shared Engine collection resets the gaming platform state here, so the
		// next test starts fresh.
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheCutterTakesOneSlicableProductUpToThreeBemarsOfItAndForgetsItWhenEmptied()
	{
		using var errors = new LoggedErrors();
		PizzaWorld.Start();
		CutterMachine cutter = new GameObject("Cutter").AddComponent<CutterMachine>();
		// The bemar spot is set but no bemar is placed in it, which is why the CanCut check below
		// reports NoBemar.
		PizzaWorld.Set(cutter, "bemarSpawnPoint", new GameObject("BemarSpot").AddComponent<SpawnPoint>());
		var set = new List<int>();
		// Records each product id the cutter reports as set, so the test can show that the event
		// fires only once for pepperoni.
		cutter.ProductSet += (machine, id) => set.Add(id);

		Assert.False(cutter.CanAddProduct(PizzaWorld.Basil, 10f, out PizzaMachineProductAddResult unsliceable));
		cutter.AddProduct(PizzaWorld.Pepperoni, 1000f);
		cutter.AddProduct(PizzaWorld.Pepperoni, 400f);
		// This third add would take the load from 1400 to 1600, past the 1500 maximum, so only
		// 1000 + 400 = 1400 stays, as asserted below.
		cutter.AddProduct(PizzaWorld.Pepperoni, 200f);
		bool otherProduct = cutter.CanAddProduct(PizzaWorld.Mozzarella, 50f, out PizzaMachineProductAddResult otherResult);

		Assert.Equal(PizzaMachineProductAddResult.ProductNotValid, unsliceable);
		// The two further pepperoni adds raise no new event: the product is set once.
		Assert.Equal(new[] { PizzaWorld.Pepperoni }, set);
		Assert.Equal(PizzaWorld.Pepperoni, cutter.CurrentProductID);
		Assert.Equal(1500f, cutter.MaximumGramsWeight);
		Assert.Equal(1400f, cutter.CurrentProductGramsWeight);
		Assert.False(otherProduct);
		Assert.Equal(PizzaMachineProductAddResult.ProductNotValid, otherResult);
		// 1400 + 200 = 1600 exceeds 1500, so the same product is refused with WrongMass instead of
		// ProductNotValid.
		Assert.False(cutter.CanAddProduct(PizzaWorld.Pepperoni, 200f, out PizzaMachineProductAddResult heavy));
		Assert.Equal(PizzaMachineProductAddResult.WrongMass, heavy);
		Assert.False(cutter.CanCut(out PizzaMachineError error));
		Assert.Equal(PizzaMachineError.NoBemar, error);

		cutter.EmptyContent();

		Assert.True(cutter.IsEmpty);
		Assert.Equal(0f, cutter.CurrentProductGramsWeight);
		// Once emptied, the cutter accepts 2000 g of pepperoni, more than the 1500 maximum it
		// reported while it held pepperoni.
		Assert.True(cutter.CanAddProduct(PizzaWorld.Pepperoni, 2000f));
		Assert.Empty(errors.All);
	}
}
