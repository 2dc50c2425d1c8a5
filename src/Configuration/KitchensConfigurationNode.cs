/*
 * Stores a list of KitchenData entries on a configuration asset and returns that same list, so all
 * callers share one collection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "KitchensConfigurationNode", menuName = "Configuration/Kitchens Configuration")]
    public class KitchensConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<KitchenData> kitchensDataCollection;

        public List<KitchenData> KitchensDataCollection => kitchensDataCollection;
    }
}
