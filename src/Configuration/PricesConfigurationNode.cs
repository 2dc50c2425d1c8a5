/*
 * Wraps one PricesConfigurationData instance in a configuration asset, readable through a getter
 * of the same name.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "PricesConfigurationNode", menuName = "Configuration/PricesConfigurationNode")]
    public class PricesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private PricesConfigurationData pricesConfigurationData = null;

        public PricesConfigurationData PricesConfigurationData => pricesConfigurationData;
    }
}
