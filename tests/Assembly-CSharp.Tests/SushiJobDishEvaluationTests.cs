using System.Collections.Generic;
using Sushi;
using Sushi.DishEvaluation;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiJobDishEvaluationTests
{
	private const int NigiriId = 6000;
	private const int CookedRiceId = 70;
	private const int SeasonedCookedRinsedRiceId = 73;
	private const int SalmonId = 100;

	private static void Configure()
	{
		SushiJobWorld.Start(new SushiRecipe[0]);
		SushiRiceConfiguration rice = Game.Configurations.Sushi.Rice;
		SushiJobWorld.Set(rice, "CookedRiceId", CookedRiceId);
		SushiJobWorld.Set(rice, "CookedRinsedRiceId", 71);
		SushiJobWorld.Set(rice, "SeasonedCookedRiceId", 72);
		SushiJobWorld.Set(rice, "SeasonedCookedRinsedRiceId", SeasonedCookedRinsedRiceId);
		SushiJobWorld.Set(Game.Configurations.Sushi.DishEvaluation, "ConfigData", JsonUtility.FromJson<SushiDishEvaluationConfigurationData>(
			"{\"scoreWithRecipeCategoryBaseValue\":100,\"scoreWithoutRecipeCategoryBaseValue\":80,\"dishEvaluationRejectionThermalThreshold\":150," +
			"\"scoreScoreWeights\":{\"thermalScoreWeight\":1,\"mistakesScoreWeight\":1,\"massScoreWeight\":1}," +
			"\"scoreTolerances\":{\"thermalTolerance\":1,\"massPercentageTolerance\":5,\"massValueTolerance\":2,\"massPercentageDifferenceToCriticalError\":50,\"mistakesCountTolerance\":1,\"mistakesCountToCriticalError\":2}," +
			"\"scorePenalties\":{\"thermalPenalty\":5,\"mistakePenalty\":10,\"massPenalty\":1,\"criticalErrorPenalty\":15}," +
			"\"recipeTypeWeights\":[{\"recipeType\":1,\"weight\":1}],\"customerRatingRecords\":[]}"));
	}

	private static SushiProductData Product(int id, float quantity, float boiling = 0f)
	{
		var stats = new ProductPartStats { productID = id, quantity = quantity, thermalGoodness = new ThermalGoodness() };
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
		Configure();
		SushiRecipe salmonNigiri = SushiJobWorld.Recipe(1, SushiRecipe.Type.Nigiri, Rarity.Common, SalmonId);
		JsonUtility.FromJsonOverwrite("{\"requiresWasabi\":true}", salmonNigiri);
		SushiRecipe salmonMaki = SushiJobWorld.Recipe(2, SushiRecipe.Type.Maki, Rarity.Common, SalmonId);

		var boiledOnPlainRice = new DishNigiri(Product(NigiriId, 1f), new List<SushiProductData> { Product(SalmonId, 20f, 3f) }, Product(CookedRiceId, 15f), true, true, false);
		var cleanNigiri = new DishNigiri(Product(NigiriId, 1f), new List<SushiProductData> { Product(SalmonId, 20f) }, Product(SeasonedCookedRinsedRiceId, 15f), true, true, true);

		Assert.True(boiledOnPlainRice.MatchRecipe(salmonNigiri).elementsMatch);
		Assert.False(boiledOnPlainRice.MatchRecipe(salmonMaki).elementsMatch);
		Assert.Same(salmonNigiri, DishEvaluationMethods.GetMatchingSushiRecipe(boiledOnPlainRice, new[] { salmonMaki, salmonNigiri }));

		DishElementEvaluationData boiled = boiledOnPlainRice.CalculateScore(salmonNigiri);
		DishElementEvaluationData clean = cleanNigiri.CalculateScore(salmonNigiri);

		// Thermals: boiling 3 over tolerance 1, times 5, gives 90. Mistakes: rice not rinsed, not
		// seasoned, no wasabi: 3 over tolerance 1, times 10, gives 80, and 3 > 2 is critical (-15).
		Assert.Equal(70f, boiled.FinalScore, 3);
		Assert.Equal(100f, clean.FinalScore, 3);
		Assert.Equal(80f, cleanNigiri.CalculateScore().FinalScore, 3);
	}

	[Fact]
	public void AMassOffByLessThanEitherToleranceCostsNothingAndFarOffIsCritical()
	{
		Configure();

		Assert.Equal(0f, DishEvaluationCalculations.CalculateMassPenalty(101.5f, 100f, out bool smallCritical));
		Assert.Equal(0f, DishEvaluationCalculations.CalculateMassPenalty(96f, 100f, out _));
		Assert.Equal(7f, DishEvaluationCalculations.CalculateMassPenalty(112f, 100f, out bool moderateCritical), 3);
		Assert.Equal(55f, DishEvaluationCalculations.CalculateMassPenalty(160f, 100f, out bool farCritical), 3);
		Assert.False(smallCritical);
		Assert.False(moderateCritical);
		Assert.True(farCritical);
	}
}
