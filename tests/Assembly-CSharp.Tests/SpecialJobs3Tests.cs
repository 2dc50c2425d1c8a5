using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using CS.GUI;
using CS.GUI.GameModes;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SpecialJobs3Tests
{
	// The career kitchen's fame announcement and checkout stand, which the result window's closing reaches.
	private static void FameRoom()
	{
		SpecialModeScene.Add<FameLevelAnimation>("Fame level");
		CareerScene.Make<CheckoutStand>("Checkout", ("cameraPoint", new GameObject("Checkout camera").transform));
	}

	[Fact]
	public void AJurorsDishEarningTheNextStarIsAnnouncedAndRewardedWithTheStarsMilestoneExperienceAndPlaque()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(FameRoom);
		GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		PlayerStats stats = PlayerStats.Me;
		// The juror announced at the end of the day before comes with the day's start.
		stats.jurorToAppear = true;
		Assert.True(EngineLoop.StepUntil(() => EventsManager.Me.IsJurorDay, 10));

		// The juror's dish is served as its recipe asks, and judged when it ends.
		SpecialModeScene.PassPreparation();
		SpecialModeScene.ServeNextOrder();
		EventsManager.Me.GetJurorAction().EndAction();
		Assert.Equal(1, stats.fameLevel);
		Assert.False(stats.CheckMilestone(PlayerStats.Milestones.FirstStarEarned));

		// The star is announced when the result window closes, and rewarded once announced.
		GUIKitchen.Me.finalWindow.CloseWindow();
		Reward plaque = null;
		Assert.True(EngineLoop.StepUntil(() => (plaque = Object.FindObjectOfType<Reward>()) != null, 600));
		Assert.True(stats.CheckMilestone(PlayerStats.Milestones.FirstStarEarned));
		Assert.Equal(Constants.Me.StarEarnedExpeirence, stats.SummedDailyExp);
		Assert.Equal(1, plaque.id);
		Assert.Equal(Player.Me.HandSpawnPoint.transform.position, plaque.transform.position);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheGameModesLeaderboardsOpensAScreenOfTheRecipesWithABoardAndAPickedOneStartsItsRun()
	{
		PlayerPrefs.SetInt("tutorialLeaderboards", 0);
		using var errors = new LoggedErrors();
		SpecialModeScene.Start(SpecialModeScene.LeaderboardsRoom);
		SpecialModeScene.Add<UnityEngine.EventSystems.EventSystem>("Event system");
		var recipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(new List<string> { "base", "pelnelor" });
		GamingPlatformManager.Leaderboards.SubmitScore(new GPSimpleLeaderboardSubmit(LeaderboardsManager.recipeLeaderboardPrefix + recipes[0].ID, 4200));
		// The menu's game modes window and its leaderboards screen, with the tile prefab and the grid.
		var modes = SpecialModeScene.Add<GUIGameModesWindow>("Game modes");
		modes.enabled = false;
		var grid = new GameObject("Grid").AddComponent<RectTransform>();
		var leaderboards = CareerScene.Make<GUILeaderboards>("Leaderboards", ("elementPrefab", SpecialModeScene.RecipeTilePrefab()), ("contentParent", grid));
		grid.SetParent(leaderboards.transform);
		leaderboards.gameObject.SetActive(false);
		CareerScene.Set(modes, "leaderboards", leaderboards);

		modes.Leaderboards();
		EngineLoop.Step(5);

		GUISuperhotElement[] tiles = grid.GetComponentsInChildren<GUISuperhotElement>();
		Assert.True(recipes.Count >= 2);
		Assert.Equal(recipes.Select(r => r.ID), tiles.Select(t => t.Recipe.ID));
		Assert.Equal("4200", SpecialModeScene.Get<AutoLocalizedText>(tiles[0], "txtPersonalScore").text);

		tiles[1].btnPlay.onClick.Invoke();
		Assert.False(leaderboards.gameObject.activeSelf);
		Assert.True(EngineLoop.StepUntil(() => LeaderboardsManager.Me != null && LeaderboardsManager.Me.CurrentRecipe != null, 2000));
		Assert.Equal(GameState.Leaderboards, GameManager.Me.GameState);
		Assert.Equal("LeaderboardsKitchen", GameManager.Me.KitchenID);
		Assert.Equal(recipes[1].ID, LeaderboardsManager.Me.CurrentRecipe.ID);
		// The order comes in after the countdown.
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Contains(LeaderboardsManager.Me.CurrentRecipe), 2000));
		Assert.Empty(errors.All);
	}
}
