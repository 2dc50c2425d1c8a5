/*
 * Creates an asset listing cheese resource asset bundle names, exposed read-only over the
 * underlying list, which starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaCheeseResourcesConfigurationNode",
        menuName = "Configuration/Pizza/Cheese Resources Configuration Node")]
    public class PizzaCheeseResourcesConfigurationNode : ScriptableObjectConfigurationNode
    {
        public IReadOnlyList<string> CheeseResourcesAssetBundleNames => cheeseResourcesAssetBundleNames;

        [SerializeField]
        private List<string> cheeseResourcesAssetBundleNames = new List<string>();
    }
}
