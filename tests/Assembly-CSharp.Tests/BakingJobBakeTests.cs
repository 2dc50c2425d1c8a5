using System.Collections.Generic;
using System.Reflection;
using Baking;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobBakeTests
{
	/// <summary>
	/// A 10 x 10 cm form up to 5 cm high with 600 s preferred time, filled with 250 ml of a dough
	/// that bakes at 180 degrees: the cake is 2.5 cm high, so it wants 450 s (81000 bake points).
	/// </summary>
	private static Cake SpongeCakeInForm()
	{
		BakingJobKneadingTests.StartWithBaking(
			BakingJobKneadingTests.Node<BakingConfigurationNode>("{\"bakePointsMargin\":0.1,\"batterID\":900,\"checkoutAttributes\":{\"cakeFunctionScoreTreshold\":3}}"),
			BakingJobKneadingTests.Node<BakingProductsStatsConfigurationNode>(
				"{\"productGroupsWithCustomColours\":[],\"bakingProductsStatsCollection\":[{\"productID\":1,\"weight\":1,\"weightToVolumeMultiplier\":1,\"moisture\":0.4,\"moistureIntensity\":1," +
				"\"temperature\":180,\"temperatureIntensity\":1,\"timeRatio\":1,\"timeRatioIntensity\":1,\"penetrationRatio\":50,\"penetrationRatioIntensity\":1}]}"),
			BakingJobKneadingTests.Node("Configuration.BakingDoughDefinitionsConfigurationNode",
				"{\"doughDefinitions\":[{\"doughName\":\"sponge\",\"_ID\":5,\"doughType\":1,\"totalOverMarginDivergence\":5," +
				"\"doughIngredients\":[{\"ingredientID\":1,\"ingredientPercentageRequirement\":100,\"ingredientPercentageMargin\":5}]}]}"));

		var gameObject = new GameObject("cake");
		Cake cake = gameObject.AddComponent<Cake>();
		CakeStackingComponent stacking = gameObject.AddComponent<CakeStackingComponent>();
		typeof(Cake).GetField("stackingComponent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cake, stacking);
		cake.CakeComponents.Add(stacking);
		cake.Initialize(10f, 10f, 5f, 600f, "#round", 8f);
		((CakeDoughLayer)cake.Layers.BottomLayer).AddIngredientMilliliters(1, 250f);
		return cake;
	}

	[Fact]
	public void BakingACakeMovesItFromRawThroughBakedToBurntOutside()
	{
		Cake cake = SpongeCakeInForm();
		Assert.Equal(250f, cake.MillilitersVolume, 3);
		Assert.Equal(4f, cake.CurrentPortionCount);
		Assert.Equal(180f, cake.BakingParameters.PreferredCelsiusTemperature, 3);
		Assert.Equal(450f, cake.BakingParameters.PreferredSecondsTime, 3);

		cake.ModifyBakePoints(180f, 100f);
		Assert.Equal(new CakeBakeState(InternalBakeState.Underbaked, OuterBakeState.Underbaked), cake.BakeState);
		Assert.False(cake.IsBaked());

		cake.ModifyBakePoints(180f, 350f);
		Assert.Equal(new CakeBakeState(InternalBakeState.Baked, OuterBakeState.Baked), cake.BakeState);
		Assert.True(cake.IsBaked());
		Assert.Equal(100f, cake.Score, 2);

		cake.ModifyBakePoints(180f, 100f);
		Assert.Equal(new CakeBakeState(InternalBakeState.Baked, OuterBakeState.Overbaked), cake.BakeState);
		Assert.True(cake.Score < 100f);
	}
}
