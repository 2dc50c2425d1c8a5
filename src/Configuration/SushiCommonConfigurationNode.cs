/*
 * Wraps a single SushiTimeConfigurationData object as a serialized field and exposes it through
 * the read-only TimeData property.
 */
using Sushi;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiCommonConfigurationNode",
        menuName = "Configuration/Sushi/Common Configuration Node")]
    public class SushiCommonConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private SushiTimeConfigurationData timeData;
        public SushiTimeConfigurationData TimeData => timeData;
    }
}
