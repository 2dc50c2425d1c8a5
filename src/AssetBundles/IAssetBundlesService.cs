/*
 * Declares a service that loads Unity asset bundles by name, returns typed assets from them, and
 * reports which bundles are loaded or still loading. Loading and reference-count decreases each
 * come as single-name and list overloads. Each takes an optional completion callback that defaults
 * to null. Assets can be looked up by AssetBundleType or by bundle name, and must derive from
 * UnityEngine.Object. Setup comes through the IInitializable base interface.
 */
namespace AssetBundles
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Initialization;
    using Object = UnityEngine.Object;

    public interface IAssetBundlesService : IInitializable
    {
        bool IsLoadingAnyAssetBundle { get; }

        List<string> GetAssetBundleDependencies(string assetBundleName);

        void InsertAssetBundleDependencies(List<string> assetBundleNames);

        void UnloadUnusedAssetBundles();

        void LoadAssetBundle(string assetBundleName, Action completed = null);

        void LoadAssetBundles(List<string> assetBundleNames, Action completed = null);

        void DecreaseAssetBundleReferenceCount(string assetBundleName, Action completed = null);

        void DecreaseAssetBundlesReferenceCount(List<string> assetBundleNames, Action completed = null);

        /// <summary>
        /// Returns an IEnumerator, so a caller can yield on it inside a Unity coroutine until
        /// loading settles.
        /// </summary>
        IEnumerator WaitUntilAllBundlesLoaded();

        List<string> GetAllAssetNames(AssetBundleType bundleType);

        T LoadAsset<T>(AssetBundleType type, string name) where T : Object;

        T LoadAsset<T>(string assetBundleName, string name) where T : Object;

        List<T> LoadAllAssets<T>(string assetBundleName) where T : Object;

        bool IsAssetBundleLoaded(string assetBundleName);

        bool IsLoadingAssetBundle(string assetBundleName);

        List<string> GetAllAssetBundleNames();
    }
}
