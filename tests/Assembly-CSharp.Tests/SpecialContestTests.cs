using System.Linq;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SpecialContestTests
{
	// A career day held as a shipped contest's day: the contest drawn the day before starts with the
	// day, and the preparation hours pass as the kitchen ticks the clock.
	private static Contest ContestDay(int contestId)
	{
		SpecialModeScene.Start();
		GameManager.Me.StartBaseCareer("BaseKitchen", 0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.DuringGame, 2000));
		EventsManager.Me.ScheduleContestForNextDay(contestId);
		Assert.True(EngineLoop.StepUntil(() => EventsManager.Me.ContestDay, 10));
		SpecialModeScene.PassPreparation();
		return EventsManager.Me.GetContest(contestId);
	}

	// The day's dishes placed against the shipped rivals, as the day's end does, with nothing logged as an error.
	private static int Place()
	{
		using (var errors = new LoggedErrors())
		{
			PlayerStats.Me.GetContestScore(PlayerStats.Me.DayNum, out int place);
			Assert.Empty(errors.All);
			return place;
		}
	}

	[Fact]
	public void AContestDayOfWellServedDishesPlacesOnThePodiumAndGivesTheContestsTrophyOfThatPlace()
	{
		using var errors = new LoggedErrors();
		Contest contest = ContestDay(1);
		for (int i = 0; i < 10; i++)
		{
			Assert.Contains(SpecialModeScene.ServeNextOrder().ID, contest.contestRecipes.Select(r => r.ID));
		}

		// Told one-based.
		int place = Place();

		Assert.InRange(place, 1, 3);
		Reward trophy = Object.FindObjectOfType<Reward>();
		Assert.Equal(contest.rewardID, trophy.id);
		Assert.Equal(Player.Me.HandSpawnPoint.transform.position, trophy.transform.position);
		Assert.Same(trophy.textures[place - 1], trophy.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));
		Assert.Equal((PrizeType)(place - 1), contest.acquiredPrize);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AContestDayOfOneDishPlacesLastAndGivesTheRatTrophyAtThePlayersHand()
	{
		using var errors = new LoggedErrors();
		Contest contest = ContestDay(1);
		SpecialModeScene.ServeNextOrder();

		Assert.Equal(25, Place());

		Reward trophy = Object.FindObjectOfType<Reward>();
		Assert.Equal(Constants.Me.contestInfos.ratRewardID, trophy.id);
		Assert.Equal(Player.Me.HandSpawnPoint.transform.position, trophy.transform.position);
		// The rat trophy is kept as the gold of the shipped rat contest; the day's contest wins nothing.
		Contest rat = EventsManager.Me.Contests.Select(c => EventsManager.Me.GetContest(c.ID)).Single(c => c.rewardID == Constants.Me.contestInfos.ratRewardID);
		Assert.Equal(PrizeType.Gold, rat.acquiredPrize);
		Assert.Equal(PrizeType.None, contest.acquiredPrize);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheShippedVegetableContestNotYetWonIsPossibleOnceTheCareerHasTheFameAndRecipesItAsks()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// It asks fame level 1 and two of its recipes 2, 3 and 950; the start knows recipes 1, 2 and 3.
		Contest contest = EventsManager.Me.GetContest(1);
		Assert.Equal(PrizeType.None, contest.acquiredPrize);
		Assert.False(contest.isPossible);
		PlayerStats.Me.ChangeFameLevel(Constants.Me.GetFameLevelInfo(contest.minFameLevel), false);

		Assert.True(contest.isPossible);
		Assert.Empty(errors.All);
	}
}
