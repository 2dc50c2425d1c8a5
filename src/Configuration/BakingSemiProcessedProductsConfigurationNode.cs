/*
 * Configuration asset holding semi-processed product definitions, starting empty, and exposing
 * them as an IReadOnlyList so callers cannot add or remove through the getter.
 */
using System.Collections.Generic;
using UnityEngine;
using Baking;

namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingSemiProcessedProductsConfigurationNode", menuName = "Configuration/Baking/Semi Processed Products Configuration Node")]
    public class BakingSemiProcessedProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<SemiProcessedProductDefinition> semiProcessedProductDefinitions = new List<SemiProcessedProductDefinition>();

        public IReadOnlyList<SemiProcessedProductDefinition> SemiProcessedProductDefinitions => semiProcessedProductDefinitions;
    }
}
