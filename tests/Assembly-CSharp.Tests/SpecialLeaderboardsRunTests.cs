/*
 * Runs a whole leaderboards round in the engine and checks that its score reaches the gaming
 * platform. RunRoom builds the room plus a checkout stand wired to a spawn counter and a
 * dumbwaiter door. The test starts leaderboards mode on a recipe, waits for the manager and its
 * UI, lets the clock run, serves a plated dish through the checkout and then reads the recipe's
 * board back. The submitted score must be positive and equal the summary window's points text, and
 * no error may be logged.
 */
using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialLeaderboardsRunTests
{
	// The leaderboards run's room and the kitchen's checkout stand with its plate slot and dumbwaiter door.
	private static void RunRoom()
	{
		SpecialModeScene.LeaderboardsRoom();
		var counter = new GameObject("Counter").AddComponent<CheckoutSpawnPoint>();
		// The counter gets an empty spawn-point list before the stand is made with it.
		counter.spawnPoints = new System.Collections.Generic.List<SpawnPoint>();
		var door = CareerScene.Make<CheckoutDumpwaiterDoor>("Dumbwaiter door", ("Right", new GameObject("Right")), ("Left", new GameObject("Left")));
		CareerScene.Make<CheckoutStand>("Checkout", ("cameraPoint", new GameObject("Checkout camera").transform), ("SpawnPoint", counter), ("Door", door));
	}

	[Fact]
	public void ARunOnAShippedRecipeIsTimedScoredAndSubmittedToItsLeaderboard()
	{
		PlayerPrefs.SetInt("tutorialLeaderboards", 0);
		PlayerPrefs.SetInt("perksLeaderboards", 0);
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(RunRoom);
		// A recipe of the content that the leaderboards screen offers.
		Recipe recipe = Game.Configurations.Common.Recipes.GetRecipesByContentID(new System.Collections.Generic.List<string> { "base", "pelnelor" }).Last();
		bool started = false;

		GameManager.Me.StartLeaderboards("LeaderboardsKitchen", recipe);
		// Started is hooked only after this wait, because LeaderboardsManager.Me is null until the
		// mode's manager exists.
		Assert.True(EngineLoop.StepUntil(() => LeaderboardsManager.Me != null && LeaderboardsUI.Me != null && LeaderboardsUI.Me.IsInitialized, 2000));
		LeaderboardsManager.Me.Started += () => started = true;
		Assert.True(EngineLoop.StepUntil(() => started, 2000));
		Assert.Equal(GameState.Leaderboards, GameManager.Me.GameState);
		Assert.Equal(recipe.ID, LeaderboardsManager.Me.CurrentRecipe.ID);
		Assert.Contains(LeaderboardsManager.Me.CurrentRecipe, RecipesManager.Me.currentRecipes);
		EngineLoop.Step(120);
		// After 120 frames the run's clock must read between 1.5 and 2.5 seconds, which shows the
		// timer is running.
		Assert.InRange(LeaderboardsManager.GameTime, 1.5f, 2.5f);

		// The dish served as its recipe asks comes out of the checkout, which scores it for the run.
		CheckoutStand.Me.BringOutOrder(LeaderboardsManager.Me.CurrentRecipe, SpecialModeScene.Plate(LeaderboardsManager.Me.CurrentRecipe));
		var summary = SpecialModeScene.Get<GUILeaderboardsSummary>(LeaderboardsUI.Me, "summary");
		Assert.True(EngineLoop.StepUntil(() => summary.IsActive, 300));

		GPLeaderboard board = null;
		GamingPlatformManager.Leaderboards.LeaderboardRequested += b => board = b;
		// The board is keyed by recipeLeaderboardPrefix plus the recipe's ID, the same form that
		// ParseRecipeLeaderboardKey reads back. The handler above captures the board, and Single
		// requires exactly one submitted score.
		GamingPlatformManager.Leaderboards.RequestLeaderboard(new GPLeaderboardRequest { LeaderboardId = LeaderboardsManager.recipeLeaderboardPrefix + recipe.ID });
		Assert.True(EngineLoop.StepUntil(() => board != null, 5));
		long score = board.Scores.Single().Score;
		Assert.True(score > 0);
		Assert.Equal(score.ToString(), SpecialModeScene.Get<TMPro.TextMeshProUGUI>(summary, "pointsText").text);
		summary.CloseWindow();
		Assert.Empty(errors.All);
	}
}
