/*
 * Keeps a single default kitchen id string on a configuration asset, readable through
 * DefaultKitchenId.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "GeneralKitchensConfigurationNode", menuName = "Configuration/General Kitchens Configuration")]
    public class GeneralKitchensConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string defaultKitchenId = null;

        public string DefaultKitchenId => defaultKitchenId;
    }
}
