/*
 * Tempura configuration filled by the property initializer. It holds the tempurable product ids,
 * the proper recipe, and per-id text and icon overrides.
 */
using System.Collections.Generic;
using AssetBundles;
using Configuration;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiTempuraConfigurationNode))]
    public class SushiTempuraConfiguration
    {
        [PropertyInitialize]
        public List<int> TempurableProductIds { get; private set; }
        [PropertyInitialize]
        public SushiRecipe ProperTempuraRecipe { get; private set; }
                
        [PropertyInitialize]
        public Dictionary<int, string> TempuraLocIdOverrides { get; private set; }
        [PropertyInitialize]
        public Dictionary<int, AssetBundleAssetReference> TempuraIconOverrides { get; private set; }

        /// <summary>
        /// A linear Contains over the list, false for ids that are not listed.
        /// </summary>
        public bool IsProductTempurable(int productId) => TempurableProductIds.Contains(productId);
    }
}
