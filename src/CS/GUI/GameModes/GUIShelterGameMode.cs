/*
 * Menu panel for the shelter mode, built on the DLC panel. Show sets the DLC id and shows the
 * tutorial row only once the shelter tutorial has been completed. It then checks ownership and
 * restores the tutorial arrow from player prefs. Play starts the shelter kitchen with the arrow's
 * choice and fast delivery on.
 */
namespace CS.GUI.GameModes
{
    using BC.GamingPlatforms;

    using UnityEngine;
	
	public class GUIShelterGameMode : GUIDLCGameMode
	{
		private const string TutorialSelectionPrefID = "ShelterTutorialSelection";
		
		private const string SHELTER_DLC_ID = "shelter";

		[SerializeField] protected GUISettingsArrows tutorialSelection;

		[SerializeField] private GameObject tutorialSelectionParent;

		public override void Show()
		{
			DlcID = SHELTER_DLC_ID;
            SetTutorialSelectionState();
            
            base.Show();
			
			tutorialSelection.Value = PlayerPrefs.GetInt(TutorialSelectionPrefID, 1);
            
		}

		public override void Hide()
		{
			base.Hide();
			PlayerPrefs.SetInt(TutorialSelectionPrefID, tutorialSelection.Value);
		}

		private void SetTutorialSelectionState()
		{
			// Only a stored 1 counts as completed; a missing key reads as 0.
			var shelterTutorialCompleted = PlayerPrefs.GetInt("ShelterTutorialCompleted", 0) == 1;

			// if shelter tutorial is not completed, then disable "tutorial selection" field
			tutorialSelectionParent.SetActive(shelterTutorialCompleted);
		}

		protected override void ShowPlayView()
		{
			base.ShowPlayView();
			
			tutorialSelection.interactable = true;
		}

		protected override void Play()
		{
			GUIMenu.Me.GameModesUI.Shelter("ShelterKitchen", tutorialSelection.Value > 0, true);
		}
	}
}
