/*
 * Checks how a finished order is paid and scored. It covers recipe profit scaled by the player's
 * multiplier and any recipe modifier, and a tip looked up by star count in a fame level's tipAdd
 * table. It also covers the bands in Constants that turn a score ratio into stars, a quantity
 * ratio into a penalty and fame into a level, and how a fame loss is clamped and reported. Each
 * test builds its own PlayerStats or Constants asset.
 */
using System.Collections.Generic;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerOrderTests
{
	/// <summary>
	/// Builds a fame level whose eleven-entry tipAdd table covers every star count the tip checks
	/// use.
	/// </summary>
	private static FameInfo FameLevel(int level, int minFame)
	{
		return new FameInfo
		{
			level = level,
			minFame = minFame,
			tipAdd = new List<int> { 0, 0, 0, 0, 0, 5, 10, 15, 20, 25, 50 },
		};
	}

	[Fact]
	public void AnOrderPaysTheRecipeProfitTimesTheFameAndOrderMultipliersPlusATipByStars()
	{
		// Collects errors logged during the test so the last line can require that none were
		// logged.
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		var stats = ScriptableObject.CreateInstance<PlayerStats>();
		stats.recipeProfitMultiplier = 1.5f;
		// The shipped chicken with tomato pays 40.
		Recipe recipe = Game.Configurations.Common.Recipes.FindRecipe(1).GetInstance();

		// 40 × recipeProfitMultiplier 1.5 = 60.
		Assert.Equal(60f, stats.GetRecipeProfit(recipe), 3);
		recipe.recipeModifiers = new RecipeModifiers { profitModifier = 2f };
		// The recipe's own modifier multiplies in as well: 40 × 1.5 × 2 = 120.
		Assert.Equal(120f, stats.GetRecipeProfit(recipe), 3);
		// A modifier passed in replaces the recipe's own 2 rather than stacking with it: 40 × 1.5
		// × 0.5 = 30, not 60.
		Assert.Equal(30f, stats.GetRecipeProfit(recipe, new RecipeModifiers { profitModifier = 0.5f }), 3);

		FameInfo fame = FameLevel(0, 0);
		// The asserted tips match the tipAdd entry one past the star count, taken as a percent of
		// the profit. 9 stars gives 50% of 40 = 20, 5 stars gives 10% of 33 = 3.3, asserted as 3,
		// and 2 stars gives 0.
		Assert.Equal(20f, stats.GetRecipeTip(40f, 9, null, fame));
		// The modifier's profitModifier scales the tip too: 20 × 1.5 = 30.
		Assert.Equal(30f, stats.GetRecipeTip(40f, 9, new RecipeModifiers { profitModifier = 1.5f }, fame));
		Assert.Equal(3f, stats.GetRecipeTip(33f, 5, null, fame));
		Assert.Equal(0f, stats.GetRecipeTip(33f, 2, null, fame));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ScoresTurnIntoStarsPenaltiesAndFameLevelsByTheirBands()
	{
		EngineLoop.Reset();
		var constants = ScriptableObject.CreateInstance<Constants>();
		constants.pointsToStars = new List<Constants.PointsToStar>
		{
			new Constants.PointsToStar { star = 1, min = 0.1f, max = 0.5f },
			new Constants.PointsToStar { star = 2, min = 0.5f, max = 1f },
		};
		constants.quantityRatioToPenalty = new List<Constants.QuantityRatioToPenalty>
		{
			new Constants.QuantityRatioToPenalty { penalty = 0.1f, min = 0f, max = 0.5f },
			new Constants.QuantityRatioToPenalty { penalty = 0.6f, min = 0.5f, max = 1f },
		};
		constants.fameInfos = new List<FameInfo> { FameLevel(0, 0), FameLevel(1, 100), FameLevel(2, 250) };

		// 0.5 is the top of band 1 and the bottom of band 2, and it gives 1 star, while 1 (the top
		// of band 2) gives 2. So a star band's max counts as inside it, and a ratio below every
		// band gives 0.
		Assert.Equal(1, constants.GetStars(0.5f));
		Assert.Equal(2, constants.GetStars(1f));
		Assert.Equal(0, constants.GetStars(0.05f));
		// Penalty bands split the other way at a shared edge: 0.5 falls in the second band (0.6),
		// and 1, that band's max, falls in none and gives 0.
		Assert.Equal(0.6f, constants.GetPenalty(0.5f, false));
		Assert.Equal(0f, constants.GetPenalty(1f, false));
		// The level is the highest one whose minFame the fame reaches; fame below every minFame
		// gives -1.
		Assert.Equal(0, constants.GetFameLevelNumber(99));
		Assert.Equal(1, constants.GetFameLevelNumber(100));
		Assert.Equal(2, constants.GetFameLevelNumber(9000));
		Assert.Equal(-1, constants.GetFameLevelNumber(-5));
		Assert.Same(constants.fameInfos[1], constants.GetFameLevelInfo(1));
	}

	[Fact]
	public void LostFameStopsAtZeroAndTheDayRecordsOnlyWhatWasLost()
	{
		EngineLoop.Reset();
		var stats = ScriptableObject.CreateInstance<PlayerStats>();
		stats.fame = 4;
		float reported = float.NaN;
		stats.OnFameChange = value => reported = value;

		// Asking for -10 from 4 fame clamps the fame at 0. DailyFame and OnFameChange both get the
		// -4 actually lost, not the -10 asked for.
		FameInfo level = stats.ChangeFame(-10);

		Assert.Equal(0, stats.fame);
		Assert.Equal(-4f, stats.DailyFame);
		Assert.Equal(-4f, reported);
		Assert.Equal(0, level.level);
	}
}
