/*
 * Lists asset bundle names for visual effects on a configuration asset and returns the array
 * itself, so element changes are shared by all readers.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "VisualEffectsConfigurationNode", menuName = "Configuration/Visual Effects Configuration Node")]
    public class VisualEffectsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string[] visualEffectsAssetBundleNames = null;
        public string[] VisualEffectsAssetBundleNames => visualEffectsAssetBundleNames;
    }
}
