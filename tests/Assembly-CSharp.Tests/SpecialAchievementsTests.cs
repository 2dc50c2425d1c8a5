using BC.GamingPlatforms;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpecialAchievementsTests
{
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
		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, false);
		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
		Assert.False(Unlocked("LIGHTS_OFF"));

		achievements.ExecuteEvent(AchievementsManager.Action.LightsTurnOff, true);
		Assert.True(Unlocked("LIGHTS_OFF"));
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void EveryQuestDoneUnlocksTheQuestAchievementOnlyAfterTheLast()
	{
		EngineLoop.Reset();
		GamingPlatformManager.Reset();
		PlayerPrefs.DeleteKey("QuestDone_9101");
		PlayerPrefs.DeleteKey("QuestDone_9102");
		var achievements = new GameObject("Achievements").AddComponent<AchievementsManager>();
		JsonUtility.FromJsonOverwrite("{\"questIds\":[9101,9102]}", achievements);
		EngineLoop.Step();
		try
		{
			Assert.Equal(0, PlayerPrefs.GetInt("QuestDone_9102", -1));

			achievements.ExecuteEvent(AchievementsManager.Action.Quest, "9102");
			Assert.False(Unlocked("DONE_ALL_QUEST"));

			achievements.ExecuteEvent(AchievementsManager.Action.Quest, "9101");
			Assert.True(Unlocked("DONE_ALL_QUEST"));
		}
		finally
		{
			PlayerPrefs.DeleteKey("QuestDone_9101");
			PlayerPrefs.DeleteKey("QuestDone_9102");
			GamingPlatformManager.Reset();
		}
	}
}
