using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CS.DailyQuests;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class SchoolDailyQuestTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again.
	private static void StartGame()
	{
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
	}

	private static DailyQuest Quest(string name)
	{
		return Game.Configurations.Common.DailyQuests.DailyQuestsDictionary.Values.SelectMany(q => q).First(q => q.name == "DailyQuest_" + name);
	}

	// The game loads the player's stats from a Resources asset named "player" that does not ship
	// here; the tests give the game a fresh one.
	private static PlayerStats NewPlayer(int fameLevel)
	{
		var player = ScriptableObject.CreateInstance<PlayerStats>();
		player.fameLevel = fameLevel;
		typeof(PlayerStats).GetField("me", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, player);
		return player;
	}

	private static DailyQuestsManager NewManager()
	{
		StartGame();
		var manager = new DailyQuestsManager();
		manager.Initialize(null);
		return manager;
	}

	[Fact]
	public void FameQuestCompletesOnTheDaysFameAndKeepFameQuestFailsForGoodOnALoss()
	{
		var manager = NewManager();
		var gain = Quest("GetSomeFame");
		var keep = Quest("DontLoseFame");
		var player = NewPlayer(1);
		manager.StartQuest(gain);
		manager.StartQuest(keep);
		var gainQuest = manager.CurrentQuestsRead[0];
		var keepQuest = manager.CurrentQuestsRead[1];
		Assert.IsType<GetSomeFameQuest>(gainQuest);
		Assert.Same(keep, keepQuest.DailyQuestData);

		manager.CheckQuests();
		Assert.False(gainQuest.CheckIfCompleted());
		Assert.True(keepQuest.CheckIfCompleted());

		player.DailyFame = 4;
		manager.CheckQuests();
		player.DailyFame = 0;
		manager.CheckQuests();
		Assert.True(gainQuest.CheckIfCompleted());
		Assert.True(keepQuest.CheckIfCompleted());

		player.DailyFame = -1;
		player.DailyFame = 3;
		Assert.False(keepQuest.CheckIfCompleted());
		Assert.True(keepQuest.Completed);
	}

	[Fact]
	public void QuestsOfTheDayAreDrawnFromTheFameLevelWithoutRepeatsAndWithoutYesterdaysOnes()
	{
		var manager = NewManager();
		NewPlayer(1);
		var levelOne = manager.QuestsForFameLevel(1);
		var levelTwo = manager.QuestsForFameLevel(2);

		manager.PrepareQuests(2);
		var first = manager.CurrentQuestsRead.Select(q => q.DailyQuestData).ToList();
		Assert.Equal(2, first.Distinct().Count());
		Assert.All(first, q => Assert.Contains(q, levelOne));

		manager.ClearQuests();
		Assert.False(manager.HasQuests);
		manager.PrepareQuests(2);
		var second = manager.CurrentQuestsRead.Select(q => q.DailyQuestData).ToList();
		Assert.Equal(levelOne.Except(first).OrderBy(q => q.ID), second.OrderBy(q => q.ID));

		Assert.Equal(levelOne.Union(levelTwo).OrderBy(q => q.ID), manager.QuestsForFameLevelCumulative(2).OrderBy(q => q.ID));
		Assert.Equal(levelOne.OrderBy(q => q.ID), manager.QuestsForFameLevelCumulative(1).OrderBy(q => q.ID));
	}

	[Fact]
	public void LoadedQuestsComeBackWithTheirDoneState()
	{
		var manager = NewManager();
		var a = Quest("GetSomeFame");
		var high = Quest("CookingPoints");
		NewPlayer(1);

		manager.LoadQuests(new List<DailyQuestsManager.DailyQuestsManagerSave.QuestSave>
		{
			new DailyQuestsManager.DailyQuestsManagerSave.QuestSave { ID = high.ID, done = true },
			new DailyQuestsManager.DailyQuestsManagerSave.QuestSave { ID = a.ID, done = false },
		});

		Assert.Equal(2, manager.CurrentQuestsRead.Count);
		var restoredA = manager.CurrentQuestsRead.Single(q => q.DailyQuestData == a);
		var restoredHigh = manager.CurrentQuestsRead.Single(q => q.DailyQuestData == high);
		Assert.IsType<GetCookingPointsQuest>(restoredHigh);
		Assert.True(restoredHigh.Completed);
		Assert.False(restoredA.Completed);
	}
}
