using System.Collections.Generic;
using System.Linq;
using Recipes;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class Career2CheckoutTests
{
	private const int Soup = 501;
	private const int Pebble = 77;

	// The recipes configuration holds no career recipes here: the kitchen's recipe templates are
	// given the one order the test serves, once the recipes manager has read the configuration.
	private static Recipe Order(PlayerStats stats, float minutesTaken)
	{
		RecipesManager recipes = RecipesManager.Me;
		Assert.True(EngineLoop.StepUntil(() => recipes.Recipes != null, 60));
		var recipe = ScriptableObject.CreateInstance<Recipe>();
		JsonUtility.FromJsonOverwrite("{\"_id\":" + Soup + ",\"profit\":40,\"baseFameGain\":10,\"cookingPointsGained\":4,\"expAddQualityThreshold\":2,\"estimatedTimeOverride\":120}", recipe);
		recipe.recipeModifiers = new RecipeModifiers();
		recipe.currentTime = minutesTaken;
		recipes.Recipes.Add(recipe);
		recipes.currentRecipes.Add(recipe);
		return recipe;
	}

	[Fact]
	public void AServedDishIsScoredPaidAndRecordedAndItsOrderLeavesTheKitchen()
	{
		PlayerStats stats = Career2Kitchen.Start();
		stats.fame = 100;
		float cash = stats.Cash;
		int points = stats.cookingPoints;
		Recipe recipe = Order(stats, 30f);
		Container plate = new GameObject("plate").AddComponent<Container>();
		plate.virtualProductPartStats.Add(new ProductPartStats { productID = Pebble, quantity = 50f });

		RecipeScoreData score = RecipesManager.Me.EndRecipe(recipe, false, plate);
		score.Process();

		// Nothing the recipe asks for is on the plate: only the time served counts (weight 0.2 of 1).
		Assert.Equal(new[] { Pebble }, score.mistakes.unwantedProductsIDs);
		Assert.Equal(Constants.Me.GetPenalty(1f, false), score.QuantityPenalty);
		Assert.Equal(1f, score.realizationScore);
		Assert.Equal(0.2f, score.finalScore, 4);
		Assert.Equal(2, score.stars);
		Assert.Equal(40f, score.profit);
		Assert.Equal(cash + 40f + score.containerCost, stats.Cash);
		Assert.Equal(40f, stats.DailyCash[PlayerStats.CashType.PROFIT]);
		// Two stars lose fame: fameAdd[2] of fame level 0 is -3, times the recipe's base fame gain.
		Assert.Equal(70, stats.fame);
		Assert.Equal(points + 4, stats.cookingPoints);
		Assert.DoesNotContain(recipe, RecipesManager.Me.currentRecipes);
		Assert.Equal(RecipeTimeStage.ENDED, recipe.timeStage);
		RecipeHistory history = stats.recipesHistory.Last();
		Assert.Equal(Soup, history.ID);
		Assert.Equal(2, history.stars);
		Assert.False(history.failed);
	}

	[Fact]
	public void AFailedOrderEarnsNothingAndLosesTheMostFame()
	{
		PlayerStats stats = Career2Kitchen.Start();
		stats.fame = 100;
		float cash = stats.Cash;
		Recipe recipe = Order(stats, 30f);

		RecipeScoreData score = RecipesManager.Me.EndRecipe(recipe, true);
		score.Process();

		Assert.Equal(0, score.stars);
		Assert.Equal(0f, score.profit);
		Assert.Equal(cash, stats.Cash);
		// fameAdd[0] of fame level 0 is -5, times the recipe's base fame gain.
		Assert.Equal(50, stats.fame);
		Assert.True(stats.recipesHistory.Last().failed);
	}
}
