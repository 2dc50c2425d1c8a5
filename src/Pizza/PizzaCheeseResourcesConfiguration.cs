/*
 * Exposes a read-only list of cheese asset bundle names gathered from configuration nodes.
 */
using System.Collections.Generic;
using Configuration;

namespace Pizza
{
    [PropertyInitializeDefaultType(typeof(PizzaCheeseResourcesConfigurationNode))]
    public class PizzaCheeseResourcesConfiguration
    {
        /// <summary>
        /// The list is filled by ListAggregatePropertyInitializer. It starts as an empty list, so
        /// CheeseResourcesAssetBundleNames returns an empty view when nothing is configured.
        /// </summary>
        [PropertyInitialize(CustomPropertyName = "CheeseResourcesAssetBundleNames", 
            InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<string> cheeseResourcesAssetBundleNames { get; set; } = new List<string>();

        public IReadOnlyList<string> CheeseResourcesAssetBundleNames => cheeseResourcesAssetBundleNames;
    }
}
