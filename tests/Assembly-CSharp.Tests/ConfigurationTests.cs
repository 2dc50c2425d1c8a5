/*
 * Covers configuration plumbing. ConfigurationValidation walks an object's fields, nested arrays
 * included, for RequireUniqueValues and RequireIsNotDefault. PlayerTiersCollection is read from
 * JSON and indexed both by points and by tier. DailyQuestsPackDictionary builds its lookup from
 * the serialized pack list in OnAfterDeserialize.
 */
using System.Collections.Generic;
using Configuration;
using Configuration.Validation;
using CS.DailyQuests;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ConfigurationTests
{
	/// <summary>
	/// Stands sit inside an array to show that validation reaches into each element's fields.
	/// </summary>
	private class ValidatedStand
	{
		[RequireIsNotDefault]
		public string prefabName;
		[RequireIsNotDefault]
		public int price;
	}

	private class ValidatedConfiguration
	{
		[RequireUniqueValues]
		public List<int> productIds = new List<int>();
		public ValidatedStand[] stands = new ValidatedStand[0];
	}

	[Fact]
	public void ValidationFindsDuplicatesAndDefaultsDeepInTheConfiguration()
	{
		var validation = new ConfigurationValidation();
		var configuration = new ValidatedConfiguration();
		configuration.productIds.AddRange(new[] { 1, 2, 3 });
		configuration.stands = new[] { new ValidatedStand { prefabName = "Grill", price = 10 }, new ValidatedStand { prefabName = "Oven", price = 20 } };

		// Unique ids and filled stand fields pass.
		Assert.True(validation.ValidateConfiguration(configuration, false));

		configuration.productIds.Add(2);
		// A repeated 2 breaks RequireUniqueValues.
		Assert.False(validation.ValidateConfiguration(configuration, false));

		configuration.productIds.Remove(2);
		configuration.stands[1].prefabName = null;
		// A null string inside the second array element fails RequireIsNotDefault.
		Assert.False(validation.ValidateConfiguration(configuration, false));

		configuration.stands[1].prefabName = "Oven";
		configuration.stands[0].price = 0;
		// A list is validated item by item and fails when any item does: the fresh configuration
		// passes, but the zero price fails.
		Assert.False(validation.ValidateConfiguration(new List<object> { new ValidatedConfiguration(), configuration }, false));
	}

	[Fact]
	public void PointsMapToTheBakeryTierWhoseBandHoldsThem()
	{
		var tiers = new PlayerTiersCollection();
		JsonUtility.FromJsonOverwrite(
			"{\"playerTierRanges\":[" +
			"{\"bakeryRankingTier\":0,\"minThreshold\":0,\"maxThreshold\":100}," +
			"{\"bakeryRankingTier\":1,\"minThreshold\":100,\"maxThreshold\":200}," +
			"{\"bakeryRankingTier\":2,\"minThreshold\":200,\"maxThreshold\":300}]}", tiers);

		// bakeryRankingTier 0 is Tier1, so 150, in the 100–200 band, is Tier2. 200 sits on a
		// shared edge and goes to the upper band, Tier3.
		Assert.Equal(BakeryRankingTier.Tier2, tiers[150]);
		Assert.Equal(BakeryRankingTier.Tier3, tiers[299]);
		Assert.Equal(BakeryRankingTier.Tier3, tiers[200]);
		// Points below and above every band still map to Tier1 and Tier4.
		Assert.Equal(BakeryRankingTier.Tier1, tiers[-5]);
		Assert.Equal(BakeryRankingTier.Tier4, tiers[301]);
		Assert.Equal(200, tiers[BakeryRankingTier.Tier2].MaxThreshold);
		// Looking up a tier returns its range, or null when no band carries that tier.
		Assert.Null(tiers[BakeryRankingTier.Tier4]);
	}

	[Fact]
	public void DailyQuestPacksAreKeyedByFameLevelAfterLoading()
	{
		var first = new List<DailyQuest> { ScriptableObject.CreateInstance<DailyQuest>() };
		var second = new List<DailyQuest>();
		var packs = new DailyQuestsPackDictionary();
		packs.DailyQuestsPerFameLevel = new List<DailyQuestsPack>
		{
			new DailyQuestsPack { FameLevel = 1, DailyQuests = first },
			new DailyQuestsPack { FameLevel = 3, DailyQuests = second },
			new DailyQuestsPack { FameLevel = 1, DailyQuests = second },
		};

		packs.OnAfterDeserialize();

		// The duplicate fame level 1 is dropped and the first pack's list is kept.
		Assert.Equal(2, packs.Count);
		Assert.Same(first, packs[1]);
		Assert.Same(second, packs[3]);
	}
}
