using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Parcel;
using WI;
using Xunit;
using ShopTab = Configuration.PricesConfigurationData.ShopTab;

[Collection("Engine")]
public class BakingJobShopTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void CookBayOffersTheShippedProductsAndSendsThePaidCartAsAParcel()
	{
		BakingService baking = BakingKitchen.Enter();
		var offer = baking.Shop.GetAvailableProducts(ShopTab.BakingProducts);
		Assert.Equal(12, offer.Count);
		baking.ShopCart.AddProductToCart(new ParcelElementData(offer.Single(price => price.Id == 2002), 2));
		baking.ShopCart.AddProductToCart(new ParcelElementData(offer.Single(price => price.Id == 2006), 1));
		Assert.Equal(2 * 3f + 5f, baking.ShopCart.TotalPrice);
		PlayerStats.Me.ChangeCash(20f, PlayerStats.CashType.PROFIT);
		float cash = PlayerStats.Me.Cash;

		Assert.True(baking.ShopCart.PayForProductsInCart());

		Assert.Equal(cash - 11f, PlayerStats.Me.Cash);
		Assert.Empty(baking.ShopCart.ProductsInCart);
		ParcelData parcel = Assert.Single(baking.Parcels.IncomingParcels);
		Assert.Equal(new[] { 2002, 2006 }, parcel.ItemsInParcel.Select(item => item.PriceData.Id));
	}

	[Fact]
	public void TheBakedexListsTheShippedRecipesWithTheirDoughsAndUnlocksOneForItsBakePoints()
	{
		BakingService baking = BakingKitchen.Enter();
		List<CakeRecipe> recipes = Game.Configurations.Baking.Recipes.AllRecipes;
		Assert.Equal(new[] { 2600, 2601 }, recipes.Select(recipe => recipe.ID).OrderBy(id => id));
		Assert.Equal(new[] { 1 }, recipes.Single(recipe => recipe.ID == 2600).RecipeDoughs);
		Assert.Equal(new[] { 2 }, recipes.Single(recipe => recipe.ID == 2601).RecipeDoughs);
		Assert.Equal(2600, Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes(BakingKitchen.BakedSponge()));
		Assert.False(baking.ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, 2601));

		PlayerStats.Me.AddCookingPoints(60);
		int points = PlayerStats.Me.cookingPoints;
		baking.ContentUnlock.UnlockForBakePoints(ContentUnlockType.Recipe, 2601);

		Assert.True(baking.ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, 2601));
		Assert.Equal(points - 50, PlayerStats.Me.cookingPoints);
	}
}
