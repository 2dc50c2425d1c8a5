using System.Collections.Generic;
using Baking;
using Baking.GameplayFlow;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingTests
{
	[Fact]
	public void HashtagProbabilityFallsWithUseAndResetsOnlyWhenEveryTagWasUsed()
	{
		var category = new HashtagCategoryOccurencyData("taste", new[] { "sweet", "sour" });

		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		category.TryResetOccurrences();

		Assert.Equal(0.8f, category.GetHashtagProbability("sweet"), 4);
		Assert.Equal(1f, category.GetHashtagProbability("sour"));
		Assert.True(category.IsAnyTagNotUsed());

		category.AddTagUsage("sour");
		category.TryResetOccurrences();

		Assert.Equal(1f, category.GetHashtagProbability("sweet"));
		Assert.True(category.IsAnyTagNotUsed());
	}

	[Fact]
	public void HashtagUsageSurvivesASaveAndLoad()
	{
		var category = new HashtagCategoryOccurencyData("looks", new[] { "shiny", "tall" });
		category.AddTagUsage("tall");
		category.AddTagUsage("tall");

		string json = JsonUtility.ToJson(category.Save());
		var loaded = new HashtagCategoryOccurencyData(JsonUtility.FromJson<HashtagCategoryOccurencyData.HashtagCategoryOccurencyDataSave>(json));

		Assert.Equal("looks", loaded.CategoryName);
		Assert.Equal(0.9f, loaded.GetHashtagProbability("tall"), 4);
		Assert.Equal(1f, loaded.GetHashtagProbability("shiny"));
		Assert.Equal(2, loaded.HashtagsOccurrences.Count);
	}

	[Fact]
	public void SocialReactionIsTheFirstBandWhoseMaximumReachesTheScore()
	{
		var threshold = JsonUtility.FromJson<ReactionThreshold>(
			"{\"hashtagsMetKey\":2,\"reactions\":[" +
			"{\"cakeQualityMin\":0,\"cakeQualityMax\":3,\"reactionType\":4}," +
			"{\"cakeQualityMin\":3,\"cakeQualityMax\":6,\"reactionType\":0}," +
			"{\"cakeQualityMin\":6,\"cakeQualityMax\":10,\"reactionType\":3}]}");

		Assert.Equal(SocialReactionType.Sad, threshold.GetReaction(3f));
		Assert.Equal(SocialReactionType.Like, threshold.GetReaction(5f));
		Assert.Equal(SocialReactionType.Heart, threshold.GetReaction(10f));
		Assert.Equal(SocialReactionType.Angry, threshold.GetReaction(11f));
	}

	[Fact]
	public void PerkConfigurationAggregatesEveryNodeAndTheFirstEntryWins()
	{
		var early = ScriptableObject.CreateInstance<BakingPerksConfigurationNode>();
		early.PerkPriceDataCollection.Add(new BakingPerkPriceData(7, 3));
		early.RewardAtEndOfDayCollection.Add(new BakingPerkPointsRewardData(BakeryRankingTier.Tier2, 4));
		var late = ScriptableObject.CreateInstance<BakingPerksConfigurationNode>();
		late.PerkPriceDataCollection.Add(new BakingPerkPriceData(7, 9));
		late.PerkPriceDataCollection.Add(new BakingPerkPriceData(8, 5));
		var configuration = new BakingPerksConfiguration();
		var initializer = new ListAggregatePropertyInitializer();

		foreach (string member in new[] { "RewardAtEndOfDayCollection", "PerkPriceDataCollection" })
		{
			foreach (BakingPerksConfigurationNode node in new[] { early, late })
			{
				initializer.ProcessProperty(node, ReflectionHelpers.GetMemberByName(member, node.GetType()), configuration, ReflectionHelpers.GetMemberByName(member, typeof(BakingPerksConfiguration)));
			}
		}

		Assert.Equal(3, configuration.GetPerkPrice(7));
		Assert.Equal(5, configuration.GetPerkPrice(8));
		Assert.Equal(0, configuration.GetPerkPrice(99));
		Assert.Equal(4, configuration.GetPerkPointsRewardForEndOfDay(BakeryRankingTier.Tier2));
		Assert.Equal(0, configuration.GetPerkPointsRewardForEndOfDay(BakeryRankingTier.Tier1));
	}

	[Fact]
	public void CakeKeepsItsBottomLayerAndSearchesFromTheTop()
	{
		var cake = new CakeLayers();
		var sponge = new CakeLayer();
		var lowerFilling = new CakeFillingLayer();
		var upperFilling = new CakeFillingLayer();
		var popped = new List<CakeLayer>();
		cake.LayerPopped += popped.Add;
		cake.PushLayer(sponge);
		cake.PushLayer(lowerFilling);
		cake.PushLayer(null);
		cake.PushLayer(upperFilling);

		Assert.Equal(new[] { upperFilling, lowerFilling }, cake.FindLayersTopDown<CakeFillingLayer>());
		Assert.Same(upperFilling, cake.PopLayer());
		Assert.Same(lowerFilling, cake.PopLayer());
		Assert.Null(cake.PopLayer());
		Assert.Same(sponge, cake.TopLayer);
		Assert.Equal(2, popped.Count);

		var openCake = new CakeLayers(true);
		openCake.PushLayer(sponge);
		Assert.Same(sponge, openCake.PopLayer());
		Assert.Equal(0, openCake.LayersCount);
	}
}
