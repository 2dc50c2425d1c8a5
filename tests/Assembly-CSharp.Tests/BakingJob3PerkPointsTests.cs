using System.Reflection;
using BC.GamingPlatforms;
using Baking;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJob3PerkPointsTests
{
	[Fact]
	public void EachDayEndEarnsTheTiersPerkPointsAndAPerkIsBoughtOnlyOnceTheyReachItsPrice()
	{
		BakingJobKneadingTests.StartWithBaking(
			BakingJobKneadingTests.Node<BakingConfigurationNode>("{}"),
			BakingJobKneadingTests.Node<BakingPerksConfigurationNode>("{\"rewardAtEndOfDay\":[{\"rankingTier\":0,\"perkPointsReward\":4}]," +
				"\"perkPriceDataCollection\":[{\"perkID\":31,\"requiredPerkPoints\":6}]}"));
		new GameObject("GameManager").AddComponent<GameManager>();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Baking);
		GamingPlatformManager.Reset();
		Game.Services.SwitchCurrentService<BakingService>();
		BakingPlayerStats stats = Game.CurrentBakingGameService.PlayerStats;
		DayFlowManager dayFlow = Game.CurrentBakingGameService.BakingDayFlow;
		new GameObject("Skills").AddComponent<BakingSkillSystem>();
		UnbreakablePlates perk = new GameObject("Perk").AddComponent<UnbreakablePlates>();
		perk.ID = 31;
		// The skill system listens to the day flow from the next frame on.
		EngineLoop.Step();
		MethodInfo endDay = typeof(DayFlowManager).GetMethod("OnStartDayEndingProcess", BindingFlags.Instance | BindingFlags.NonPublic);
		stats.SubtractPerkPoints(stats.PerkPoints);
		try
		{
			endDay.Invoke(dayFlow, null);
			Assert.False(BakingSkillSystem.Me.CanBuyPerk(perk));
			BakingSkillSystem.Me.BuyPerk(perk);

			Assert.Equal(4, stats.PerkPoints);
			Assert.False(perk.IsUnlock);

			endDay.Invoke(dayFlow, null);
			BakingSkillSystem.Me.BuyPerk(perk);

			Assert.Equal(2, stats.PerkPoints);
			Assert.True(perk.IsUnlock);
			Assert.True(BakingSkillSystem.Me.IsPerkBought(31));
			GamingPlatformManager.StatsAchievements.IsAchievementUnlocked("PERK_BUY", out bool achieved);
			Assert.True(achieved);
		}
		finally
		{
			GamingPlatformManager.Reset();
		}
	}
}
