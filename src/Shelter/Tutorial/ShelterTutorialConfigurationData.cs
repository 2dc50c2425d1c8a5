/*
 * Serializable, read-only settings for one tutorial: its id, whether it appears in the tutorials
 * window, and whether it is a base or an additional tutorial. It also holds localization ids for
 * its title and message and an attached image reference. Values are set in the inspector and read
 * through getters.
 */
using AssetBundles;
using UnityEngine;

namespace Shelter.Tutorial
{
	[System.Serializable]
	public class ShelterTutorialConfigurationData
	{
		[HideInInspector] private string name = null;
		[SerializeField] private string tutorialID = null;
		[SerializeField] private bool showInTutorialsWindow = true;
		[SerializeField] private bool isBaseTutorial = false;
		[SerializeField] private bool isAdditionalTutorial = false;
		[SerializeField] private string tutorialTitleLocID = null;
		[SerializeField] private string tutorialMsgTutorialMsgLocalizationID = null;
		[SerializeField] private AssetBundleAssetReference attachedImage = null;		

		public AssetBundleAssetReference AttachedImage { get { return this.attachedImage; } }

		public string TutorialID { get { return this.tutorialID; } }

		public bool ShowInTutorialsWindow { get { return this.showInTutorialsWindow; } }

		public bool IsBaseTutorial { get { return this.isBaseTutorial; } }

		public bool IsAdditionalTutorial { get { return this.isAdditionalTutorial; } }

		public string TutorialTitleID { get { return this.tutorialTitleLocID; } }

		public string TutorialMsgLocalizationID { get { return this.tutorialMsgTutorialMsgLocalizationID; } }

		/// <summary>
		/// Copies the tutorial id into name, so both fields hold the same string.
		/// </summary>
		public void UpdateName()
		{
			this.name = this.tutorialID;
		}
	}
}
