/*
 * Checks parts of the baking job: hashtag usage and how it is saved, social reaction bands, perk
 * prices and rewards, the bakery ranking debug component, a measuring cup mixing milk, and the
 * cake's stack of layers. Tests that read shipped configuration enter the kitchen through
 * BakingKitchen.Enter and end by checking that LoggedErrors caught nothing. The hashtag and layer
 * tests build their objects directly. MeasuringCup builds a cup and its fluid surface in code and
 * fills its fields by name before the object is switched on.
 */
using System;
using System.Collections.Generic;
using BC.GamingPlatforms;
using Baking;
using Baking.GameplayFlow;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the Engine collection, so xUnit never runs these tests alongside the other engine tests.
/// </summary>
[Collection("Engine")]
public class BakingTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void HashtagProbabilityFallsWithUseAndResetsOnlyWhenEveryTagWasUsed()
	{
		var category = new HashtagCategoryOccurencyData("taste", new[] { "sweet", "sour" });

		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		category.AddTagUsage("sweet");
		// No reset happens here, because "sour" has not been used yet.
		category.TryResetOccurrences();

		// The asserted values fit a drop of 0.05 for each use: four uses give 0.8 here, and two
		// give 0.9 in the next test.
		Assert.Equal(0.8f, category.GetHashtagProbability("sweet"), 4);
		Assert.Equal(1f, category.GetHashtagProbability("sour"));
		Assert.True(category.IsAnyTagNotUsed());

		category.AddTagUsage("sour");
		// Now every tag has been used, so the reset clears the counts and both tags count as
		// unused again.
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

		// The data goes through Unity's JsonUtility as a save would, via Save and the constructor
		// that takes the save type.
		string json = JsonUtility.ToJson(category.Save());
		var loaded = new HashtagCategoryOccurencyData(JsonUtility.FromJson<HashtagCategoryOccurencyData.HashtagCategoryOccurencyDataSave>(json));

		Assert.Equal("looks", loaded.CategoryName);
		Assert.Equal(0.9f, loaded.GetHashtagProbability("tall"), 4);
		Assert.Equal(1f, loaded.GetHashtagProbability("shiny"));
		// The unused "shiny" is kept alongside "tall", so both hashtags are loaded back.
		Assert.Equal(2, loaded.HashtagsOccurrences.Count);
	}

	[Fact]
	public void SocialReactionIsTheFirstShippedBandWhoseMaximumReachesTheScoreAndAnUnlistedHashtagCountIsAngry()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingSocialReactionsConfiguration reactions = Game.Configurations.Baking.SocialReactions;

		// Thirty is the top of the Sad band and 31 falls into Like, so a band includes its
		// maximum. Past 100 no band matches and the reaction is Angry.
		Assert.Equal(SocialReactionType.Sad, reactions.GetScoreReaction(30f, 2));
		Assert.Equal(SocialReactionType.Like, reactions.GetScoreReaction(31f, 2));
		Assert.Equal(SocialReactionType.Heart, reactions.GetScoreReaction(100f, 2));
		Assert.Equal(SocialReactionType.Angry, reactions.GetScoreReaction(101f, 2));
		// A count of four hashtags has no shipped entry, so even a middling score is Angry.
		Assert.Equal(SocialReactionType.Angry, reactions.GetScoreReaction(50f, 4));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnUnlistedPerkIsFreeAndATierWithoutAShippedRewardEarnsNoPerkPoints()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		BakingPerksConfiguration perks = Game.Configurations.Baking.Perks;

		Assert.Equal(5, perks.GetPerkPrice(2302));
		// A perk ID with no shipped price costs nothing.
		Assert.Equal(0, perks.GetPerkPrice(2399));
		Assert.Equal(3, perks.GetPerkPointsRewardForEndOfDay(BakeryRankingTier.Tier2));
		// A tier with no shipped reward earns no perk points.
		Assert.Equal(0, perks.GetPerkPointsRewardForEndOfDay(BakeryRankingTier.Tier3));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRankingDebugComponentSkipsADayAndLogsTheRankingOfTheBakerysOwnRanking()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		var debug = new GameObject("Ranking debug").AddComponent<BakeryRankingDebug>();
		var logged = new List<string>();
		// The callback records only the message text, so the log lines can be compared with the
		// ranking.
		Application.LogCallback record = (message, stackTrace, type) => logged.Add(message);
		int position = baking.BakeryRanking.GetPlayerRankingPosition();
		// Zeroing the start-of-day position makes it visible when SkipDays sets it again.
		baking.PlayerStats.RankingPositionAtDayStart = 0;

		debug.SkipDays();
		// The callback is attached only around ShowRankingOnDebug, so any logs written by SkipDays
		// are not counted.
		Application.logMessageReceived += record;
		debug.ShowRankingOnDebug();
		Application.logMessageReceived -= record;

		Assert.Equal(position, baking.PlayerStats.RankingPositionAtDayStart);
		// Each entry of the ranking list gets one log line.
		Assert.Equal(baking.BakeryRanking.GetRankingList(out BakeryRankingCell player).Count, logged.Count);
		// The player's own line has the form "position. name points".
		Assert.Contains(player.Position + ". " + player.Name + " " + player.Points, logged);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void MilkPouredIntoAMeasuringCupThatHoldsMilkJoinsItAndMixesItsTemperature()
	{
		using var errors = new LoggedErrors();
		BakingKitchen.Enter();
		MeasuringCup cup = MeasuringCup();
		ProductGroup milk = ProductsManager.Me.GetProductGroup(2005);

		// The weighted mean of 100 g at 20 and 50 g at 80 is (2000 + 4000) / 150 = 40.
		cup.AddFluidToContainer(milk.stats.CloneToPartStats(milk.id, milk.type, 100f), 100f, 20f);
		cup.AddFluidToContainer(milk.stats.CloneToPartStats(milk.id, milk.type, 50f), 50f, 80f);

		Assert.Equal(150f, cup.FluidsQuantity, 3);
		// Both pours are the same product, so they merge into a single entry instead of two.
		Assert.Single(cup.VirtualProductPartStats);
		Assert.Equal(40f, cup.FluidsTemperature, 3);
		Assert.True(cup.WaterSurface.Active);
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// A measuring cup of half a litre with its fluid's surface.
	/// </summary>
	private static MeasuringCup MeasuringCup()
	{
		var gameObject = new GameObject("Measuring cup");
		// The object stays inactive until its fields are set, and is switched on at the end.
		gameObject.SetActive(false);
		gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
		gameObject.AddComponent<Rigidbody>();
		gameObject.AddComponent<MovablePhysics>();
		gameObject.AddComponent<MovableBackup>();
		var surface = new GameObject("Surface");
		surface.transform.SetParent(gameObject.transform);
		// The surface's collider is a trigger, so it does not collide with other bodies.
		surface.AddComponent<BoxCollider>().isTrigger = true;
		WaterSurface water = surface.AddComponent<WaterSurface>();
		water.surfaceRenderer = surface.AddComponent<MeshRenderer>();
		water.surfaceRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
		// The surface is given an empty list of leak points, so it has no leak points.
		water.leakPoints = new List<WaterSurfaceLeakPoint>();
		MeasuringCup cup = gameObject.AddComponent<MeasuringCup>();
		BakingKitchen.Set(cup, "toolMaximumGramsCapacity", 500f);
		BakingKitchen.Set(cup, "toppingDecorationToolVisuals", gameObject.AddComponent<ToppingDecorationToolVisuals>());
		BakingKitchen.Set(cup, "waterSurface", water);
		gameObject.SetActive(true);
		return cup;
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
		// A null push is ignored. If it were kept, the second pop below would return null instead
		// of the lower filling.
		cake.PushLayer(null);
		cake.PushLayer(upperFilling);

		Assert.Equal(new[] { upperFilling, lowerFilling }, cake.FindLayersTopDown<CakeFillingLayer>());
		Assert.Same(upperFilling, cake.PopLayer());
		Assert.Same(lowerFilling, cake.PopLayer());
		// The bottom layer of a default cake is never popped, so this pop returns null and leaves
		// the sponge on top.
		Assert.Null(cake.PopLayer());
		Assert.Same(sponge, cake.TopLayer);
		// LayerPopped fires only for the two layers actually removed.
		Assert.Equal(2, popped.Count);

		// Passing true lets the bottom layer be popped, which leaves the cake empty.
		var openCake = new CakeLayers(true);
		openCake.PushLayer(sponge);
		Assert.Same(sponge, openCake.PopLayer());
		Assert.Equal(0, openCake.LayersCount);
	}
}
