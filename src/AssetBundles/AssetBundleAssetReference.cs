/*
 * Holds a serializable pair of bundle name and asset name, and loads that asset through the global
 * Game.AssetBundles loader.
 */
using System;
using UnityEngine;

namespace AssetBundles
{
    [Serializable]
    public class AssetBundleAssetReference
    {
        [SerializeField]
        private string assetBundleName = default;

        [SerializeField]
        private string assetName = default;

        public string AssetBundleName => assetBundleName;

        public string AssetName => assetName;

        /// <summary>
        /// Counts as empty only when both names are null or empty, so a reference with just one
        /// name set is not empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(assetBundleName) && string.IsNullOrEmpty(assetName);


        public bool AreAssetBundlesReady()
        {
            return Game.AssetBundles != null && !Game.AssetBundles.IsLoadingAnyAssetBundle;
        }

        public T LoadAsset<T>() where T : UnityEngine.Object
        {
            return Game.AssetBundles.LoadAsset<T>(AssetBundleName, AssetName);
        }
    }
}
