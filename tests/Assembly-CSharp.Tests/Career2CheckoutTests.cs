using System.Collections.Generic;
using System.Linq;
using Recipes;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class Career2CheckoutTests
{
	private const int ChickenWithTomato = 1;
	private const int SaltedBoiledPotatoes = 2;
	private const int Tomato = 1;
	private const int ChickenBreast = 3;
	private const int Plate = 100;
	private const int FryingPan = 101;

	// A part of a shipped product, made as a bought product makes it (Product.CreateCoroutine).
	private static ProductPart Part(int id)
	{
		ProductGroup group = ProductsManager.Me.GetProductGroup(id);
		ProductPart part = Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, id.ToString())).GetComponent<ProductPart>();
		part.stats = group.stats.CloneToPartStats(id, group.type, group.stats.quantity);
		return part;
	}

	private static Container Utensil(int id)
	{
		return Game.KitchenServices.ObjectsFactory.CreateContainer(id, Vector3.zero, Vector3.one, Quaternion.identity);
	}

	// Put down in the container: its contents trigger attaches what lands at its spawn point.
	private static void Put(Container container, ProductPart part)
	{
		container.MainSpawnPoint.RegisterMovable(part);
		Assert.True(container.MovableAttached(part));
	}

	private static Recipe Order(int id)
	{
		return RecipesManager.Me.StartRecipe(RecipesManager.Me.GetRecipeTemplate(id), -1, false);
	}

	[Fact]
	public void AFriedAndACutProductServedOnAPlateArePaidAtTheRecipesPriceWithScoreFameAndExperience()
	{
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		Recipe order = Order(ChickenWithTomato);
		order.currentTime = 60f;
		Container plate = Utensil(Plate);

		// The chicken breast is fried in the pan until it is done through.
		Container pan = Utensil(FryingPan);
		ProductPart chicken = Part(ChickenBreast);
		Put(pan, chicken);
		for (int i = 0; i < 200 && chicken.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) < 100f; i++)
		{
			chicken.GainHeat(1000f, GoodnesType.ThermalFrying, false);
		}
		chicken.stats.temperature = 60f;
		Put(plate, chicken);

		// The tomato is cut in four slices of about 30 g.
		ProductPart tomato = Part(Tomato);
		EngineLoop.Step(2);
		var slices = new List<ProductPart>();
		List<ProductPart> halves = tomato.KnifeCut(tomato.Sliceable.GetPlaneInLocalSpace(tomato.transform.position, Vector3.right));
		EngineLoop.Step(2);
		foreach (ProductPart half in halves)
		{
			slices.AddRange(half.KnifeCut(half.Sliceable.GetPlaneInLocalSpace(half.transform.TransformPoint(half.GetComponent<MeshFilter>().sharedMesh.bounds.center), Vector3.right)));
		}
		Assert.Equal(4, slices.Count);
		slices.ForEach(s => Put(plate, s));

		float cash = stats.Cash;
		int fame = stats.fame;
		RecipeScoreData score = RecipesManager.Me.EndRecipe(order, false, plate);
		score.Process();

		Assert.Empty(score.mistakes.unwantedProductsIDs);
		Assert.True(score.stars >= 7);
		Assert.Equal(40f, score.dishIncome);
		Assert.Equal(stats.GetRecipeTip(40f, score.stars, null, Constants.Me.GetFameLevelInfo(0)), score.tip);
		Assert.Equal(cash + 40f + score.tip + score.containerCost, stats.Cash);
		Assert.Equal(fame + stats.GetFameDelta(order, score.stars), stats.fame);
		Assert.True(stats.fame > fame);
		RecipeHistory history = stats.recipesHistory.Last();
		Assert.Equal(ChickenWithTomato, history.ID);
		// Two stars or more earn the recipe's experience (4), counted into the day's experience.
		Assert.Equal(4, history.expDelta);
		Assert.DoesNotContain(order, RecipesManager.Me.currentRecipes);
	}

	[Fact]
	public void AFailedOrderEarnsNothingAndLosesTheMostFame()
	{
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		stats.fame = 100;
		float cash = stats.Cash;
		Recipe order = Order(SaltedBoiledPotatoes);

		RecipeScoreData score = RecipesManager.Me.EndRecipe(order, true);
		score.Process();

		Assert.Equal(0, score.stars);
		Assert.Equal(0f, score.profit);
		Assert.Equal(cash, stats.Cash);
		// fameAdd[0] of fame level 0 is -5, times the recipe's base fame gain of 8.
		Assert.Equal(60, stats.fame);
		Assert.True(stats.recipesHistory.Last().failed);
	}
}
