/*
 * Sushi recipe configuration filled by the property initializer. Initialize then runs and builds
 * id lookups for recipes, sets, addon types and ingredient compositions. It also sorts the
 * set-size configs by their minimum element count. The getters read only those maps and the sorted
 * list, so they depend on Initialize having run. When ids repeat, the first entry is kept and
 * later ones are logged.
 */
using System.Collections.Generic;
using AssetBundles;
using Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiRecipesConfigurationNode))]
    public class SushiRecipesConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<SushiRecipe> SushiRecipes { get; private set; }
        [PropertyInitialize]
        public List<SushiSet> Sets { get; private set; }
        [PropertyInitialize]
        public List<SushiRecipe> RecipesUnlockedAtStart { get; private set; }
        [PropertyInitialize(CustomPropertyName = "GenericDishIcon")]
        public AssetBundleAssetReference GenericDishIconReference { get; private set; }
        /// <summary>
        /// The asset is loaded through its reference on every access; the result is not stored
        /// here.
        /// </summary>
        public Sprite GenericDishIcon { get => GenericDishIconReference.LoadAsset<Sprite>(); }
        [PropertyInitialize]
        public List<AddonTypeMapping> RecipeAddonTypeMappings { get; private set; }
        [PropertyInitialize]
        public List<IngredientCompositionDefinition> AllIngredientCompositionDefinitions { get; private set; }
        
        /// <summary>
        /// These maps are filled only in Initialize, so lookups made earlier find nothing.
        /// </summary>
        private readonly Dictionary<int, SushiRecipe> sushiRecipesDict = new Dictionary<int, SushiRecipe>();
        private readonly Dictionary<int, SushiSet> sushiSetsDict = new Dictionary<int, SushiSet>();
        private readonly Dictionary<int, SushiAddonType> addonMap = new Dictionary<int, SushiAddonType>();
        private readonly Dictionary<int, IngredientCompositionDefinition> compositionsMap = new Dictionary<int, IngredientCompositionDefinition>();

        [PropertyInitialize]
        private List<SetSizeConfig> SetSizeConfigs { get; set; }

        [AfterPropertyAutoInitialize]
        private void Initialize()
        {
            foreach (var recipe in SushiRecipes)
            {
                // TryAdd fails on a repeated id, so the first recipe with that id stays in the
                // map.
                if (!sushiRecipesDict.TryAdd(recipe.RecipeId, recipe))
                {
                    Debug.LogError($"Duplicated sushi recipe id {recipe.RecipeId} {recipe.name}", recipe);
                }
            }

            foreach (var set in Sets)
            {
                // Sets are also keyed by RecipeId, but in their own map, so a set and a recipe may
                // share an id.
                if (!sushiSetsDict.TryAdd(set.RecipeId, set))
                {
                    Debug.LogError($"Duplicated sushi recipe id {set.RecipeId} {set.name}", set);
                }
            }

            foreach (var mapping in this.RecipeAddonTypeMappings)
            {
                // A repeated ingredient keeps its first addon type and only raises a warning.
                if (!addonMap.TryAdd(mapping.IngredientId, mapping.AddonType))
                {
                    Debug.LogWarning($"Duplicated product id {mapping.IngredientId} in addon maps!");
                }
            }
            
            foreach (var definition in this.AllIngredientCompositionDefinitions)
            {
                if (!compositionsMap.TryAdd(definition.ID, definition))
                {
                    Debug.LogError($"Duplicated CompositionDefinition id {definition.ID}!");
                }
            }
            
            // The ascending sort is needed by the backward scan in
            // GetSetSizeConfigByElementsCount.
            SetSizeConfigs.Sort((x, y) => x.MinimumElementsCount.CompareTo(y.MinimumElementsCount));
        }

        public SushiRecipe GetSushiRecipe(int id)
        {
            // A missing id yields null instead of throwing.
            sushiRecipesDict.TryGetValue(id, out var recipe);
            return recipe;
        }
        
        public bool TryGetSushiRecipe(int id, out SushiRecipe sushiRecipe)
        {
            return sushiRecipesDict.TryGetValue(id, out sushiRecipe);
        }

        public bool TryGetSetRecipe(int id, out SushiSet set)
        {
            return sushiSetsDict.TryGetValue(id, out set);
        }

        /// <summary>
        /// Products with no mapping are reported as Unknown.
        /// </summary>
        public SushiAddonType GetAddonType(int productId)
        {
            return this.addonMap.TryGetValue(productId, out var type) 
                ? type 
                : SushiAddonType.Unknown;
        }

        public bool TryGetCompositionDefinition(int id, out IngredientCompositionDefinition compositionDefinition) => 
            compositionsMap.TryGetValue(id, out compositionDefinition);

        /// <summary>
        /// Sets below every threshold get None here and 0 extras below.
        /// </summary>
        public SushiSetSize GetSetSize(SushiSet set) => GetSetSizeConfigByElementsCount(set.GetElementsCount())?.Size ?? SushiSetSize.None;
        
        public int GetSetExtrasCount(SushiSet set) => GetSetSizeConfigByElementsCount(set.GetElementsCount())?.ExtrasCount ?? 0;
         

        /// <summary>
        /// Scans from the largest minimum down and returns the first config that the count reaches.
        /// For example, with minimums 2, 4 and 8, five elements pick the 4 config and one element
        /// gives null.
        /// </summary>
        private SetSizeConfig GetSetSizeConfigByElementsCount(int elementsCount)
        {
            for (var i = SetSizeConfigs.Count - 1; i >= 0; i--)
            {
                var config = SetSizeConfigs[i];
                if (elementsCount >= config.MinimumElementsCount)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
