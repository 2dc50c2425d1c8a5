using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using WI;
using Xunit;

/// <summary>
/// Starts the game and puts in place the kitchen's scene objects that the career's money, fame and
/// day jobs reach (engine scenes are not shipped).
/// </summary>
internal static class Career2Kitchen
{
	public static PlayerStats Start(GameState state = GameState.Career)
	{
		EngineLoop.Reset();
		// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start
		// in this process; it is cleared so the start runs to its end again.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.KitchenServices.Initialized, Program.MaxFrames));

		new GameObject("GameManager").AddComponent<GameManager>();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, state);
		new GameObject("Hintorial").AddComponent<Hintorial>();
		new GameObject("Achievements").AddComponent<AchievementsManager>();
		new GameObject("Events").AddComponent<EventsManager>();
		new GameObject("Recipes").AddComponent<RecipesManager>();
		var kitchen = new GameObject("gui kitchen");
		kitchen.AddComponent<GUIKitchen>().enabled = false;
		// The pause menu, which the day's end blocks.
		GUIKitchen.Me.pauseMenu = (GUIPauseMenu)CareerScene.Widget(typeof(GUIPauseMenu), "PauseMenu", kitchen.transform);
		// A fresh player, as a new career begins (GameManager.StartBaseCareer); the player stays
		// from earlier starts in this process otherwise.
		PlayerStats.Reset();
		PlayerStats.Me.OnNewGameStart();
		PlayerStats.Me.ChangeFameLevel(Constants.Me.GetFameLevelInfo(0), false, false);
		return PlayerStats.Me;
	}
}

[Collection("Engine")]
public class Career2DayTests
{
	[Fact]
	public void TheDaysIncomeExpensesFameAndOrdersCloseIntoTheHistoryAndTheNextDayStartsClean()
	{
		using var errors = new LoggedErrors();
		PlayerStats stats = Career2Kitchen.Start();
		float startCash = stats.Cash;
		var changes = new List<PlayerStats.CashType>();
		stats.OnCashChanged += (delta, type) => changes.Add(type);
		int day = stats.DayNum;

		stats.ChangeCash(100f, PlayerStats.CashType.PROFIT);
		stats.ChangeCash(15f, PlayerStats.CashType.TIP);
		stats.ChangeCash(-40f, PlayerStats.CashType.PRODUCTS);
		stats.ChangeFame(30);
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day, stars = 5 });
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day, stars = 8, failed = true });
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = day - 1, stars = 10 });

		Assert.Equal(startCash + 75f, stats.Cash);
		Assert.Equal(new[] { PlayerStats.CashType.PROFIT, PlayerStats.CashType.TIP, PlayerStats.CashType.PRODUCTS }, changes);
		Assert.Equal(115f, stats.GetDailyCashByType(PlayerStats.IncomeTypes));
		Assert.Equal(-40f, stats.GetDailyCashByType(PlayerStats.ExpenseTypes));
		int experience = stats.experience;

		PlayerStats.DayHistory closed = stats.NextDay();

		Assert.Same(closed, stats.LastDay);
		Assert.Equal(day, closed.dayNum);
		Assert.Equal(day + 1, stats.DayNum);
		Assert.Equal(100f, closed.dailyCash[PlayerStats.CashType.PROFIT]);
		Assert.Equal(30f, closed.dailyFame);
		Assert.Equal(startCash + 75f, closed.entireCash);
		Assert.Equal(2, closed.ordersReceived);
		Assert.Equal(1, closed.ordersFinished);
		// The daily bonus, and half the stars of each of today's dishes, rounded down: 2 + 4.
		Assert.Equal(Constants.Me.DailyExperience, closed.dailyExp[PlayerStats.ExperienceType.Daily]);
		Assert.Equal(6, closed.dailyExp[PlayerStats.ExperienceType.Dish_Stars]);
		Assert.Equal(experience + Constants.Me.DailyExperience + 6, stats.experience);
		Assert.Equal(0, stats.SummedDailyExp);
		Assert.Equal(0f, stats.DailyFame);
		Assert.Empty(stats.DailyCash);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void InTheSandboxCashAndExperienceStayAsTheyAre()
	{
		using var errors = new LoggedErrors();
		PlayerStats stats = Career2Kitchen.Start(GameState.Sandbox);
		float startCash = stats.Cash;

		stats.ChangeCash(-40f, PlayerStats.CashType.PRODUCTS);
		stats.AddExperience(50, PlayerStats.ExperienceType.Quest);

		Assert.Equal(startCash, stats.Cash);
		Assert.Empty(stats.DailyCash);
		Assert.Equal(0, stats.SummedDailyExp);
		Assert.Empty(errors.All);
	}
}
