using System.Collections.Generic;
using Pizza;
using Pizza.Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Pizza2CutterTests
{
	private const int Pepperoni = 40;
	private const int SlicedPepperoni = 41;

	[Fact]
	public void TheCutterTakesOneSlicableProductUpToThreeBemarsOfItAndForgetsItWhenEmptied()
	{
		PizzaWorld.Start();
		new GameObject("GameManager").AddComponent<GameManager>();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Pizza);
		var definition = JsonUtility.FromJson<SlicedProductDefinition>("{\"productID\":" + Pepperoni +
			",\"slicedProductData\":[{\"productType\":0,\"productID\":" + SlicedPepperoni + ",\"bemarMaximumGramsWeight\":500}]}");
		PizzaWorld.Set(Game.Configurations.Pizza.SlicedProducts, "SlicedProductsCollection", new List<SlicedProductDefinition> { definition });
		CutterMachine cutter = new GameObject("Cutter").AddComponent<CutterMachine>();
		PizzaWorld.Set(cutter, "bemarSpawnPoint", new GameObject("BemarSpot").AddComponent<SpawnPoint>());
		var set = new List<int>();
		cutter.ProductSet += (machine, id) => set.Add(id);

		Assert.False(cutter.CanAddProduct(PizzaWorld.Basil, 10f, out PizzaMachineProductAddResult unsliceable));
		cutter.AddProduct(Pepperoni, 1000f);
		cutter.AddProduct(Pepperoni, 400f);
		cutter.AddProduct(Pepperoni, 200f);
		bool otherProduct = cutter.CanAddProduct(PizzaWorld.Mozzarella, 50f, out PizzaMachineProductAddResult otherResult);

		Assert.Equal(PizzaMachineProductAddResult.ProductNotValid, unsliceable);
		Assert.Equal(new[] { Pepperoni }, set);
		Assert.Equal(Pepperoni, cutter.CurrentProductID);
		Assert.Equal(1500f, cutter.MaximumGramsWeight);
		Assert.Equal(1400f, cutter.CurrentProductGramsWeight);
		Assert.False(otherProduct);
		Assert.Equal(PizzaMachineProductAddResult.ProductNotValid, otherResult);
		Assert.False(cutter.CanAddProduct(Pepperoni, 200f, out PizzaMachineProductAddResult heavy));
		Assert.Equal(PizzaMachineProductAddResult.WrongMass, heavy);
		Assert.False(cutter.CanCut(out PizzaMachineError error));
		Assert.Equal(PizzaMachineError.NoBemar, error);

		cutter.EmptyContent();

		Assert.True(cutter.IsEmpty);
		Assert.Equal(0f, cutter.CurrentProductGramsWeight);
		Assert.True(cutter.CanAddProduct(Pepperoni, 2000f));
	}
}
