/*
 * Starts the game through Career2Kitchen.Start or CareerScene.Play, then checks the shipped
 * configuration and some kitchen logic against it. The checks cover the product, recipe and price
 * catalogue with the asset bundles and Resources behind it, the condition bands of a
 * DestructibleBase, the notebook's recipe list with its package filter, tabs and search, and the
 * result of a melt step. Each test opens a LoggedErrors scope and ends by asserting it is empty,
 * so any logged error fails a test even when the checked values match. The tests share the
 * "Engine" xUnit collection, so they run one after another and never in parallel.
 */
using System.Linq;
using Configuration;
using CS.GUI;
using CS.GUI.ScreenUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class CareerCatalogueTests
{
	[Fact]
	public void TheShippedCatalogueHoldsProductsContainersToolsAndCareerRecipes()
	{
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		CommonConfiguration common = Game.Configurations.Common;

		// Sorting the ids makes the check independent of the catalogue's order. The sequence
		// comparison still fails on any missing or extra product.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9000 }, common.Products.AllProducts.Select(p => p.id).OrderBy(id => id));
		Assert.Contains(common.Products.AllProducts, p => p.type == ProductType.Liquid);
		Assert.Contains(common.Products.AllProducts, p => p.type == ProductType.Spice);
		// The recipes tagged with the "base" content ID, five of them in the shipped
		// configuration.
		Assert.Equal(5, common.Recipes.GetRecipesByContentID("base").Count);
		Assert.Equal(2f, common.Prices.GetPrice(1, AssetBundleType.PRODUCTS));
		// Each bundle asset is looked up by its id as a string within its own bundle type, so
		// products and parts can both use "1". Each must carry the component of its kind.
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, "1").GetComponent<Product>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1").GetComponent<ProductPart>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.CONTAINERS, "101").GetComponent<Container>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, "201").GetComponent<KnifeBetter>());
		// Recipe 1 is the one the other tests call chicken with tomato. These lines pin its two
		// components, its profit of 40, and a fry action as the second action of its first
		// component.
		Recipe recipe = common.Recipes.FindRecipe(1);
		Assert.Equal(2, recipe.components.Count);
		Assert.Equal(40f, recipe.Profit);
		Assert.IsType<RecipesComponentData.FryAction>(recipe.components[0].data.actions[1]);
		// Each recipe's steps read as its instructions.
		Assert.All(common.Recipes.AllRecipes.SelectMany(r => r.components), c => Assert.NotEmpty(c.data.GetDescription()[0]));

		// The Resources the kitchen loads by name.
		new GameObject("Products").AddComponent<StandardProductsManager>();
		// ProductsManager.Me is read only after the StandardProductsManager component has been
		// added above, because the fluid data for product 6 is reached through it.
		Assert.Equal(FluidType.Dressing, ProductsManager.Me.GetFluidData(6).FluidType);
		Assert.Equal("Frying", ProductsManager.Me.GetFluidFryingVisualsData(6).fryingSound);
		Assert.Equal(4, Resources.LoadAll<QualityPreset>("QualityData/Presets").Length);
		Assert.NotNull(PaintingSystemData.Instance);
		Assert.Equal(1.5f, PerksConstants.Me.QuickStepsMultipler);
		Assert.Contains(Resources.Load<ContextRelationsData>("ContextData/ContextRelationsData").ContextRulesNew, r => r.Tool == ContextObjectsTypes.Knife);
		Assert.Equal(8, Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1").GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AnApplianceConditionFallsIntoTheShippedBands()
	{
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		var stove = new GameObject("stove").AddComponent<DestructibleBase>();

		// UpdateState follows each write of CurrentHP, and ActualState is read only after it.
		// Worked bands: 0 is destroyed, 30 % is acceptable, 10 % is unacceptable and full
		// condition is perfect, so the acceptable band begins somewhere between 10 % and 30 %.
		stove.CurrentHP = 0f;
		stove.UpdateState();
		Assert.Equal(DestructibleBase.States.destroyed, stove.ActualState);
		stove.CurrentHP = stove.MaxHP * 0.3f;
		stove.UpdateState();
		Assert.Equal(DestructibleBase.States.acceptable, stove.ActualState);
		stove.CurrentHP = stove.MaxHP * 0.1f;
		stove.UpdateState();
		Assert.Equal(DestructibleBase.States.unacceptable, stove.ActualState);
		stove.CurrentHP = stove.MaxHP;
		stove.UpdateState();
		Assert.Equal(DestructibleBase.States.perfect, stove.ActualState);
		Assert.Empty(errors.All);
	}

	// The notebook's list of owned recipes, more of them than it shows in one frame, and of recipes to buy, with a
	// package filter and the search field: a picked package shows only its recipes, in either tab, and a search shows
	// only the recipes it matches.
	[Fact]
	public void TheNotebooksRecipeListShowsOnlyThePickedPackageAndTheSearchedRecipes()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// Recipe 1 is copied eighteen times, so the list has more buttons than it shows in one
		// frame and a known split between packages and tabs.
		Recipe model = Game.Configurations.Common.Recipes.FindRecipe(1);
		// Both lists are emptied first, so only the copies made below are owned or for sale.
		RecipesManager.Me.knownRecipes.Clear();
		RecipesManager.Me.lockedRecipes.Clear();
		// Copy i gets ID 9100 + i. Even copies are American and odd ones Classic; copies 1 to 14
		// are owned and 15 to 18 locked. So the owned tab holds 14, its American ones are 9102 to
		// 9114, and the locked American ones are 9116 and 9118.
		for (int i = 1; i <= 18; i++)
		{
			Recipe recipe = Object.Instantiate(model);
			recipe.ID = 9100 + i;
			// Its dish render, which the shipped bundles hold only for the shipped recipes.
			CareerScene.Set(recipe, "MyImage", model.image);
			recipe.UpgradeID = -1;
			recipe.RecipePackageType = i % 2 == 0 ? Recipes.RecipePackage.American : Recipes.RecipePackage.Classic;
			(i <= 14 ? RecipesManager.Me.knownRecipes : RecipesManager.Me.lockedRecipes).Add(recipe);
		}
		var filter = (GUIGameModeSelectable)CareerScene.Widget(typeof(GUIGameModeSelectable), "American", null);
		CareerScene.Set(filter, "recipeType", Recipes.RecipePackage.American);
		// A package tile without a tooltip to fade.
		CareerScene.Set(filter, "tooltipCanvasGroup", null);
		// The recipe button as its prefab gives it, with a name that localizes its recipe's key and a pin icon.
		var template = (ScreenGUIRecipeButton)CareerScene.Widget(typeof(ScreenGUIRecipeButton), "Template", null);
		CareerScene.Set(template, "nameText", CareerScene.Widget(typeof(AutoLocalizedText), "Name", template.transform));
		SpecialModeScene.Get<GameObject>(template, "togglePinRecipeObject").AddComponent<Image>();
		// Its buy button in the plain style, without the yellow one.
		CareerScene.Set(SpecialModeScene.Get<BuyRecipeButton>(template, "buyRecipeButton"), "yellowBuyable", null);
		var grid = new GameObject("Grid", typeof(RectTransform));
		// The notebook window that the list opens a recipe's page in, closed.
		var notebook = new GameObject("Notebook");
		notebook.SetActive(false);
		Component Part(System.Type type, string name) => CareerScene.Widget(type, name, null);
		var list = CareerScene.Make<ScreenGUIRecipesList>("Recipes",
			("buttonTemplate", template), ("buttonGrid", grid.transform),
			("tutorialTrigger", new GameObject("Tutorial")), ("searchAndFilterPanel", new GameObject("Search")), ("loadingWheel", new GameObject("Loading")),
			("showOwnedRecipesButton", Part(typeof(Button), "Owned")), ("showUnownedRecipesButton", Part(typeof(Button), "Unowned")),
			("showCustomMenuRecipesButton", Part(typeof(Button), "Menu")), ("ownedButtonSwitcher", Part(typeof(SelectedDeselectedSpriteSwitcher), "OwnedTab")),
			("notOwnedButtonSwitcher", Part(typeof(SelectedDeselectedSpriteSwitcher), "UnownedTab")), ("customMenuButtonSwitcher", Part(typeof(SelectedDeselectedSpriteSwitcher), "MenuTab")),
			("scroll", Part(typeof(Scrollbar), "Scroll")), ("inputField", Part(typeof(TMP_InputField), "Search field")),
			("clearTextButton", Part(typeof(Button), "Clear")), ("filters", new System.Collections.Generic.List<GUIGameModeSelectable> { filter }),
			("parent", notebook.AddComponent<ScreenGUIRecipes>()));
		grid.transform.SetParent(list.transform);
		EngineLoop.Step();
		int[] Shown() => grid.GetComponentsInChildren<ScreenGUIRecipeButton>().Select(b => b.Recipe.ID).OrderBy(id => id).ToArray();
		// Each check below first steps until the list's private loadingRecipes flag reads false,
		// for at most 30 frames, and only then counts the buttons under the grid.
		bool Loaded() => !SpecialModeScene.Get<bool>(list, "loadingRecipes");

		list.ShowRecipes();
		Assert.True(EngineLoop.StepUntil(Loaded, 30));
		Assert.Equal(14, Shown().Length);

		// Clicking the American tile's button narrows the owned tab to the even copies.
		SpecialModeScene.Get<Button>(filter, "targetButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(Loaded, 30));
		Assert.Equal(new[] { 9102, 9104, 9106, 9108, 9110, 9112, 9114 }, Shown());

		// The recipes to buy, which no button has shown yet, under the same package.
		SpecialModeScene.Get<Button>(list, "showUnownedRecipesButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(Loaded, 30));
		Assert.Equal(new[] { 9116, 9118 }, Shown());

		SpecialModeScene.Get<Button>(list, "showOwnedRecipesButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(Loaded, 30));
		// 9113 is copy 13, a Classic one. So once this text is set and the tile's button is
		// clicked a second time, the American package no longer keeps it out, and the search
		// leaves it as the only button.
		SpecialModeScene.Get<TMP_InputField>(list, "inputField").text = "9113";
		SpecialModeScene.Get<Button>(filter, "targetButton").onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(Loaded, 30));
		Assert.Equal(new[] { 9113 }, Shown());
		Assert.Empty(errors.All);
	}

	[Fact]
	public void AMeltStepMeltsThePrepWorkChosenAsItsInputAndNotTheOtherEarlierResults()
	{
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		ProductPartStats Part(int id)
		{
			// Each part is the product's stats cloned as a liquid part holding 50, the quantity
			// the result is compared to. Its melting speed is a constant 100 for every temperature
			// from 0 to 200.
			ProductPartStats part = Game.Configurations.Common.Products.GetProductByID(id).stats.CloneToPartStats(id, ProductType.Liquid, 50f);
			part.MeltingSpeedOverTemperature = AnimationCurve.Constant(0f, 200f, 100f);
			return part;
		}
		var melt = new RecipesComponentData.MeltAction { heatingTime = 1 };
		// Both parts count as earlier results, but only part 2 is chosen as input. With 50 in
		// each, a result of 50, not the 100 of both together, shows that part 1 was left out.
		melt.PreviousPrepWork = new System.Collections.Generic.List<ProductPartStats> { Part(1), Part(2) };
		melt.InputPrepWork.Add(Part(2));

		melt.CountResult();

		Assert.Equal(50f, melt.ResultProducts[0].quantity, 0.01f);
		Assert.Empty(errors.All);
	}
}
