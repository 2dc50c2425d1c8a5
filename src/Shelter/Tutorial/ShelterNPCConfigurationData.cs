/*
 * Serializable, read-only description of a shelter NPC: an id, normal and compact portrait asset
 * references, and localization keys for its name and affiliation. Values are set in the inspector
 * and exposed through getters.
 */
using AssetBundles;
using UnityEngine;

namespace Shelter.Tutorial
{
	[System.Serializable]
	public class ShelterNPCConfigurationData
	{
		[SerializeField] private int id = 0;
		public int Id { get { return this.id; } }

		[SerializeField] private AssetBundleAssetReference normalPortrait = null;
		public AssetBundleAssetReference NormalPortrait { get { return this.normalPortrait; } }

		[SerializeField] private AssetBundleAssetReference compactPortrait = null;
		public AssetBundleAssetReference CompactPortrait { get { return this.compactPortrait; } }

		[SerializeField] private string nameLoc = null;
		public string NameLoc { get { return this.nameLoc; } }

		[SerializeField] private string affiliationLocId = null;
		public string AffiliationLocId { get { return this.affiliationLocId; } }
	}
}
