/*
 * A serializable pair linking an asset bundle name to an AssetBundleType. Unity serialization sets
 * the fields, and code can only read them.
 */
using Sushi;

using UnityEngine;

namespace Configuration
{
	[System.Serializable]
	public class AssetBundleMappingConfigurationData
	{
		[SerializeField]
		string assetBundleName;

		[SerializeField]
		AssetBundleType assetBundleType;

		public string AssetBundleName => assetBundleName;
		public AssetBundleType AssetBundleType => assetBundleType;
	}
}
