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

	// A shipped product bought into the kitchen gives its part (Product.InstantiateTemplate).
	internal static ProductPart Part(int id, Vector3 position)
	{
		Product product = ProductsManager.Me.CreateProduct(id, new Vector3(5f, 0f, 0f), Vector3.one);
		var part = (ProductPart)product.InstantiateTemplate();
		part.transform.position = position;
		return part;
	}

	internal static Container Utensil(int id, Vector3 position)
	{
		return Game.KitchenServices.ObjectsFactory.CreateContainer(id, position, Vector3.one, Quaternion.identity);
	}

	// Put down over the container: its contents trigger attaches what lands in it.
	internal static void Put(Container container, ProductPart part)
	{
		part.transform.position = new Vector3(-3f, 0f, 0f);
		EngineLoop.Step(2);
		part.transform.position = container.transform.position + new Vector3(0f, 0.04f + part.PhysicsController.myContainsTrigger.bounds.extents.y, 0f);
		Assert.True(EngineLoop.StepUntil(() => container.Parts.Contains(part), 10));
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
		Container plate = Utensil(Plate, new Vector3(1f, 0f, 0f));

		// The chicken breast fries in the pan on a lit burner until it is done through.
		CareerStoveAndFireTests.Flame(Vector3.zero, 0.05f).constHeat = 2000f;
		Container pan = Utensil(FryingPan, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Part(ChickenBreast, new Vector3(2f, 0f, 0f));
		Put(pan, chicken);
		Assert.True(EngineLoop.StepUntil(() => chicken.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying) >= 100f, 2000));
		chicken.stats.temperature = 60f;
		Put(plate, chicken);
		Assert.DoesNotContain(chicken, pan.Parts);

		// The tomato is cut in four slices of about 30 g.
		ProductPart tomato = Part(Tomato, new Vector3(-1f, 0f, 0f));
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
