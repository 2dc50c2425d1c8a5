/*
 * Starts the full game through Program.Main and checks the loaded configuration: recipes from
 * several content nodes are merged and looked up by content ID, and ConfigurationNodesCollection
 * finds nodes by exact type or base type.
 */
using System.Linq;
using Configuration;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SchoolConfigurationTests
{
	// Program.Main waits for GameInitializer.Initialized, which stays true from an earlier start in
	// this process; it is cleared so the start runs to its end again, and no DLC is owned (a DLC
	// test may have set one), as on a new start.
	private static void StartGame()
	{
		BC.GamingPlatforms.GamingPlatformManager.Reset();
		EngineLoop.Reset();
		// Initialized has a non-public setter, so it is reached through GetSetMethod(true) and
		// invoked with a null target as a static property.
		typeof(Initialization.GameInitializer).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
		// A return of 0 from Main is the only check that the start ran through.
		Assert.Equal(0, Program.Main());
	}

	[Fact]
	public void RecipesOfEveryShippedRecipesNodeAreMergedAndGroupedByTheirContent()
	{
		using var errors = new LoggedErrors();
		StartGame();
		RecipesConfiguration recipes = Game.Configurations.Common.Recipes;

		// "base" must hold some recipes; superhot and pelnelor hold exactly the IDs shown.
		var career = recipes.GetRecipesByContentID("base").Select(r => r.ID).ToList();
		Assert.NotEmpty(career);
		Assert.Equal(new[] { 5001, 5002 }, recipes.GetRecipesByContentID("superhot").Select(r => r.ID).OrderBy(id => id));
		Assert.Equal(new[] { 5101, 5102 }, recipes.GetRecipesByContentID("pelnelor").Select(r => r.ID).OrderBy(id => id));
		// A list of content IDs returns the union, and the repeated "base" adds no duplicates: the
		// sorted IDs equal base's and pelnelor's once each.
		Assert.Equal(career.Concat(new[] { 5101, 5102 }).OrderBy(id => id), recipes.GetRecipesByContentID(new System.Collections.Generic.List<string> { "base", "pelnelor", "base" }).Select(r => r.ID).OrderBy(id => id));
		Assert.Equal(career.Concat(new[] { 5001, 5002, 5101, 5102 }).OrderBy(id => id), recipes.AllRecipes.Select(r => r.ID).OrderBy(id => id));
		Assert.Equal("pelnelor", recipes.GetContentId(5101));
		// Unknown IDs and a package without a key both give an empty string rather than null or an
		// exception.
		Assert.Equal(string.Empty, recipes.GetContentId(4242));
		Assert.Equal("recipe_package_christmas", recipes.GetRecipePackageLocalizationKey(Recipes.RecipePackage.Christmas));
		Assert.Equal(string.Empty, recipes.GetRecipePackageLocalizationKey(Recipes.RecipePackage.BBQ));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void NodeLookupsMatchSubtypesInLoadOrderAndIgnoreANullType()
	{
		using var errors = new LoggedErrors();
		StartGame();
		ConfigurationNodesCollection collection = Game.Configurations.ConfigurationNodesCollection;

		var recipeNodes = collection.GetNodes<RecipesConfigurationNode>();
		Assert.Superset(new[] { "base", "pelnelor", "superhot" }.ToHashSet(), recipeNodes.Select(n => n.ContentID).ToHashSet());
		// GetNode and GetFirstNode both return the first node GetNodes lists, in load order.
		Assert.Same(recipeNodes[0], collection.GetNode<RecipesConfigurationNode>());
		Assert.Same(recipeNodes[0], collection.GetFirstNode<RecipesConfigurationNode>());
		Assert.Same(collection.GetNode<KitchensConfigurationNode>(), collection.GetNode(typeof(KitchensConfigurationNode)));
		// Lookups by Type return the same nodes as the generic forms, and a base type such as
		// ScriptableObjectConfigurationNode also matches every recipe node.
		Assert.Equal(recipeNodes.Cast<object>(), collection.GetNodes(typeof(RecipesConfigurationNode)));
		Assert.Superset(recipeNodes.Cast<IConfigurationNode>().ToHashSet(), collection.GetNodes(typeof(ScriptableObjectConfigurationNode)).ToHashSet());
		// A null type gives null and an empty list, not an exception.
		Assert.Null(collection.GetNode(null));
		Assert.Empty(collection.GetNodes(null));
		Assert.Empty(errors.All);
	}
}
