/*
 * Stores a serialized list of Sushi.SushiBemarFillResourcesData entries and hands out the list
 * itself, so edits through SushiBemarFillResourcesDataCollection change the asset's data directly.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiBemarFillResourcesConfigurationNode",
        menuName = "Configuration/Sushi/Sushi Bemar Fill Resources Configuration Node")]
    public class SushiBemarFillResourcesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<Sushi.SushiBemarFillResourcesData> sushiBemarFillResourcesDataCollection;
        public List<Sushi.SushiBemarFillResourcesData> SushiBemarFillResourcesDataCollection => sushiBemarFillResourcesDataCollection;
    }
}
