/*
 * Tests the per-type badge sets. Adding an id that is already present, or clearing one that is
 * already absent, returns false and changes nothing. A JSON save and load restores exactly the
 * saved ids into each type's set.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Sushi;
using Xunit;

public class SushiJobNotificationBadgesTests
{
	private static Dictionary<BadgeType, BadgeNotificationsData> EmptyBadges()
	{
		// Builds one empty set for each type in BadgeTypes, so every indexer below finds its key.
		return SushiNotificationsService.BadgeTypes.ToDictionary(x => x, x => new BadgeNotificationsData());
	}

	[Fact]
	public void PhoneBadgesCountEachIdOnceAndOnlyTheActiveOnesSurviveASave()
	{
		Dictionary<BadgeType, BadgeNotificationsData> badges = EmptyBadges();
		BadgeNotificationsData recipes = badges[BadgeType.SushiRecipe];

		Assert.True(recipes.AddBadge(4));
		Assert.False(recipes.AddBadge(4));
		Assert.True(recipes.AddBadge(9));
		Assert.True(recipes.ClearBadge(9));
		Assert.False(recipes.ClearBadge(9));
		Assert.True(badges[BadgeType.Product].AddBadge(7));
		Assert.Equal(1, recipes.BadgeCount);
		Assert.False(recipes.HasBadge(9));

		string json = JsonConvert.SerializeObject(new NotificationsServiceSaveData().SaveData(badges));
		Dictionary<BadgeType, BadgeNotificationsData> loaded = EmptyBadges();
		// This badge is added before loading so the asserts can show that loading replaces a set's
		// contents instead of merging into them.
		loaded[BadgeType.Supplier].AddBadge(3);
		JsonConvert.DeserializeObject<NotificationsServiceSaveData>(json).LoadData(loaded);

		Assert.Equal(new[] { 4 }, loaded[BadgeType.SushiRecipe].ActiveBadges);
		Assert.Equal(new[] { 7 }, loaded[BadgeType.Product].ActiveBadges);
		Assert.Equal(0, loaded[BadgeType.Supplier].BadgeCount);
		Assert.False(loaded[BadgeType.Supplier].HasBadge(3));
	}
}
