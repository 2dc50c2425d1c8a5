using System.Linq;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SchoolJurorExamTests
{
	[Fact]
	public void TheJurorEventStartsTheExamFromTheShippedEventsAndAServedDishOfEnoughStarsEarnsTheNextStar()
	{
		using var errors = new LoggedErrors();
		SpecialModeScene.Start();
		GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		PlayerStats stats = PlayerStats.Me;
		// The juror announced at the end of the day before comes with the day's start.
		stats.jurorToAppear = true;

		Assert.True(EngineLoop.StepUntil(() => EventsManager.Me.IsJurorDay, 10));
		Assert.False(stats.jurorToAppear);
		JurorExam exam = EventsManager.Me.GetJurorAction();
		Assert.NotNull(EventsManager.Me.GetJurorNotificationAction());
		Assert.Equal(6f, exam.F_MinStars);
		Assert.InRange(exam.JurorClockTime, Constants.Me.JurorHourMin, Constants.Me.JurorHourMax);

		// The dish is served and scored; the exam judges it when it ends.
		SpecialModeScene.PassPreparation();
		SpecialModeScene.ServeNextOrder();
		Recipes.RecipeHistory dish = stats.recipesHistory.Last();
		Assert.True(dish.stars >= exam.F_MinStars);
		int fame = stats.fame;
		exam.EndAction();

		int nextStar = Constants.Me.GetFameLevelInfo(1).minFame;
		Assert.Equal(nextStar + Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(2).minFame * Constants.Me.JurorPassedNextLevelFameAdd), stats.fame);
		Assert.Equal(1, stats.fameLevel);
		Assert.True(dish.scoredByJuror);
		Assert.Equal(stats.fame - fame, dish.fameDelta);
		Assert.True(EventsManager.Me.GetJurorEvent().actions.All(a => a.initialized));
		Assert.Empty(errors.All);
	}
}
