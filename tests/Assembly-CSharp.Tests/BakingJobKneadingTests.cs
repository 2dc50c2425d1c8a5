using System.Collections.Generic;
using System.Linq;
using Baking;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobKneadingTests
{
	/// <summary>
	/// Starts the game, then builds the baking configuration from the given nodes as the game does
	/// for an owned add-on, and puts it in place of the empty one.
	/// </summary>
	internal static BakingConfiguration StartWithBaking(params ScriptableObject[] nodes)
	{
		EngineLoop.Reset();
		Assert.Equal(0, Program.Main());
		var baking = new BakingConfiguration(new ConfigurationNodesCollection(nodes.Cast<IConfigurationNode>().ToList()));
		bool initialized = false;
		baking.Initialize(() => initialized = true);
		for (int i = 0; i < 5 && !initialized; i++)
		{
			EngineLoop.Step();
		}
		Assert.True(initialized);
		typeof(Configurations).GetProperty("Baking").SetValue(Game.Configurations, baking);
		return baking;
	}

	internal static T Node<T>(string json) where T : ScriptableObject
	{
		var node = ScriptableObject.CreateInstance<T>();
		JsonUtility.FromJsonOverwrite(json, node);
		return node;
	}

	internal static ScriptableObject Node(string typeName, string json)
	{
		ScriptableObject node = ScriptableObject.CreateInstance(typeof(BakingConfiguration).Assembly.GetType(typeName, true));
		JsonUtility.FromJsonOverwrite(json, node);
		return node;
	}

	private static BakingProductStats Ingredient(int id, float weight, float moisture, float puffiness = 0f, bool binding = false)
	{
		return JsonUtility.FromJson<BakingProductStats>(
			"{\"productID\":" + id + ",\"isBinding\":" + (binding ? "true" : "false") + ",\"weight\":" + F(weight) +
			",\"weightToVolumeMultiplier\":1,\"moisture\":" + F(moisture) + ",\"moistureIntensity\":1" +
			",\"puffiness\":" + F(puffiness) + ",\"puffinessIntensity\":1}");
	}

	private static string F(float value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

	private static BakingConfigurationNode CommonNode()
	{
		return Node<BakingConfigurationNode>(
			"{\"batterID\":900,\"bakePointsMargin\":0.1," +
			"\"kneadingAttributes\":{\"LooseProductsMoistureThreshold\":0.2,\"DoughMoisureSolidStateThreshold\":0.5,\"BatterMoisturStateThreshold\":0.8}," +
			"\"checkoutAttributes\":{\"minimumPercentageOfBindingProducts\":0.3}}");
	}

	[Fact]
	public void KneadingAMixGivesDoughBatterOrLiquidByItsMoistureAndMergesTheIngredients()
	{
		StartWithBaking(CommonNode());
		var flour = Ingredient(1, 100f, 0.1f);
		var water = Ingredient(2, 100f, 1f);
		var moreFlour = Ingredient(1, 50f, 0.1f);

		Assert.Equal(KneadingResult.LooseProduct, new List<BakingProductStats> { flour, moreFlour }.TryKnead());
		Assert.Equal(KneadingResult.Dough, new List<BakingProductStats> { flour, Ingredient(2, 30f, 1f) }.TryKnead());
		Assert.Equal(KneadingResult.Batter, new List<BakingProductStats> { flour, water }.TryKnead());
		Assert.Equal(KneadingResult.Liquid, new List<BakingProductStats> { water }.TryKnead());

		List<RawDough.IngredientVolumeData> dough = new List<BakingProductStats> { flour, water, moreFlour }.CalculateDoughIngriedients();
		Assert.Equal(new[] { 1, 2 }, dough.Select(ingredient => ingredient.IngredientID));
		Assert.Equal(new[] { 150f, 100f }, dough.Select(ingredient => ingredient.IngredientMilliliters));
	}
}
