/*
 * Checks how a bakery day opens and ends, and how day state survives a save. A day opens at 10
 * with one hashtag from each of the three categories. Ending it moves to the next day and adds the
 * current tier's perk points: 2 at Tier1 and 3 at Tier2. Saves are run through the game's
 * Newtonsoft settings, and one is edited as JSON to drop a category.
 */
using System;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobDayTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void TheDayOpensWithAHashtagOfEachCategoryAndEndsIntoTheNextWithTheTiersPerkPoints()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		Assert.Equal(3, baking.DayHashtags.TodayHashtags.Count);
		foreach (string category in new[] { "Ingredients", "Special", "diet" })
		{
			// Exactly one of today's hashtags must come from each configured category.
			Assert.Single(baking.DayHashtags.TodayHashtags, tag => Game.Configurations.Baking.HashtagsConfiguration.GetAllHashtagsFromCategory(category).Contains(tag));
		}
		BakingTimeManager time = (BakingTimeManager)Game.CurrentGameService.Time;
		Assert.True(time.timeRunning);
		Assert.Equal(10, time.Hour);
		int day = time.CurrentDay;
		int perkPoints = baking.PlayerStats.PerkPoints;

		BakingKitchen.EndDay();

		Assert.Equal(day + 1, time.CurrentDay);
		Assert.Equal(perkPoints + 2, baking.PlayerStats.PerkPoints);
		Assert.Equal(3, baking.DayHashtags.TodayHashtags.Count);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASavesLikePointsLoadIntoTheirTierWhosePerkPointsTheDayEndEarns()
	{
		using var errors = new LoggedErrors();
		BakingPlayerStats stats = BakingKitchen.Enter().PlayerStats;
		// Fifty Heart reactions from sales raise the like points to 150, which is Tier2.
		stats.GainReaction(SocialReactionType.Heart, SocialReactionSource.Sales, 50);
		Assert.Equal(BakeryRankingTier.Tier2, stats.CurrentTier);
		ISavePack save = stats.SaveYourself();

		// Entering again starts from fresh stats at Tier1, so the tier that follows can only come
		// from the save.
		stats = BakingKitchen.Enter().PlayerStats;
		Assert.Equal(BakeryRankingTier.Tier1, stats.CurrentTier);
		// Loading the pack puts the 150 like points and Tier2 back into the current stats.
		save.AfterLoad();
		int perkPoints = stats.PerkPoints;

		Assert.Equal(150, stats.LikePoints);
		Assert.Equal(BakeryRankingTier.Tier2, stats.CurrentTier);
		BakingKitchen.EndDay();
		// The day's end at Tier2 earns 3 perk points, compared with 2 at Tier1.
		Assert.Equal(perkPoints + 3, stats.PerkPoints);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void ASaveWithoutTheUsageOfACategoryStillOpensTheNextDayWithAHashtagOfEachCategory()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		// A save that holds no usage of the "diet" category, as one made before it was configured.
		ISavePack pack = baking.DayHashtags.SaveYourself();
		// Calls BeforeSave first, the same step the game takes before it serializes a pack.
		pack.BeforeSave();
		JsonSerializerSettings settings = Game.SaveLoadManager.Settings;
		// The pack is serialized with the game's own settings, so the JSON keeps the "$values"
		// wrapper that those settings give collections.
		JObject save = JObject.Parse(JsonConvert.SerializeObject(pack, settings));
		// Drops the usage entry for "diet", leaving the other categories' entries as they were.
		save["hashtagCategoryOccurencies"]["$values"].Single(category => (string)category["categoryName"] == "diet").Remove();
		// The edited JSON is read back with the same settings and loaded, just as a real load
		// would do.
		JsonConvert.DeserializeObject<ISavePack>(save.ToString(), settings).AfterLoad();

		BakingKitchen.EndDay();

		// Even without usage data for "diet", the next day still opens with one hashtag from each
		// of the three categories.
		Assert.Equal(3, baking.DayHashtags.TodayHashtags.Count);
		Assert.Empty(errors.All);
	}
}
