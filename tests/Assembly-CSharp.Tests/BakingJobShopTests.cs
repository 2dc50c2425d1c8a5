/*
 * Tests the baking job's shop, cart, parcels and recipe unlocks against the shipped configuration.
 * Each test enters the kitchen through BakingKitchen.Enter, works on the services of the
 * BakingService it returns, and ends by checking that LoggedErrors caught nothing. Shop builds a
 * CookBay shop view in code, with its fields filled by name, so that the view's Init can run
 * without a prefab. xUnit makes a new instance for each test, so Dispose resets the gaming
 * platform manager after every one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Baking;
using Baking.GUI.PhoneUI.CookBay;
using CS.GUI;
using Parcel;
using UnityEngine;
using UnityEngine.UI;
using WI;
using Xunit;
using ShopTab = Configuration.PricesConfigurationData.ShopTab;

/// <summary>
/// Putting these tests in the Engine collection makes xUnit run them one at a time with the other
/// engine tests, which share singletons such as PlayerStats.Me.
/// </summary>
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
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		var offer = baking.Shop.GetAvailableProducts(ShopTab.BakingProducts);
		// Twelve is the number of products the shipped data lists on this tab. Both picks below
		// must be among them, because Single throws when there is no match.
		Assert.Equal(12, offer.Count);
		baking.ShopCart.AddProductToCart(new ParcelElementData(offer.Single(price => price.Id == 2002), 2));
		baking.ShopCart.AddProductToCart(new ParcelElementData(offer.Single(price => price.Id == 2006), 1));
		// Two of product 2002 at 3 plus one of 2006 at 5 make 11, which is the amount the payment
		// must take.
		Assert.Equal(2 * 3f + 5f, baking.ShopCart.TotalPrice);
		// The extra twenty ensures the 11 can be paid whatever the starting cash. The balance is
		// read after this top-up so the later comparison sees only the payment.
		PlayerStats.Me.ChangeCash(20f, PlayerStats.CashType.PROFIT);
		float cash = PlayerStats.Me.Cash;

		Assert.True(baking.ShopCart.PayForProductsInCart());

		Assert.Equal(cash - 11f, PlayerStats.Me.Cash);
		Assert.Empty(baking.ShopCart.ProductsInCart);
		ParcelData parcel = Assert.Single(baking.Parcels.IncomingParcels);
		// The parcel keeps the cart's insertion order, so 2002 comes before 2006.
		Assert.Equal(new[] { 2002, 2006 }, parcel.ItemsInParcel.Select(item => item.PriceData.Id));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void CookBaysShopListsTheShippedBakingProductsOnItsFirstTabAsSoonAsThePhoneHasInitializedIt()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		ShopView shop = Shop();

		// As the phone's app does with each of its views once the game has initialized.
		shop.Init();

		// Rows that are not active are left out of the count. The test therefore expects one
		// visible row for each product on the first tab.
		var rows = shop.SpawnedShopElements.Where(row => row.gameObject.activeSelf).ToList();
		Assert.Equal(baking.Shop.GetAvailableProducts(ShopTab.BakingProducts).Count, rows.Count);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheBakedexListsTheShippedRecipesWithTheirDoughsAndUnlocksOneForItsBakePoints()
	{
		using var errors = new LoggedErrors();
		BakingService baking = BakingKitchen.Enter();
		List<CakeRecipe> recipes = Game.Configurations.Baking.Recipes.AllRecipes;
		// The IDs are sorted so the check does not depend on the order in which the configuration
		// lists the recipes.
		Assert.Equal(new[] { 2600, 2601 }, recipes.Select(recipe => recipe.ID).OrderBy(id => id));
		Assert.Equal(new[] { 1 }, recipes.Single(recipe => recipe.ID == 2600).RecipeDoughs);
		Assert.Equal(new[] { 2 }, recipes.Single(recipe => recipe.ID == 2601).RecipeDoughs);
		Assert.Equal(2600, Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes(BakingKitchen.BakedSponge()));
		Assert.False(baking.ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, 2601));

		// Sixty points cover the unlock. The 50 points it takes are the price of recipe 2601.
		PlayerStats.Me.AddCookingPoints(60);
		int points = PlayerStats.Me.cookingPoints;
		baking.ContentUnlock.UnlockForBakePoints(ContentUnlockType.Recipe, 2601);

		Assert.True(baking.ContentUnlock.IsUnlocked(ContentUnlockType.Recipe, 2601));
		Assert.Equal(points - 50, PlayerStats.Me.cookingPoints);
		Assert.Empty(errors.All);
	}

	/// <summary>
	/// CookBay's shop view as its prefab gives it: its tabs (baking products, forms, tools, misc)
	/// stand on the first, and its product row is a template.
	/// </summary>
	private static ShopView Shop()
	{
		// The view starts inactive so that every component is added and wired before it is
		// switched on at the end.
		var view = new GameObject("Shop", typeof(RectTransform));
		view.SetActive(false);
		ShopView shop = view.AddComponent<ShopView>();
		var tabs = new List<GUISelectionAnimatorLocker>();
		// The tabs are added in the prefab's order. The first one becomes the group's default tab.
		foreach (string tab in new[] { "Products", "Forms", "Tools", "Misc" })
		{
			var button = new GameObject(tab, typeof(RectTransform), typeof(Button), typeof(Animator));
			button.transform.SetParent(view.transform);
			tabs.Add(button.AddComponent<GUISelectionAnimatorLocker>());
		}
		var group = new GameObject("Tabs", typeof(RectTransform));
		group.transform.SetParent(view.transform);
		GUIButtonGroup tabGroup = group.AddComponent<GUIButtonGroup>();
		// These strings name fields of the target objects, so they must match the field names in
		// GUIButtonGroup, ShopView and ProductElement.
		BakingKitchen.Set(tabGroup, "buttons", tabs);
		tabGroup.DefaultElement = tabs[0].GetComponent<Button>();
		BakingKitchen.Set(shop, "tabs", tabGroup);
		BakingKitchen.Set(shop, "inCartCount", CareerScene.Widget(typeof(TMPro.TextMeshProUGUI), "In cart", view.transform));
		BakingKitchen.Set(shop, "spawningParent", CareerScene.Widget(typeof(RectTransform), "List", view.transform));
		BakingKitchen.Set(shop, "scroll", CareerScene.Widget(typeof(Scrollbar), "Scroll", view.transform));
		var templates = new GameObject("Templates");
		// The inactive parent keeps the row template itself out of the active rows the test
		// counts.
		templates.SetActive(false);
		var row = (ProductElement)CareerScene.Widget(typeof(ProductElement), "Product", templates.transform);
		BakingKitchen.Set(row, "purchaseControlsRoots", new List<GameObject> { CareerScene.Widget(typeof(RectTransform), "Purchase", row.transform).gameObject });
		BakingKitchen.Set(shop, "productElementPrefab", row);
		view.SetActive(true);
		return shop;
	}
}
