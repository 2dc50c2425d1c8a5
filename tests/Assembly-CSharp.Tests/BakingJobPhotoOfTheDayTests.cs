/*
 * Checks the reward for a published photo of the day. The photo objects are assembled inactive and
 * activated once all their components and an empty picture list are in place. A sponge with the
 * extra product 2006 is baked, its picture is stored with the cake's top hashtags and published,
 * and the day is ended. The reactions, their Like share, the player's gathered reactions and the
 * perk points are then compared with the shipped rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.PhotoOfTheDay;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobPhotoOfTheDayTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void ThePublishedPhotoOfTheDayGetsItsShippedShareOfReactionsAndItsPerkPointAtTheDaysEnd()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		var photos = new GameObject("PhotoOfTheDay");
		photos.SetActive(false);
		photos.AddComponent<PhotoOfTheDayHelperProcessComponent>();
		photos.AddComponent<PhotoOfTheDayDataComponent>().DataCollection = new List<PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData>();
		PhotoOfTheDayManager manager = photos.AddComponent<PhotoOfTheDayManager>();
		photos.SetActive(true);
		EngineLoop.Step();
		Cake cake = BakingKitchen.BakedSponge(2006);
		Assert.Equal("#simple", cake.GetCakeComplexity());
		// Counts today's hashtags that appear among the cake's top hashtags; the expected reaction
		// total depends on this count.
		int paired = baking.DayHashtags.TodayHashtags.Intersect(cake.GetTopHashtags().Keys).Count();

		// What the phone camera keeps of the picture of the selected cake, then its publishing.
		manager.PhotoOfTheDayDataComponent.Add(new PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData
		{
			ReferenceToPicture = "cakescookies.sponge",
			Hashtags = new List<string>(cake.GetTopHashtags().Keys),
			PhotoOfTheDayCakeId = cake.GlobalId,
			DayNumber = baking.BakingTime.CurrentDay
		});
		manager.PhotoOfTheDayDataComponent.SetPhotoOfTheDay("cakescookies.sponge");
		int perkPoints = baking.PlayerStats.PerkPoints;

		BakingKitchen.EndDay();

		// 10 reactions per paired hashtag plus 10, and up to 5 more, shared 50/10/10/30 for a simple cake.
		Dictionary<SocialReactionType, int> reactions = manager.CurrentPhotoOfTheDayCakeData.Item1;
		int amount = reactions.Values.Sum();
		// For paired = 2 the base is 30, so the total must lie between 28 and 37.
		Assert.InRange(amount, 10 * (paired + 1) - 2, 10 * (paired + 1) + 7);
		// Integer halving applies here: a total of 31 gives 15, so Likes must be between 13 and
		// 17.
		Assert.InRange(reactions[SocialReactionType.Like], amount / 2 - 2, amount / 2 + 2);
		Assert.Equal(reactions[SocialReactionType.Like], baking.PlayerStats.GatheredSocialReactions[SocialReactionType.Like][SocialReactionSource.Photos]);
		Assert.Equal(1, manager.CurrentPhotoOfTheDayCakeData.Item3);
		Assert.Equal(perkPoints + 1 + 2, baking.PlayerStats.PerkPoints);
		Assert.Empty(errors.All);
	}
}
