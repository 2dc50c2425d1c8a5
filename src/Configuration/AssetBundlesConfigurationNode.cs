/*
 * Asset holding asset bundle lists, created from Unity's Configuration > Asset Bundles
 * Configuration menu and filled in the Inspector. Its four serialized lists are exposed through
 * getters that return the list objects themselves. Any code that adds to or removes from a
 * returned list therefore changes what every other reader of this asset sees.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "AssetBundlesConfigurationNode", menuName = "Configuration/Asset Bundles Configuration")]
    public class AssetBundlesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<string> alwaysLoadedAssetBundles;
        [SerializeField]
        private List<SceneAssetBundleConfigurationData> sceneAssetBundleDataCollection;
        [SerializeField]
        private List<AssetBundleMappingConfigurationData> assetBundleMappingDataCollection;
        [SerializeField]
        private List<ContentAssetBundleConfigurationData> contentAssetBundleDataCollection;

        public List<string> AlwaysLoadedAssetBundles => alwaysLoadedAssetBundles;
        public List<SceneAssetBundleConfigurationData> SceneAssetBundleDataCollection => sceneAssetBundleDataCollection;
        public List<AssetBundleMappingConfigurationData> AssetBundleMappingDataCollection => assetBundleMappingDataCollection;
        public List<ContentAssetBundleConfigurationData> ContentAssetBundleDataCollection => contentAssetBundleDataCollection;
    }
}
