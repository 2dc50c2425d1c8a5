/*
 * Scores sushi dishes built from bare product data. Product wraps an ID and quantity in
 * SushiProductData and adds one thermal area with the boiling value only when boiling is above
 * zero. The nigiri test matches a boiled nigiri on plain rice and a clean one on seasoned rinsed
 * rice against the salmon recipes. The mass test checks where CalculateMassPenalty starts charging
 * and when it turns critical.
 */
using System.Collections.Generic;
using Sushi;
using Sushi.DishEvaluation;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiJobDishEvaluationTests : System.IDisposable
{
	public void Dispose()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
	}

	private const int NigiriId = SushiConsts.NIGIRI_PRODUCT_ID;
	private const int CookedRiceId = 3002;
	private const int SeasonedCookedRinsedRiceId = 3005;
	private const int SalmonSliceId = 3011;

	private static SushiProductData Product(int id, float quantity, float boiling = 0f)
	{
		var stats = new ProductPartStats { productID = id, quantity = quantity, thermalGoodness = new ThermalGoodness() };
		// At zero boiling the stats keep an empty ThermalGoodness with no areas.
		if (boiling > 0f)
		{
			var area = new ThermalGoodness.ThermalGoodnessArea();
			area.SetPointValue(GoodnesType.ThermalBoiling, boiling);
			stats.thermalGoodness.Areas.Add(area);
		}
		return new SushiProductData(stats);
	}

	[Fact]
	public void ANigiriIsScoredFromItsThermalsAndItsMistakesAgainstTheRecipeItMatches()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.StartGame();
		SushiRecipe salmonNigiri = Game.Configurations.Sushi.Recipes.GetSushiRecipe(3101);
		SushiRecipe salmonMaki = Game.Configurations.Sushi.Recipes.GetSushiRecipe(3103);

		// The shipped salmon nigiri needs one salmon slice and wasabi; the maki needs a salmon strip.
		var boiledOnPlainRice = new DishNigiri(Product(NigiriId, 1f), new List<SushiProductData> { Product(SalmonSliceId, 20f, 3f) }, Product(CookedRiceId, 15f), true, true, false);
		var cleanNigiri = new DishNigiri(Product(NigiriId, 1f), new List<SushiProductData> { Product(SalmonSliceId, 20f) }, Product(SeasonedCookedRinsedRiceId, 15f), true, true, true);

		Assert.True(boiledOnPlainRice.MatchRecipe(salmonNigiri).elementsMatch);
		Assert.False(boiledOnPlainRice.MatchRecipe(salmonMaki).elementsMatch);
		// The nigiri recipe is found even with the maki listed first.
		Assert.Same(salmonNigiri, DishEvaluationMethods.GetMatchingSushiRecipe(boiledOnPlainRice, new[] { salmonMaki, salmonNigiri }));

		DishElementEvaluationData boiled = boiledOnPlainRice.CalculateScore(salmonNigiri);
		DishElementEvaluationData clean = cleanNigiri.CalculateScore(salmonNigiri);

		// Thermals: boiling 3 over tolerance 1, times 5, gives 90. Mistakes: rice not rinsed, not
		// seasoned, no wasabi: 3 over tolerance 1, times 10, gives 80, and 3 > 2 is critical (-15).
		Assert.Equal(70f, boiled.FinalScore, 3);
		Assert.Equal(100f, clean.FinalScore, 3);
		// Scored without a recipe, the clean nigiri gets 80, not the 100 it earns against its
		// recipe.
		Assert.Equal(80f, cleanNigiri.CalculateScore().FinalScore, 3);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AMassOffByLessThanEitherToleranceCostsNothingAndFarOffIsCritical()
	{
		using var errors = new LoggedErrors();
		SushiKitchen.StartGame();

		// Off by 1.5 over or 4 under costs nothing and is not critical. 12 over costs 7, and 60
		// over costs 55 and is critical.
		Assert.Equal(0f, DishEvaluationCalculations.CalculateMassPenalty(101.5f, 100f, out bool smallCritical));
		Assert.Equal(0f, DishEvaluationCalculations.CalculateMassPenalty(96f, 100f, out _));
		Assert.Equal(7f, DishEvaluationCalculations.CalculateMassPenalty(112f, 100f, out bool moderateCritical), 3);
		Assert.Equal(55f, DishEvaluationCalculations.CalculateMassPenalty(160f, 100f, out bool farCritical), 3);
		Assert.False(smallCritical);
		Assert.False(moderateCritical);
		Assert.True(farCritical);
		Assert.Empty(errors.All);
	}
}
