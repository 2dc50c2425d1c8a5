using System.Linq;
using CS.GUI;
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
		SpecialModeScene.Start(FameRoom);
		GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		PlayerStats stats = PlayerStats.Me;
		stats.jurorToAppear = true;
		EventsManager.Me.InvokeEvent("JurorEvent");

		// The juror's dish is served with enough stars.
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = stats.DayNum, stars = 7 });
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
	}

	[Fact]
	public void AContestDaysLastPlaceGetsTheRatTrophyAtThePlayersHand()
	{
		SpecialModeScene.Start();
		GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		// The kitchen's contest whose prize is the rat trophy, as the scene's events manager lists it.
		var ratContest = ScriptableObject.CreateInstance<Contest>();
		ratContest.rewardID = Constants.Me.contestInfos.ratRewardID;
		EventsManager.Me.Contests.Add(ratContest);
		EventsManager.Me.ScheduleContestForNextDay(0);
		EventsManager.Me.NextDay();
		Assert.True(EventsManager.Me.ContestDay);
		PlayerStats stats = PlayerStats.Me;
		stats.recipesHistory.Add(new Recipes.RecipeHistory { dayNum = stats.DayNum, finalScore = 0.1f });

		stats.GetContestScore(stats.DayNum, out int place);

		// Last place, told one-based.
		Assert.Equal(25, place);
		Reward trophy = Object.FindObjectOfType<Reward>();
		Assert.Equal(Constants.Me.contestInfos.ratRewardID, trophy.id);
		Assert.Equal(Player.Me.HandSpawnPoint.transform.position, trophy.transform.position);
		Assert.Equal(PrizeType.Gold, EventsManager.Me.GetContest(0).acquiredPrize);
	}
}
