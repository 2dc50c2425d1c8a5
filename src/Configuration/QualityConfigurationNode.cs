/*
 * Keeps an array of asset bundle asset references and builds a new List from it on every read, so
 * adding, removing or replacing items in that list leaves the array as it was. A null array makes
 * the List constructor throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{

    [CreateAssetMenu(fileName = "QualityConfigurationNode", menuName = "Configuration/Quality Configuration Node")]
    public class QualityConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private AssetBundles.AssetBundleAssetReference[] postProcessingProfileAssetReferences;

        public List<AssetBundles.AssetBundleAssetReference> PostProcessingProfileAssetReferences => new List<AssetBundles.AssetBundleAssetReference>(postProcessingProfileAssetReferences);
    }
}
