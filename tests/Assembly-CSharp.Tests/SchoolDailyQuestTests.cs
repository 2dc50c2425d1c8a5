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

	private static DailyQuest Quest(string id, string type)
	{
		var quest = ScriptableObject.CreateInstance<DailyQuest>();
		quest.ID = id;
		quest.questType = "CS.DailyQuests." + type;
		quest.Rewards = new DailyQuestReward { Experience = 10, Money = 50 };
		return quest;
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

	private static DailyQuestsManager NewManager(params DailyQuestsPack[] packs)
	{
		StartGame();
		var manager = new DailyQuestsManager();
		manager.Initialize(null);
		var dictionary = new DailyQuestsPackDictionary();
		dictionary.DailyQuestsPerFameLevel = packs.ToList();
		dictionary.OnAfterDeserialize();
		typeof(DailyQuestsManager).GetField("dailyQuestsDictionary", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, dictionary);
		return manager;
	}

	[Fact]
	public void FameQuestCompletesOnTheDaysFameAndKeepFameQuestFailsForGoodOnALoss()
	{
		var gain = Quest("gain", "GetSomeFameQuest");
		var keep = Quest("keep", "DontLooseFameQuest");
		var manager = NewManager(new DailyQuestsPack { FameLevel = 1, DailyQuests = new List<DailyQuest> { gain, keep } });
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
		var a = Quest("a", "GetSomeFameQuest");
		var b = Quest("b", "EarnSomeMoneyQuest");
		var c = Quest("c", "DontLooseFameQuest");
		var high = Quest("high", "GetSomeFameQuest");
		var manager = NewManager(
			new DailyQuestsPack { FameLevel = 2, DailyQuests = new List<DailyQuest> { a, b, c } },
			new DailyQuestsPack { FameLevel = 3, DailyQuests = new List<DailyQuest> { high, a } });
		NewPlayer(2);

		manager.PrepareQuests(2);
		var first = manager.CurrentQuestsRead.Select(q => q.DailyQuestData).ToList();
		Assert.Equal(2, first.Distinct().Count());
		Assert.DoesNotContain(high, first);

		manager.ClearQuests();
		Assert.False(manager.HasQuests);
		manager.PrepareQuests(1);
		var second = manager.CurrentQuestsRead.Single().DailyQuestData;
		Assert.Equal(new[] { a, b, c }.Except(first).Single(), second);

		Assert.Equal(new[] { a, b, c, high }, manager.QuestsForFameLevelCumulative(3));
		Assert.Equal(new[] { a, b, c }, manager.QuestsForFameLevelCumulative(2));
	}

	[Fact]
	public void LoadedQuestsComeBackWithTheirDoneState()
	{
		var a = Quest("a", "GetSomeFameQuest");
		var high = Quest("high", "EarnSomeMoneyQuest");
		var manager = NewManager(
			new DailyQuestsPack { FameLevel = 1, DailyQuests = new List<DailyQuest> { a } },
			new DailyQuestsPack { FameLevel = 4, DailyQuests = new List<DailyQuest> { high } });
		NewPlayer(1);

		manager.LoadQuests(new List<DailyQuestsManager.DailyQuestsManagerSave.QuestSave>
		{
			new DailyQuestsManager.DailyQuestsManagerSave.QuestSave { ID = "high", done = true },
			new DailyQuestsManager.DailyQuestsManagerSave.QuestSave { ID = "a", done = false },
		});

		Assert.Equal(2, manager.CurrentQuestsRead.Count);
		var restoredA = manager.CurrentQuestsRead.Single(q => q.DailyQuestData == a);
		var restoredHigh = manager.CurrentQuestsRead.Single(q => q.DailyQuestData == high);
		Assert.IsType<EarnSomeMoneyQuest>(restoredHigh);
		Assert.True(restoredHigh.Completed);
		Assert.False(restoredA.Completed);
	}
}
