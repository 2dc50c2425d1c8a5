/*
 * Starts the career kitchen and checks the shipped data it relies on. This covers product ids and
 * types, base recipes, a price, one prefab from each asset bundle and the recipe steps'
 * descriptions. It then checks the Resources loaded by name once a products manager exists. A
 * second test drives a bare DestructibleBase through its condition bands by setting CurrentHP and
 * calling UpdateState after each change. Both tests fail if any error was logged.
 */
using System.Linq;
using Configuration;
using UnityEngine;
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

		// The ids are sorted before comparing, so catalogue order does not matter, but a missing
		// or extra product fails.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9000 }, common.Products.AllProducts.Select(p => p.id).OrderBy(id => id));
		Assert.Contains(common.Products.AllProducts, p => p.type == ProductType.Liquid);
		Assert.Contains(common.Products.AllProducts, p => p.type == ProductType.Spice);
		Assert.Equal(5, common.Recipes.GetRecipesByContentID("base").Count);
		Assert.Equal(2f, common.Prices.GetPrice(1, AssetBundleType.PRODUCTS));
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, "1").GetComponent<Product>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1").GetComponent<ProductPart>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.CONTAINERS, "101").GetComponent<Container>());
		Assert.NotNull(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, "201").GetComponent<KnifeBetter>());
		Recipe recipe = common.Recipes.FindRecipe(1);
		Assert.Equal(2, recipe.components.Count);
		Assert.Equal(40f, recipe.Profit);
		// The second action of the first recipe's first component must be a frying action.
		Assert.IsType<RecipesComponentData.FryAction>(recipe.components[0].data.actions[1]);
		// Each recipe's steps read as its instructions.
		Assert.All(common.Recipes.AllRecipes.SelectMany(r => r.components), c => Assert.NotEmpty(c.data.GetDescription()[0]));

		// The Resources the kitchen loads by name.
		new GameObject("Products").AddComponent<StandardProductsManager>();
		// ProductsManager.Me is only available after the StandardProductsManager added just above.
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

		// Each HP write is followed by UpdateState before ActualState is read. Zero, 30 % and 10 %
		// of MaxHP, then full, give destroyed, acceptable, unacceptable and perfect.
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
}
