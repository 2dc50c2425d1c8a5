/*
 * Ends a sushi day in a fresh kitchen and checks that the quick save it writes loads back with the
 * day's state. Each test points HOME at a folder of its own, starts the kitchen and changes its
 * state. It then ends the day, closes the day summary and waits for the next-day coroutine to
 * finish. After that it loads the last save and compares the loaded values. The finally block
 * restores HOME and deletes the folder even when an assert fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BC.GamingPlatforms;
using CS.GUI;
using Sushi;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SushiJob3DaySaveTests : IDisposable
{
	/// <summary>
	/// Runs after each test so the gaming platform state does not carry into the next test of the
	/// Engine collection.
	/// </summary>
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheEndedDayIsSavedAndLoadedBackWithItsDayCashAndPoints()
	{
		// The game keeps its saves under the documents folder of the user's home: a folder of this test's own.
		string home = Environment.GetEnvironmentVariable("HOME");
		// A GUID formatted with "N" is 32 hex digits without dashes, so saves left by another run
		// cannot become the last save here.
		string folder = Path.Combine(TestDataFolder.Home, "sushi-saves-" + Guid.NewGuid().ToString("N"));
		TestDataFolder.MakeHome(folder);
		// This must come before SushiKitchen.Start so that every save of this test lands in the
		// new folder.
		Environment.SetEnvironmentVariable("HOME", folder);
		try
		{
			using var errors = new LoggedErrors();
			SushiGameService sushi = SushiKitchen.Start();
			sushi.PlayerStats.AddExp(120);
			WI.PlayerStats.Me.ForceSetCash(345f);
			sushi.DayFlow.EndDay();
			Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.sushi.DaySummary.IsActive, 600));
			// Closing the summary window lets the next-day coroutine go on; without it the wait
			// below would time out.
			GUIKitchen.Me.sushi.DaySummary.CloseWindow();
			Assert.True(EngineLoop.StepUntil(() => !sushi.SushiDayFlow.DuringNextDayCoroutine, 600));
			// The day ends, with its events and its save, without an error logged.
			Assert.Empty(errors.All);
			Assert.Equal(2, sushi.SushiTime.CurrentDay);
			// The day's quick save is the last save, which the menu's continue loads.
			var save = Game.SaveLoadManager.GetLastSave();
			Assert.Equal("quicksave", save.name);

			// Cash is changed after the save, so reading 345 after the load proves it came from
			// the save.
			WI.PlayerStats.Me.ForceSetCash(1f);
			bool loaded = false;
			// The handler is attached before LoadGame so a load that finishes quickly still sets
			// the flag.
			GameManager.Me.SaveLoaded += () => loaded = true;
			GameManager.Me.LoadGame(save.path, false);
			Assert.True(EngineLoop.StepUntil(() => loaded && GameManager.DuringGame, 2000));
			Assert.Empty(errors.All);
			// The service is read again, because the values checked below must come from the
			// loaded game.
			sushi = Game.CurrentSushiGameService;
			Assert.Equal(GameState.Sushi, GameManager.Me.GameState);
			Assert.Equal(2, sushi.SushiTime.CurrentDay);
			Assert.Equal(345f, WI.PlayerStats.Me.Cash);
			Assert.Equal(15, sushi.PlayerStats.GachaPoints);
			Assert.Equal(1, sushi.PlayerStats.CurrentLevel);
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void AStartRecipeUpgradedBeforeTheDayEndedIsLoadedBackAtItsUpgradedLevel()
	{
		string home = Environment.GetEnvironmentVariable("HOME");
		string folder = Path.Combine(TestDataFolder.Home, "sushi-saves-" + Guid.NewGuid().ToString("N"));
		TestDataFolder.MakeHome(folder);
		Environment.SetEnvironmentVariable("HOME", folder);
		try
		{
			using var errors = new LoggedErrors();
			SushiGameService sushi = SushiKitchen.Start();
			int recipeId = Game.Configurations.Sushi.Recipes.RecipesUnlockedAtStart[0].RecipeId;
			// As a gacha draw of an unlocked recipe upgrades it.
			Assert.Equal(3, sushi.Recipes.UpgradeRecipe(recipeId, 2));
			sushi.DayFlow.EndDay();
			Assert.True(EngineLoop.StepUntil(() => GUIKitchen.Me.sushi.DaySummary.IsActive, 600));
			GUIKitchen.Me.sushi.DaySummary.CloseWindow();
			Assert.True(EngineLoop.StepUntil(() => !sushi.SushiDayFlow.DuringNextDayCoroutine, 600));

			bool loaded = false;
			GameManager.Me.SaveLoaded += () => loaded = true;
			GameManager.Me.LoadGame(Game.SaveLoadManager.GetLastSave().path, false);
			Assert.True(EngineLoop.StepUntil(() => loaded && GameManager.DuringGame, 2000));
			Assert.Equal(3, Game.CurrentSushiGameService.Recipes.GetRecipeUpgradeLevel(recipeId));
			Assert.Empty(errors.All);
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(folder, true);
		}
	}
}
