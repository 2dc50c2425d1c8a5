/*
 * Maps the number of ingredients in a maki roll to cut info: how many pieces the roll yields and a
 * recommended cut size. The private MakiCutConfigurations list is filled through
 * ListAggregatePropertyInitializer from SushiMakiCutConfigurationNode by default. Both public
 * getters go through TryGetCutInfo's linear scan.
 */
using System;
using System.Collections.Generic;
using AssetBundles;
using Sushi;
using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiMakiCutConfigurationNode))]
    public class SushiMakiCutsConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        List<MakiCutInfo> MakiCutConfigurations { get; set; } = new List<MakiCutInfo>();

        [PropertyInitialize]
        public AssetBundleAssetReference MakiCutProjectorAssetRef { get; private set; }

        /// <summary>
        /// Never returns fewer than 2, so a configured NumberCutProducts of 1 or 0 still gives 2.
        /// An ingredient count with no entry throws InvalidOperationException instead of returning
        /// a default.
        /// </summary>
        public int GetNumberOfCutProductsForNumberIngredients(int ingredientsCount)
        {
            if (TryGetCutInfo(ingredientsCount, out var makiCutInfo))
            {
                return Mathf.Max(makiCutInfo.NumberCutProducts, 2);
            }
            
            throw new InvalidOperationException("Cannot Request number of cuts for a roll that is not in SushiMakiCutsConfiguration.");
        }

        /// <summary>
        /// Unlike the count lookup, this returns 0 rather than throwing when the entry is missing.
        /// </summary>
        public float GetRecommendedCutSize(int ingredientsCount)
        {
            if (TryGetCutInfo(ingredientsCount, out var makiCutInfo))
            {
                return makiCutInfo.RecommendedCutSize;
            }
            
            return 0f;
        }

        /// <summary>
        /// The first entry whose NumberIngredientsInRoll matches wins; makiCutInfo is null and the
        /// result false when none does.
        /// </summary>
        public bool TryGetCutInfo(int ingredientsCount, out MakiCutInfo makiCutInfo)
        {
            foreach (var cutInfo in MakiCutConfigurations)
            {
                if (cutInfo.NumberIngredientsInRoll == ingredientsCount)
                {
                    makiCutInfo = cutInfo;
                    return true;
                }
            }

            makiCutInfo = null;
            return false;
        }
    }
}
