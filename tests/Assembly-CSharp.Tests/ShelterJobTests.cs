using System.Collections.Generic;
using Configuration;
using Parcel;
using Shelter;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game and puts the shelter in place as StartShelter does, with the shelter
/// configuration read from the given nodes (the configuration bundles hold no shelter nodes).
/// </summary>
internal static class ShelterJobGame
{
	public const string Products = "{\"laxativeId\":{\"id\":90},\"stoneEssenceId\":{\"id\":91},\"meltedButter\":{\"id\":92},\"products\":[],\"specialOrderProductReplacements\":[{\"baseProduct\":{\"id\":5},\"derivativeProducts\":[{\"id\":6}]}],\"specialOrderExcludedProducts\":[]}";
	public const string Factions = "{\"minFactionRadiation\":1,\"maxFactionRadiation\":11,\"availableOrdersCount\":3,\"dishRadiationImpacts\":[{\"radiationDiffMin\":1,\"radiationDiffMax\":2,\"radiationChange\":2},{\"radiationDiffMin\":3,\"radiationDiffMax\":10,\"radiationChange\":3}],\"moodProfitBonuses\":[]}";
	public const string Common = "{\"checkoutData\":{\"nonRewardingStars\":3,\"tipPerDishQualityStar\":10,\"favouriteProductBonusCoefficient\":0.1,\"minimumStarsForProfit\":2},\"parcelsData\":{\"baseWaitTime\":60,\"itemIncrementCount\":5,\"timePerItemsBatch\":10},\"timeData\":{\"startHour\":12,\"timeAcceleration\":1,\"dayTimeSecondsLength\":600,\"cleanupTimeSecondsLength\":60}}";

	public static ShelterService Start(string common = Common)
	{
		EngineLoop.Reset();
		Assert.Equal(0, Program.Main());
		Assert.True(EngineLoop.StepUntil(() => Game.Services.Initialized && Game.Configurations.Initialized, 600));

		var nodes = new List<IConfigurationNode>
		{
			Node<ShelterConfigurationNode>(common),
			Node<ShelterProductsConfigurationNode>(Products),
			Node<ShelterFactionsConfigurationNode>(Factions),
		};
		var shelter = new ShelterConfiguration(new ConfigurationNodesCollection(nodes));
		shelter.Initialize(null);
		Assert.True(EngineLoop.StepUntil(() => shelter.Initialized, 60));
		typeof(Configurations).GetProperty("Shelter").SetValue(Game.Configurations, shelter);

		new GameObject("GameManager").AddComponent<GameManager>();
		typeof(GameManager).GetProperty("GameState").SetValue(GameManager.Me, GameState.Shelter);
		typeof(GameManager).GetProperty("KitchenID").SetValue(GameManager.Me, Game.SHELTER_KITCHEN_ID);
		Game.Services.SwitchCurrentService<ShelterService>();
		return Game.CurrentShelterGameService;
	}

	public static ShelterFaction Faction(int initialRadiation, float reward = 40f, float penalty = 15f)
	{
		var config = JsonUtility.FromJson<ShelterFactionConfigurationData>(
			"{\"id\":2,\"questsData\":[],\"minPreferredRadiation\":4,\"maxPreferredRadiation\":6,\"initialRadiation\":" + initialRadiation +
			",\"loreLocationId\":-1,\"preferredRadiationActive\":true,\"specialOrderReward\":" + reward + ",\"specialOrderPenalty\":" + penalty + "}");
		var faction = new ShelterFaction(config);
		faction.ActivateFaction();
		return faction;
	}

	/// <summary>
	/// Adds a shelter price to the prices configuration, as the common configuration bundle lists them.
	/// </summary>
	public static PricesConfigurationData.PriceData Price(int id, float price)
	{
		var priceData = JsonUtility.FromJson<PricesConfigurationData.PriceData>("{\"id\":" + id + ",\"assetBundleType\":" + (int)AssetBundleType.PRODUCTS +
			",\"kitchenIds\":[\"" + Game.SHELTER_KITCHEN_ID + "\"],\"price\":" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}");
		Game.Configurations.Common.Prices.PricesConfigurationData.PriceDataCollection.Add(priceData);
		return priceData;
	}

	private static IConfigurationNode Node<T>(string json) where T : ScriptableObject, IConfigurationNode
	{
		T node = ScriptableObject.CreateInstance<T>();
		JsonUtility.FromJsonOverwrite(json, node);
		return node;
	}
}

[Collection("Engine")]
public class ShelterJobTests
{
	[Fact]
	public void CaravanPurchasesArriveAsOneParcelOnceItsSizeBasedDeliveryTimeHasPassed()
	{
		ShelterService shelter = ShelterJobGame.Start();
		shelter.ShelterTimeManager.Initialize(null);
		PricesConfigurationData.PriceData canned = ShelterJobGame.Price(30, 4f);
		PricesConfigurationData.PriceData flour = ShelterJobGame.Price(31, 2.5f);

		shelter.Trade.AddBoughtItem(canned, 2);
		shelter.Trade.AddBoughtItem(flour, 4);
		shelter.Trade.AddBoughtItem(canned, 6);
		ParcelData parcel = shelter.Trade.ConvertBoughtItemsIntoParcel();

		Assert.False(shelter.Trade.CheckItemCount());
		Assert.Same(parcel, Assert.Single(shelter.Parcels.IncomingParcels));
		Assert.Equal(ParcelsManager.SHELTER_CARAVAN_ID, parcel.SenderId);
		Assert.Equal(12, parcel.ItemsCount);
		Assert.Equal(8, parcel.ItemsInParcel[0].Quantity);
		// 60 s base and 10 s per full batch of 5 items
		Assert.Equal(80f, parcel.DeliveryDuration);
		Assert.Equal(80f, parcel.TimeTillDelivery);

		shelter.ShelterTimeManager.UpdateDayTime(50f);
		Assert.Equal(ParcelState.Incoming, parcel.ParcelState);
		Assert.Equal(30f, parcel.TimeTillDelivery);

		shelter.ShelterTimeManager.UpdateDayTime(31f);
		Assert.Equal(ParcelState.Pending, parcel.ParcelState);
		Assert.Same(parcel, Assert.Single(shelter.Parcels.PendingParcels));
	}

	[Fact]
	public void SellingBackTakesFromThePurchaseAndDropsItWhenNoneIsLeft()
	{
		ShelterService shelter = ShelterJobGame.Start();
		PricesConfigurationData.PriceData canned = ShelterJobGame.Price(30, 4f);
		shelter.Trade.AddBoughtItem(canned, 5);

		shelter.Trade.RemoveBoughtItem(canned, 2);
		Assert.Equal(3, shelter.Trade.GetBoughtItem(canned).Quantity);

		shelter.Trade.RemoveBoughtItem(canned, 3);
		Assert.Null(shelter.Trade.GetBoughtItem(canned));
		Assert.False(shelter.Trade.CheckItemCount());
	}

	[Fact]
	public void WithoutABatchSizeTheDeliveryTakesOnlyTheBaseTime()
	{
		ShelterJobGame.Start("{\"parcelsData\":{\"baseWaitTime\":45,\"itemIncrementCount\":0,\"timePerItemsBatch\":10}}");

		Assert.Equal(45f, CaravanTradeService.CalculatePackageDeliveryTime(40));
	}
}
