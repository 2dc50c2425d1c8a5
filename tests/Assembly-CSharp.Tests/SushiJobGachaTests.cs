using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sushi;
using Configuration;
using Sushi.Configuration;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game, puts the sushi recipes and progression settings a test names into
/// Game.Configurations.Sushi (the DLC is not owned, so the start leaves them empty) and makes the
/// sushi service current with its recipes manager running, as the sushi kitchen does.
/// </summary>
internal static class SushiJobWorld
{
	public static SushiGameService Start(SushiRecipe[] recipes, string gachaJson = null, params int[] unlockedProducts)
	{
		EngineLoop.Reset();
		Assert.Equal(0, Program.Main());
		// GameInitializer.Initialized stays set from an earlier start in this process, so wait for this start's configurations.
		Assert.True(EngineLoop.StepUntil(() => Game.Configurations.Initialized, Program.MaxFrames));

		SushiRecipesConfiguration recipesConfig = Game.Configurations.Sushi.Recipes;
		Set(recipesConfig, "SushiRecipes", new List<SushiRecipe>(recipes));
		Set(recipesConfig, "Sets", new List<SushiSet>());
		Set(recipesConfig, "RecipesUnlockedAtStart", new List<SushiRecipe>());
		Set(recipesConfig, "RecipeAddonTypeMappings", new List<AddonTypeMapping>());
		Set(recipesConfig, "AllIngredientCompositionDefinitions", new List<IngredientCompositionDefinition>());
		Set(recipesConfig, "SetSizeConfigs", new List<SetSizeConfig>());
		recipesConfig.GetType().GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(recipesConfig, null);

		SushiProgressionConfiguration progression = Game.Configurations.Sushi.Progression;
		if (gachaJson != null)
		{
			progression.Gacha = JsonUtility.FromJson<SushiProgressionConfigurationNode.GachaConfig>(gachaJson);
		}
		progression.AfterPropertyAutoInitialize();

		var products = new GameObject("Products").AddComponent<StandardProductsManager>();
		products.listOfAvailableProductsIDs = new List<int>(unlockedProducts);

		Game.Services.SwitchCurrentService<SushiGameService>();
		SushiGameService service = Game.CurrentSushiGameService;
		service.Recipes.Initialize(null);
		return service;
	}

	public static SushiRecipe Recipe(int id, SushiRecipe.Type type, Rarity rarity, params int[] requiredProducts)
	{
		var recipe = ScriptableObject.CreateInstance<SushiRecipe>();
		string required = string.Join(",", requiredProducts.Select(p => "{\"requiredCount\":1,\"productData\":{\"productId\":" + p + ",\"specificThermalDataCollection\":[]}}"));
		JsonUtility.FromJsonOverwrite(
			"{\"recipeId\":" + id + ",\"type\":" + (int)type + ",\"recipeRarity\":" + (int)rarity + ",\"recipeName\":\"recipe_" + id + "\"," +
			"\"baseProductData\":{\"productId\":" + (requiredProducts.Length > 0 ? requiredProducts[0] : 0) + ",\"specificThermalDataCollection\":[]}," +
			"\"requiredProducts\":[" + required + "]}", recipe);
		return recipe;
	}

	internal static void Set(object target, string property, object value)
	{
		target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}

[Collection("Engine")]
public class SushiJobGachaTests
{
	private const string OneRuleset = "{\"guaranteedPrizeUpgradeAmount\":2,\"rulesets\":[{\"unlockRecipeWeight\":1,\"allowedRarities\":[1]}]}";

	[Fact]
	public void AGachaPullUnlocksARecipeWhoseProductsAreOwnedAndThenUpgradesIt()
	{
		SushiRecipe salmon = SushiJobWorld.Recipe(1, SushiRecipe.Type.Nigiri, Rarity.Common, 100);
		SushiRecipe tuna = SushiJobWorld.Recipe(2, SushiRecipe.Type.Nigiri, Rarity.Common, 200);
		SushiGameService sushi = SushiJobWorld.Start(new[] { salmon, tuna }, OneRuleset, 100);
		var unlocked = new List<int>();
		sushi.Recipes.RecipeUnlocked += unlocked.Add;
		var lottery = new GachaLottery();

		GachaResult first = lottery.Run(0, false);
		GachaResult second = lottery.Run(0, false);

		Assert.Same(salmon, first.Recipe);
		Assert.Equal(GachaResultType.Unlock, first.Type);
		Assert.False(first.UsedGuaranteedPrize);
		Assert.Same(salmon, second.Recipe);
		Assert.Equal(GachaResultType.Upgrade, second.Type);
		Assert.Equal(2, sushi.Recipes.GetRecipeUpgradeLevel(1));
		Assert.Equal(0, sushi.Recipes.GetRecipeUpgradeLevel(2));
		Assert.Equal(new[] { 1 }, unlocked);
	}

	[Fact]
	public void AGuaranteedPrizeUpgradesByTheConfiguredAmountOnceNothingIsLeftToUnlockAndMaxedRecipesLeaveTheDraw()
	{
		SushiRecipe salmon = SushiJobWorld.Recipe(1, SushiRecipe.Type.Nigiri, Rarity.Common, 100);
		SushiGameService sushi = SushiJobWorld.Start(new[] { salmon }, OneRuleset, 100);
		var lottery = new GachaLottery();

		GachaResult unlock = lottery.Run(0, true);
		GachaResult upgrade = lottery.Run(0, true);

		Assert.Equal(GachaResultType.Unlock, unlock.Type);
		Assert.True(unlock.UsedGuaranteedPrize);
		Assert.Equal(GachaResultType.Upgrade, upgrade.Type);
		Assert.Equal(3, sushi.Recipes.GetRecipeUpgradeLevel(1));
		Assert.True(lottery.CanRun());

		sushi.Recipes.UpgradeRecipe(1, 10);

		Assert.Equal(SushiRecipesManager.MAX_UPGRADE_LEVEL, sushi.Recipes.GetRecipeUpgradeLevel(1));
		Assert.False(lottery.CanRun());
		Assert.Null(lottery.Run(0, false).Recipe);
		Assert.Null(lottery.Run(5, false).Recipe);
	}

	[Fact]
	public void ARulesetWhoseRaritiesAreExhaustedDrawsFromTheOthersAndALevelUpRecipeWithoutRarityJoinsCommon()
	{
		SushiRecipe epic = SushiJobWorld.Recipe(1, SushiRecipe.Type.Maki, Rarity.Epic, 100);
		SushiRecipe levelUp = SushiJobWorld.Recipe(2, SushiRecipe.Type.Nigiri, Rarity.Unknown, 999);
		SushiGameService sushi = SushiJobWorld.Start(new[] { epic, levelUp }, "{\"rulesets\":[{\"unlockRecipeWeight\":1,\"allowedRarities\":[4]}]}", 100);
		var lottery = new GachaLottery();

		GachaResult fromOtherRarity = lottery.Run(0, false);

		Assert.Same(epic, fromOtherRarity.Recipe);
		Assert.Equal(GachaResultType.Unlock, fromOtherRarity.Type);

		sushi.Recipes.UpgradeRecipe(1, 10);
		Assert.False(lottery.CanRun());
		sushi.Recipes.UnlockRecipe(2);
		Assert.True(lottery.CanRun());

		GachaResult common = lottery.Run(0, false);

		Assert.Same(levelUp, common.Recipe);
		Assert.Equal(GachaResultType.Upgrade, common.Type);
	}
}
