/*
 * Checks that ending a day adds the current tier's perk points and that perk 2301, priced at 3,
 * stays locked until the player holds enough. Points are first zeroed so the counts are exact: one
 * day gives 2, which is too few, and a second day gives 4, which buys the perk and leaves 1.
 */
using System;
using BC.GamingPlatforms;
using Baking;
using Xunit;

[Collection("Engine")]
public class BakingJob3PerkPointsTests : IDisposable
{
	public void Dispose()
	{
		// Resets the platform layer so the PERK_BUY achievement unlocked here does not carry over
		// into later tests in the shared "Engine" collection.
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void EachDayEndEarnsTheTiersPerkPointsAndAPerkIsBoughtOnlyOnceTheyReachItsShippedPrice()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		BakingPlayerStats stats = baking.PlayerStats;
		Assert.True(SkillSystem.TryGetPerkStatic(2301, out BasicPerk plates));
		Assert.Equal(3, BakingSkillSystem.Me.GetRequiredPerkPointsForPerk(plates));
		stats.SubtractPerkPoints(stats.PerkPoints);

		BakingKitchen.EndDay();
		Assert.Equal(2, stats.PerkPoints);
		Assert.False(BakingSkillSystem.Me.CanBuyPerk(plates));
		// Buying below the price must have no effect, so the perk stays locked and no points are
		// spent.
		BakingSkillSystem.Me.BuyPerk(plates);
		Assert.False(plates.IsUnlock);

		BakingKitchen.EndDay();
		BakingSkillSystem.Me.BuyPerk(plates);

		Assert.Equal(1, stats.PerkPoints);
		Assert.True(plates.IsUnlock);
		Assert.True(BakingSkillSystem.Me.IsPerkBought(2301));
		// The first purchase that succeeds also unlocks the PERK_BUY achievement on the gaming
		// platform.
		GamingPlatformManager.StatsAchievements.IsAchievementUnlocked("PERK_BUY", out bool achieved);
		Assert.True(achieved);
		Assert.Empty(errors.All);
	}
}
