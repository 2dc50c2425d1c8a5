using BC.GamingPlatforms;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialChristmasDinnerTests
{
	[Fact]
	public void DinnerClockCountsDownTheConfiguredMinutesAndRingsOnceAtZero()
	{
		EngineLoop.Reset();
		using var errors = new LoggedErrors();
		Assert.Equal(0, Program.Main());
		ChristmasDinnerManager.ChristmasDinnerData = new ChristmasDinnerData(0.05f, 2, false, false);
		var clock = new GameObject("DinnerClock").AddComponent<ChristmasDinnerTimeModule>();
		int rings = 0;
		clock.TimeReachedZero += () => rings++;

		clock.SetDefaultData();
		Assert.Equal(3f, clock.CurrentTimeInSeconds, 3);
		clock.Initialize();
		EngineLoop.Step(60);
		Assert.True(clock.TimerStarted);
		Assert.Equal(2f, clock.CurrentTimeInSeconds, 1);
		Assert.Equal(0, rings);

		Assert.True(EngineLoop.StepUntil(() => rings > 0, 180));
		EngineLoop.Step(30);
		Assert.Equal(1, rings);
		Assert.Equal(0f, clock.CurrentTimeInSeconds);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheDinnersStartingTotalIsThePlayersOwnEntryOfTheDailyBoard()
	{
		EngineLoop.Reset();
		var checkout = new GameObject("Dinner checkout").AddComponent<ChristmasDinnerCheckoutManager>();
		// The daily board's reply holds the global and friends' entries, the top player's first.
		var board = new GPLeaderboard { Id = LeaderboardsManager.christmasLeaderboardName, CollectionType = GPLeaderboardCollectionType.GlobalAndDirectFriends, TimeSpan = GPLeaderboardTimeSpan.Day };
		board.Scores.Add(new GPLeaderboardScore { PlayerId = "top", Score = 9000, Rank = 1, PlayerRelationToUser = GPUserRelation.None });
		board.Scores.Add(new GPLeaderboardScore { PlayerId = "friend", Score = 700, Rank = 4, PlayerRelationToUser = GPUserRelation.Friend });
		board.Scores.Add(new GPLeaderboardScore { PlayerId = "me", Score = 320, Rank = 12, PlayerRelationToUser = GPUserRelation.Self });

		typeof(ChristmasDinnerCheckoutManager).GetMethod("GetTotalLeaderboardScore", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(checkout, new object[] { board });

		Assert.Equal(320, SpecialModeScene.Get<int>(checkout, "totalLeaderboardScore"));
	}
}
