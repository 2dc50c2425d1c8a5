using System.Collections.Generic;
using System.Linq;
using Configuration;
using CS.DailyQuests;
using Pizza;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolConfigurationTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again.
	private static void StartGame()
	{
		EngineLoop.Reset();
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		Assert.Equal(0, Program.Main());
	}

	private static PizzaSlicedProductsConfigurationNode SlicedNode(float timeMultiplier, int productId, int slicedId)
	{
		var node = ScriptableObject.CreateInstance<PizzaSlicedProductsConfigurationNode>();
		JsonUtility.FromJsonOverwrite(
			"{\"cuttingVolumePointsTimeMultipler\":" + timeMultiplier + "," +
			"\"slicedProductsDefinition\":[{\"productID\":" + productId + ",\"slicedProductData\":[{\"productID\":" + slicedId + "}]}]}", node);
		return node;
	}

	[Fact]
	public void SubsystemMergesListsFromEveryNodeAndCopiesSingleValuesFromTheFirst()
	{
		StartGame();
		var nodes = new List<IConfigurationNode>
		{
			SlicedNode(2f, 10, 11),
			ScriptableObject.CreateInstance<DailyQuestsConfigurationNode>(),
			SlicedNode(5f, 20, 21),
		};
		var pizza = new PizzaConfiguration(new ConfigurationNodesCollection(nodes));
		nodes.Clear();
		bool initialized = false;

		pizza.Initialize(() => initialized = true);
		Assert.True(EngineLoop.StepUntil(() => initialized, 10));

		Assert.True(pizza.Initialized);
		Assert.Equal(new[] { 10, 20 }, pizza.SlicedProducts.ReadOnlySlicedProductsCollection.Select(p => p.ProductID));
		Assert.Equal(2f, pizza.SlicedProducts.CuttingVolumePointsTimeMultipler);
		Assert.True(pizza.SlicedProducts.TryFindProductDefinition(21, out SlicedProductDefinition owner));
		Assert.Equal(20, owner.ProductID);
		Assert.False(pizza.SlicedProducts.TryFindProductDefinition(10, out _));
	}

	[Fact]
	public void NodeLookupsMatchSubtypesInLoadOrderAndIgnoreANullType()
	{
		var first = ScriptableObject.CreateInstance<PizzaSlicedProductsConfigurationNode>();
		var quests = ScriptableObject.CreateInstance<DailyQuestsConfigurationNode>();
		var second = ScriptableObject.CreateInstance<PizzaSlicedProductsConfigurationNode>();
		var collection = new ConfigurationNodesCollection(new List<IConfigurationNode> { first, quests, second });

		Assert.Same(first, collection.GetNode<PizzaSlicedProductsConfigurationNode>());
		Assert.Same(quests, collection.GetNode(typeof(DailyQuestsConfigurationNode)));
		Assert.Equal(new object[] { first, quests, second }, collection.GetNodes(typeof(ScriptableObjectConfigurationNode)));
		Assert.Equal(new[] { first, second }, collection.GetNodes<PizzaSlicedProductsConfigurationNode>());
		Assert.Null(collection.GetNode(null));
		Assert.Empty(collection.GetNodes(null));
		Assert.Null(collection.GetFirstNode<BakingConfigurationNode>());
	}
}
