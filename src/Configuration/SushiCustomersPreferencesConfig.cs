/*
 * Configuration of customer preference trends, whose get-only properties are filled through
 * PropertyInitialize with SushiCustomersPreferencesConfigNode as the default source. Its one
 * method looks up the selection weight for a recipe rarity in RecipeRarityDatas, so that list must
 * already be assigned when the method is called.
 */
using Sushi;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiCustomersPreferencesConfigNode))]
    public class SushiCustomersPreferencesConfig
    {
        [PropertyInitialize]
        public IReadOnlyList<AnimationCurve> IngredientTrendWaveCurves { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ProductType> AllowedProductTypes { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<int> ExcludedProductIds { get; private set; }

        [PropertyInitialize]
        public Vector2 TrendDurationRange { get; private set; }


        [PropertyInitialize]
        public IReadOnlyList<CustomersPreferencesRecipeRarityData> RecipeRarityDatas { get; private set; }

        [PropertyInitialize]
        public int TrendsCount { get; private set; }

        [PropertyInitialize]
        public float RandomIngredientWeight { get; private set; }

        [PropertyInitialize]
        public float TrendWeight { get; private set; }

        /// <summary>
        /// Returns false together with a weight of 0 when no entry has this rarity. Callers can
        /// therefore tell a missing rarity apart from a rarity configured with weight 0.
        /// </summary>
        public bool TryGetRecipeRaritySelectionWeight(Rarity rarity, out int selectionWeight)
        {
            // This linear scan takes the first matching entry, so any later duplicate of the same
            // rarity is ignored.
            var selectionData = RecipeRarityDatas.FirstOrDefault(x => x.RecipeRarity == rarity);
            selectionWeight = selectionData?.SelectionWeight ?? 0;
            return selectionData != null;
        }
    }
}
