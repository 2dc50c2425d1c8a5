using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialLeaderboardsRunTests
{
	[Fact]
	public void ARunOnAShippedRecipeIsTimedScoredAndSubmittedToItsLeaderboard()
	{
		PlayerPrefs.SetInt("tutorialLeaderboards", 0);
		PlayerPrefs.SetInt("perksLeaderboards", 0);
		SpecialModeScene.Start(SpecialModeScene.LeaderboardsRoom);
		Recipe recipe = Game.Configurations.Common.Recipes.GetRecipesByContentID("superhot").Last();
		bool started = false;

		GameManager.Me.StartLeaderboards("LeaderboardsKitchen", recipe);
		Assert.True(EngineLoop.StepUntil(() => LeaderboardsManager.Me != null && LeaderboardsUI.Me != null && LeaderboardsUI.Me.IsInitialized, 2000));
		LeaderboardsManager.Me.Started += () => started = true;
		Assert.True(EngineLoop.StepUntil(() => started, 2000));
		Assert.Equal(GameState.Leaderboards, GameManager.Me.GameState);
		Assert.Equal(recipe.ID, LeaderboardsManager.Me.CurrentRecipe.ID);
		Assert.Contains(LeaderboardsManager.Me.CurrentRecipe, RecipesManager.Me.currentRecipes);
		EngineLoop.Step(120);
		Assert.InRange(LeaderboardsManager.GameTime, 1.5f, 2.5f);

		// The checkout hands the served dish's score to the run.
		var dish = new Recipes.RecipeScoreData { ID = recipe.ID, QualityScore = 0.9f };
		int expected = LeaderboardsManager.Me.CalculateRecipeScore(0.9f);
		LeaderboardsManager.Me.ShowScore(dish, LeaderboardsManager.Me.CurrentRecipe);

		Assert.True(expected > 0);
		GPLeaderboard board = null;
		GamingPlatformManager.Leaderboards.LeaderboardRequested += b => board = b;
		GamingPlatformManager.Leaderboards.RequestLeaderboard(new GPLeaderboardRequest { LeaderboardId = LeaderboardsManager.recipeLeaderboardPrefix + recipe.ID });
		Assert.True(EngineLoop.StepUntil(() => board != null, 5));
		Assert.Equal(expected, board.Scores.Single().Score);
		var summary = SpecialModeScene.Get<GUILeaderboardsSummary>(LeaderboardsUI.Me, "summary");
		Assert.True(summary.IsActive);
		summary.CloseWindow();
	}
}
