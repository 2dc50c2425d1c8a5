/*
 * Gathers one main-menu information popup entry from each UI configuration node and finds an entry
 * by content ID. Initialize is private and marked CustomInitialize, so the list is filled by
 * whatever invokes that attribute.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    public class UIConfigurations
    {
        public List<UIMainMenuInformationPopupConfigurationData> UIMainMenuInformationPopupConfigurationData { get; private set; } = new List<UIMainMenuInformationPopupConfigurationData>();

        /// <summary>
        /// SingleOrDefault returns null when no entry matches and throws when two entries share the
        /// same content ID.
        /// </summary>
        public UIMainMenuInformationPopupConfigurationData GetMainMenuInformationPopupConfigurationDataByContentID(string contentID)
        {
            return UIMainMenuInformationPopupConfigurationData.SingleOrDefault(value => value.ContentID == contentID);
        }

        [CustomInitialize]
        private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }

        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            foreach (UIConfigurationNode node in configurationNodesCollection.GetNodes<UIConfigurationNode>())
            {
                // Adds each node's entry as-is, so a node with a null entry adds null to the list.
                this.UIMainMenuInformationPopupConfigurationData.Add(node.UIMainMenuInformationPopupConfigurationData);
            }
        }
    }
}
