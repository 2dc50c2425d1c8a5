/*
 * Plays the career scene and buys from the shop at the shipped prices. It buys a product through
 * ProductsManager, a container through the objects factory and a decoration through
 * DecorationManager, and each charges PlayerStats cash. It then drops the cash below those prices
 * and checks that each purchase path refuses without charging, while a cheap product still goes
 * through.
 */
using System.Linq;
using Configuration;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerShopTests
{
	[Fact]
	public void TheShopSellsAProductAContainerAndADecorationAtTheirShippedPricesAndRefusesWhatTheCashCannotPay()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		PricesConfigurationData prices = Game.Configurations.Common.Prices.PricesConfigurationData;
		// The BaseKitchen product tab lists ids 1 to 5 in order; the utensil ids are sorted first,
		// so only the set is compared.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, prices.GetPriceDataCollection(PricesConfigurationData.ShopTab.Products, "BaseKitchen").Select(p => p.Id));
		Assert.Equal(new[] { 21, 100, 101, 102, 103, 104 }, prices.GetPriceDataCollection(PricesConfigurationData.ShopTab.Utensils, "BaseKitchen").Select(p => p.Id).OrderBy(id => id));
		float cash = stats.Cash;

		Product tomato = ProductsManager.Me.CreateProduct(1, Player.Me.MainSpawnPoint, true);
		Assert.NotNull(tomato);
		// Product 1 costs 2.
		Assert.Equal(cash - 2f, stats.Cash);

		Container pan = Game.KitchenServices.ObjectsFactory.CreateContainer(101, Player.Me.MainSpawnPoint, false, true);
		Assert.NotNull(pan);
		// Container 101 costs 25, taking the total spent to 27.
		Assert.Equal(cash - 27f, stats.Cash);

		Assert.True(DecorationManager.Me.CanBuyDecoration(302));
		DecorationManager.Me.BuyDecoration(302);
		Assert.True(DecorationManager.Me.IsDecorationBought(302));
		// Decoration 302 costs 400, taking the total to 427.
		Assert.Equal(cash - 427f, stats.Cash);

		// What the cash cannot pay is refused (the factory logs each refused item as an error).
		Assert.Empty(errors.All);
		// 10 is below the container's 25, and every refusal below leaves it unchanged.
		stats.ForceSetCash(10f);
		Assert.False(PresentationUtils.CanAfford(Game.Configurations.Common.Prices.GetPriceData(101, AssetBundleType.CONTAINERS)));
		Assert.Null(Game.KitchenServices.ObjectsFactory.CreateContainer(101, Player.Me.MainSpawnPoint, false, true));
		Assert.Null(Game.KitchenServices.ObjectsFactory.CreateTool(201, Player.Me.MainSpawnPoint, false, true));
		Assert.False(DecorationManager.Me.CanBuyDecoration(303));
		Assert.Equal(10f, stats.Cash);
		Assert.NotNull(ProductsManager.Me.CreateProduct(1, Player.Me.MainSpawnPoint, true));
		// The product's 2 still fits, leaving 8.
		Assert.Equal(8f, stats.Cash);
	}
}
