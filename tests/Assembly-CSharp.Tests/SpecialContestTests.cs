using System.Collections.Generic;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SpecialContestTests
{
	[Fact]
	public void TheContestDaysDishesArePlacedAgainstTheShippedRivals()
	{
		SpecialModeScene.Start();
		SpecialModeScene.BuildKitchen();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Career);
		PlayerStats stats = PlayerStats.Me;
		stats.OnNewGameStart();
		ContestsInfos rivals = Constants.Me.contestInfos;
		int day = stats.DayNum;
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day, finalScore = 1f });
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day, finalScore = 1f });
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day, finalScore = 0.95f, scoredByCritic = true });
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day - 1, finalScore = 0.1f });

		List<float> scores = stats.GetContestScore(day, out int place);

		Assert.InRange(scores[0], rivals.firstPlace - rivals.firstPlaceRange, rivals.firstPlace + rivals.firstPlaceRange);
		Assert.InRange(scores[1], rivals.secondPlace - rivals.secondPlaceRange, rivals.secondPlace + rivals.secondPlaceRange);
		Assert.InRange(scores[2], rivals.thirdPlace - rivals.thirdPlaceRange, rivals.thirdPlace + rivals.thirdPlaceRange);
		// The critic's dish counts with the juror's weight: (1 + 1 + 0.95 * weight) / (3 + weight) * 5.
		Assert.Equal((2f + 0.95f * rivals.jurorWeight) / (3 + rivals.jurorWeight) * 5f, scores[3], 3);
		// Second place, told one-based.
		Assert.Equal(2, place);
	}
}
