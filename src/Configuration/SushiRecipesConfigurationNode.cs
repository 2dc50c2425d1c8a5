/*
 * Asset that holds recipe data. This covers the asset bundle name for recipes, every sushi recipe
 * and set, the recipes unlocked at the start, and a generic dish icon. It also holds mappings from
 * ingredient ID to addon type, all ingredient composition definitions, and per set size a minimum
 * element count and an extras count. The two small types below it are the serialized rows for the
 * addon mappings and the set-size settings. Everything here is plain stored data with read-only
 * properties and no validation.
 */
using System;
using System.Collections.Generic;
using Sushi;
using UnityEngine;
using AssetBundles;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiRecipesConfigurationNode", menuName = "Configuration/Sushi/Sushi Recipes Configuration Node")]
    public class SushiRecipesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] string recipesAssetBundleName;

        [SerializeField] private List<SushiRecipe> sushiRecipes;
        [SerializeField] private List<SushiSet> sets;

        /// <summary>
        /// A separate list of recipe references. Nothing here checks that they also appear in
        /// sushiRecipes.
        /// </summary>
        [SerializeField] List<SushiRecipe> recipesUnlockedAtStart;

        [SerializeField] AssetBundleAssetReference genericDishIcon;
        [SerializeField] List<AddonTypeMapping> recipeAddonTypeMappings;

        [SerializeField] List<IngredientCompositionDefinition> allIngredientCompositionDefinitions;
        [SerializeField] List<SetSizeConfig> setSizeConfigs;

        public string RecipesAssetBundleName => recipesAssetBundleName;
        public List<SushiRecipe> SushiRecipes => sushiRecipes;
        public List<SushiSet> Sets => sets;
        public List<SushiRecipe> RecipesUnlockedAtStart => recipesUnlockedAtStart;
        public AssetBundleAssetReference GenericDishIcon => genericDishIcon;
        public List<AddonTypeMapping> RecipeAddonTypeMappings => recipeAddonTypeMappings;
        public List<IngredientCompositionDefinition> AllIngredientCompositionDefinitions => allIngredientCompositionDefinitions;
        public List<SetSizeConfig> SetSizeConfigs => setSizeConfigs;
    }

    [Serializable]
    public struct AddonTypeMapping
    {
        [SerializeField] private int ingredientId;
        [SerializeField] private SushiAddonType addonType;

        public int IngredientId => ingredientId;
        public SushiAddonType AddonType => addonType;
    }

    [Serializable]
    public class SetSizeConfig
    {
        [SerializeField] SushiSetSize size;
        [SerializeField] int minimumElementsCount;
        [SerializeField] int extrasCount;

        public SushiSetSize Size => size;
        public int ExtrasCount => extrasCount;
        public int MinimumElementsCount => minimumElementsCount;
    }
}
