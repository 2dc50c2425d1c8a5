/*
 * Stores product setup on a configuration asset: a content id, an asset bundle name, the ids of
 * products unlocked at start and groups of connected product ids. Each list is returned by
 * reference, so callers share the asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ProductsConfigurationNode", menuName = "Configuration/Products Configuration Node")]
    public class ProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string contentID = null;

        [SerializeField]
        private string productsAssetBundleName = null;

        [SerializeField]
        private List<int> unlockedAtStartProductsIDs = null;

        [SerializeField]
        private List<ConnectedProductsData> connectedProductsDataColection = null;

        public string ContentID => contentID;
        public string ProductsAssetBundleName => productsAssetBundleName;
        public List<int> UnlockedAtStartProductsIDs => unlockedAtStartProductsIDs;
        public List<ConnectedProductsData> ConnectedProductsDataColection => connectedProductsDataColection;

        /// <summary>
        /// Wrapping the int list in a class lets the Inspector edit a list of lists, which Unity
        /// does not serialize directly.
        /// </summary>
        [System.Serializable]
        public class ConnectedProductsData
        {
            [SerializeField]
            private List<int> connectedProductsIDs = null;

            public List<int> ConnectedProductsIDs => connectedProductsIDs;
        }
    }
}
