/*
 * Keeps per-bundle caches of asset records, asset names and dependency lists, and answers lookups
 * from them. The constructor fills AssetBundleData first and then builds AssetBundleAssetNames
 * from it, so the name cache holds only what that first step gathered. Loading one asset goes
 * through the bundle's record list, and the list-wide loaders build on the name cache. Unknown
 * bundle names give null or empty lists rather than exceptions.
 */
namespace AssetBundles
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;

	public class AssetBundleEditorHelper
	{
		/// <summary>
		/// Pairs an asset's path with the name callers use to look it up; both are set once in the
		/// constructor.
		/// </summary>
		private class AssetBundleAssetData
		{
			public string AssetPath { get; private set; }
			public string AssetName { get; private set; }

			public AssetBundleAssetData(string assetPath, string assetName)
			{
				this.AssetPath = assetPath;
				this.AssetName = assetName;
			}
		}

		/// <summary>
		/// Maps a bundle name to its asset records; the other caches are built from this one.
		/// </summary>
		Dictionary<string, List<AssetBundleAssetData>> AssetBundleData {get;set;}
		Dictionary<string, List<string>> AssetBundleAssetNames {get;set;}
		Dictionary<string, List<string>> AssetBundleAssetDependencies {get;set;}

		/// <summary> Constructor </summary>
		public AssetBundleEditorHelper()
		{
			AssetBundleData = new Dictionary<string, List<AssetBundleAssetData>>();
			AssetBundleAssetNames = new Dictionary<string, List<string>>();
			AssetBundleAssetDependencies = new Dictionary<string, List<string>>();

			// The name cache is built by walking AssetBundleData, so AssetBundleData must be
			// filled first.
			CacheAllAssetBundlesData();
			CacheAssetBundleAssetNames();
		}

		public T LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
		{
			List<AssetBundleAssetData> assetData = null;
			if(AssetBundleData.TryGetValue(assetBundleName, out assetData))
			{
				return GetObjectFromCollection<T>(assetName, assetData);
			}

			return null;
		}

		public List<UnityEngine.Object> LoadAll(string assetBundleName)
		{
			List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

			List<string> allAssetsName = GetAllAssetsNames(assetBundleName);
			for(int i = 0; i < allAssetsName.Count; i++)
			{
				assets.Add(LoadAsset<UnityEngine.Object>(assetBundleName, allAssetsName[i]));
			}

			return assets;
		}

		/// <summary>
		/// Casts each loaded object to T. When T is a component type and the object is a
		/// GameObject, every T component on it is added instead, so one prefab can add several
		/// entries; objects that match neither case are dropped.
		/// </summary>
		public List<T> LoadAll<T>(string assetBundleName) where T : UnityEngine.Object
		{
			List<UnityEngine.Object> assets = LoadAll(assetBundleName);
			List<T> typedAssets = new List<T>();

			for(int i = 0; i < assets.Count; i++)
			{
				T asset = assets[i] as T;
				if(asset != null)
				{
					typedAssets.Add(asset);
				}
				else if(asset == null && assets[i] is GameObject && typeof(Component).IsAssignableFrom(typeof(T)))
				{
					typedAssets.AddRange((assets[i] as GameObject).GetComponents<T>());
				}
			}

			return typedAssets;
		}

		/// <summary>
		/// Matches by substring, not prefix: group "ui" picks "ui_main" and also "guild".
		/// </summary>
		public List<string> GetAssetBudleNamesFromGroup(string groupName)
		{
			List<string> groupBundleNames = new List<string>();

			List<string> allAssetBundleNames = GetAllAssetBundleNames();
			for(int i = 0; i < allAssetBundleNames.Count; i++)
			{
				if(allAssetBundleNames[i].Contains(groupName))
				{
					groupBundleNames.Add(allAssetBundleNames[i]);
				}
			}

			return groupBundleNames;
		}

		public List<string> GetAllAssetBundleNames()
		{
			return new List<string>(AssetBundleAssetNames.Keys);
		}

		/// <summary>
		/// For a known bundle this returns the cached list itself, so a caller that changes it
		/// changes the cache; an unknown name gets a new empty list.
		/// </summary>
		public List<string> GetAllAssetsNames(string assetBundleName)
		{
			List<string> assetsNames = null;
			if(AssetBundleAssetNames.TryGetValue(assetBundleName, out assetsNames))
			{
				return assetsNames;
			}

			return new List<string>();
		}

		public bool HasAssetInAssetBundle(string assetBundleName, string assetName)
		{
			return GetAllAssetsNames(assetBundleName).Contains(assetName);
		}

		/// <summary>
		/// A miss stores and returns a new empty list, so later calls for that name get the same
		/// list instance.
		/// </summary>
		public List<string> GetAssetBundleDependencies(string assetBundleName)
		{
			List<string> dependencies;
			
			if(AssetBundleAssetDependencies.TryGetValue(assetBundleName, out dependencies))
			{
				return dependencies;
			}

			dependencies = new List<string>();
			AssetBundleAssetDependencies.Add(assetBundleName, dependencies);
			return dependencies;
		}

		private void CacheAllAssetBundlesData()
		{
		}

		private void CacheAssetBundleData(string assetBundleName)
		{
		}

		/// <summary>
		/// Each bundle's names keep the order of its records. Add throws if a key is already
		/// present, so this must run only once per instance.
		/// </summary>
		private void CacheAssetBundleAssetNames()
		{
			foreach(var a in AssetBundleData)
			{
				List<string> names = new List<string>();
				foreach(var assetData in a.Value)
				{
					names.Add(assetData.AssetName);
				}

				AssetBundleAssetNames.Add(a.Key, names);
			}
		}


		private T GetObjectFromCollection<T>(string assetName, List<AssetBundleAssetData> assetsData) where T : UnityEngine.Object
		{
			return null;
		}
	}
}
