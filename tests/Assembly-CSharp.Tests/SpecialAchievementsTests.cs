/*
 * These tests drive AchievementsManager with events and read the result back through the
 * platform's stats-achievements service. LIGHTS_OFF counts lights that are off at the same moment.
 * DONE_ALL_QUEST waits for every distinct daily quest id in the shipped configuration. Each test
 * resets the platform manager at the end so that unlocks do not carry into other tests in the
 * Engine collection.
 */
using System.Linq;
using BC.GamingPlatforms;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialAchievementsTests
{
	/// <summary>
	/// The unlocked flag comes back through an out parameter. The call's own return value is
	/// ignored.
	/// </summary>
	private static bool Unlocked(string achievement)
	{
		GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(achievement, out bool unlocked);
		return unlocked;
	}

	[Fact]
	public void LightsOffUnlocksOnlyWithSixLightsOffAtOnce()
	{
		EngineLoop.Reset();
		GamingPlatformManager.Reset();
		var achievements = new GameObject("Achievements").AddComponent<AchievementsManager>();

		for (int i = 0; i < 5; i++)
		{
			achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
		}
		// A false event turns one light back on, so the count goes 5, then 4, then back to 5 after
		// the next true. Only the true after that reaches six and unlocks.
		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, false);
		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
		Assert.False(Unlocked("LIGHTS_OFF"));

		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
		Assert.True(Unlocked("LIGHTS_OFF"));
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void EveryShippedDailyQuestDoneUnlocksTheQuestAchievementOnlyAfterTheLast()
	{
		GamingPlatformManager.Reset();
		using var errors = new LoggedErrors();
		CareerScene.Play();
		string[] quests = Game.Configurations.Common.DailyQuests.DailyQuestsDictionary.Values.SelectMany(q => q).Select(q => q.ID).Distinct().ToArray();
		// At least two quests are needed so that the first loop reports something before the last
		// quest completes the set.
		Assert.True(quests.Length >= 2);
		// A player who has done none of them yet.
		foreach (string quest in quests)
		{
			PlayerPrefs.SetInt("QuestDone_" + quest, 0);
		}

		// Each quest is reported done as the day's rewards report it.
		foreach (string quest in quests.Skip(1))
		{
			AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.Quest, quest);
		}
		Assert.False(Unlocked("DONE_ALL_QUEST"));

		AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.Quest, quests[0]);
		Assert.True(Unlocked("DONE_ALL_QUEST"));
		GamingPlatformManager.Reset();
		Assert.Empty(errors.All);
	}
}
