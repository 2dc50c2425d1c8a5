/*
 * Configuration data that drives customer preferences and is read through read-only properties. It
 * sets which products may appear, how ingredient trends are shaped, counted and timed, and how
 * strongly random picks, trending picks and recipe rarities are weighted.
 */
using System;
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Sushi
{
    [CreateAssetMenu(fileName = "SushiCustomersPreferencesConfigNode", menuName = "Configuration/Sushi/Customers Preferences Config Node")]
    public class SushiCustomersPreferencesConfigNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private List<AnimationCurve> ingredientTrendWaveCurves;
        [SerializeField] private List<ProductType> allowedProductTypes;
        [SerializeField] private List<int> excludedProductIds;
        /// <summary>
        /// The x and y components together form the duration range for a trend.
        /// </summary>
        [SerializeField] private Vector2 trendDurationRange;
        /// <summary>
        /// These three fields are serialized and also public, so code can change them at runtime
        /// while the matching properties only read them.
        /// </summary>
        [SerializeField] public int trendsCount;
        [Tooltip("Determines chance that a random ingredient is selected instead of active trends.")]
        [SerializeField] public float randomIngredientWeight;
        [Tooltip("Determines baseline chance that trending ingredient is selected (modified by current trend value).")]
        [SerializeField] public float trendWeight;
        [SerializeField] private List<CustomersPreferencesRecipeRarityData> recipeRarityDatas;

        public IReadOnlyList<AnimationCurve> IngredientTrendWaveCurves => ingredientTrendWaveCurves;
        public IReadOnlyList<ProductType> AllowedProductTypes => allowedProductTypes;
        public IReadOnlyList<int> ExcludedProductIds => excludedProductIds;
        public Vector2 TrendDurationRange => trendDurationRange;
        public IReadOnlyList<CustomersPreferencesRecipeRarityData> RecipeRarityDatas => recipeRarityDatas;
        public int TrendsCount => trendsCount;
        public float RandomIngredientWeight => randomIngredientWeight;
        public float TrendWeight => trendWeight;
    }

    /// <summary>
    /// Pairs a recipe rarity with its integer selection weight.
    /// </summary>
    [Serializable]
    public class CustomersPreferencesRecipeRarityData
    {
        [SerializeField] private Rarity recipeRarity;
        [SerializeField] private int selectionWeight;
        
        public Rarity RecipeRarity => recipeRarity;
        public int SelectionWeight => selectionWeight;
    }
}
