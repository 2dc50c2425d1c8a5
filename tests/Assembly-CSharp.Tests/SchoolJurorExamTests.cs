using System.Linq;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SchoolJurorExamTests
{
	[Fact]
	public void TheJurorEventStartsTheExamFromTheShippedEventsAndADishOfEnoughStarsEarnsTheNextStar()
	{
		SpecialModeScene.Start();
		SpecialModeScene.BuildKitchen();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Career);
		PlayerStats stats = PlayerStats.Me;
		stats.OnNewGameStart();
		stats.jurorToAppear = true;

		BaseCsimEvent juror = EventsManager.Me.InvokeEvent("JurorEvent");

		Assert.False(stats.jurorToAppear);
		Assert.True(EventsManager.Me.IsJurorDay);
		JurorExam exam = EventsManager.Me.GetJurorAction();
		Assert.NotNull(EventsManager.Me.GetJurorNotificationAction());
		Assert.Equal(6f, exam.F_MinStars);
		Assert.InRange(exam.JurorClockTime, Constants.Me.JurorHourMin, Constants.Me.JurorHourMax);

		var dish = new Recipes.RecipeHistory { dayNum = stats.DayNum, stars = 7 };
		stats.recipesHistory.Add(dish);
		exam.EndAction();

		int nextStar = Constants.Me.GetFameLevelInfo(1).minFame;
		Assert.Equal(nextStar + Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(2).minFame * Constants.Me.JurorPassedNextLevelFameAdd), stats.fame);
		Assert.Equal(1, stats.fameLevel);
		Assert.True(dish.scoredByJuror);
		Assert.Equal(stats.fame, dish.fameDelta);
		Assert.True(juror.actions.All(a => a.initialized));
	}
}
