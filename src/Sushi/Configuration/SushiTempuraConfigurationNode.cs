/*
 * Unity asset that lists which products can be made into tempura, the recipe used for tempura, and
 * per-product localization id and icon overrides. Both override dictionaries are built from the
 * same entry list, so each entry supplies one product's id override and icon override together.
 */
using System.Collections.Generic;
using AssetBundles;
using Configuration;
using System;
using UnityEngine;

namespace Sushi.Configuration
{
    [CreateAssetMenu(fileName = "SushiTempuraConfigurationNode",
        menuName = "Configuration/Sushi/Sushi Tempura Configuration Node")]
    public class SushiTempuraConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Serializable]
        private class TempuraLocIdOverrideEntry
        {
            public int productId;
            public string tempuraLocIdOverride;
            public AssetBundleAssetReference tempuraIconOverride;
        }

        [SerializeField]
        private List<int> tempurableProductIds;

        [SerializeField]
        public SushiRecipe properTempuraRecipe;

        [SerializeField]
        private List<TempuraLocIdOverrideEntry> tempuredProductLocIdOverrides;

        #region Properties

        public IReadOnlyList<int> TempurableProductIds => tempurableProductIds;
        public SushiRecipe ProperTempuraRecipe => properTempuraRecipe;

        /// <summary>
        /// Builds a new dictionary on every access, so a caller reading it repeatedly should keep
        /// the result. Dictionary.Add throws ArgumentException if two entries share a productId.
        /// </summary>
        public Dictionary<int, string> TempuraLocIdOverrides
        {
            get
            {
                var result = new Dictionary<int, string>();
                foreach (var entry in tempuredProductLocIdOverrides)
                {
                    result.Add(entry.productId, entry.tempuraLocIdOverride);
                }

                return result;
            }
        }

        /// <summary>
        /// Follows the same per-access rebuild and duplicate-id rule as TempuraLocIdOverrides, but
        /// reads the icon field of each entry.
        /// </summary>
        public Dictionary<int, AssetBundleAssetReference> TempuraIconOverrides
        {
            get
            {
                var result = new Dictionary<int, AssetBundleAssetReference>();
                foreach (var entry in tempuredProductLocIdOverrides)
                {
                    result.Add(entry.productId, entry.tempuraIconOverride);
                }

                return result;
            }
        }

        #endregion
    }
}
