/*
 * Wraps a loaded AssetBundle with its name and caches its asset names, cut down to bare file names
 * with no folder or extension. HasAssetOfName can then match short names without calling into the
 * bundle.
 */
using System.Linq;

namespace AssetBundles
{
    using System.Collections.Generic;
    using UnityEngine;

    public class AssetBundleData
    {
        public string AssetBundleName { get; private set; }

        public AssetBundle AssetBundle { get; private set; }

        public List<string> AllAssetNames { get; private set; }


        public AssetBundleData(string assetBundleName, AssetBundle assetBundle)
        {
            AssetBundleName = assetBundleName;
            AssetBundle = assetBundle;

            CacheAllAssetNames();
        }


        /// <summary>
        /// Lowercases the query before the lookup, so "Icon" matches a cached "icon"; a null name
        /// throws.
        /// </summary>
        public bool HasAssetOfName(string assetName)
        {
            return AllAssetNames.Contains(assetName.ToLowerInvariant());
        }


        private void CacheAllAssetNames()
        {
            // A null bundle gives an empty name list, so every HasAssetOfName call returns false.
            string[] assetNames = AssetBundle != null ? AssetBundle.GetAllAssetNames() : new string[0];

            AllAssetNames = new List<string>(assetNames);

            for (int i = 0; i < AllAssetNames.Count; i++)
                AllAssetNames[i] = GetPureAssetName(AllAssetNames[i]);
        }

        /// <summary>
        /// Keeps the text between the last slash and the last dot: for "assets/ui/icon.png" the
        /// start is 9+1=10 and the dot is at 14, giving "icon"; with no slash the start is 0.
        /// </summary>
        private string GetPureAssetName(string fullAssetName)
        {
            int lastSlashIndex = fullAssetName.LastIndexOf('/') + 1;
            int lastDotIndex = fullAssetName.LastIndexOf('.');

            if (lastSlashIndex != -1 && lastDotIndex != -1)
                return fullAssetName.Substring(lastSlashIndex, lastDotIndex - lastSlashIndex);

            if (lastSlashIndex == -1 && lastDotIndex != -1)
                return fullAssetName.Substring(0, lastDotIndex);

            return fullAssetName;
        }
    }
}
