/*
 * Menu panel for the pizza mode, built on the DLC panel. It sets the DLC id before the ownership
 * check, restores and saves a tutorial arrow in player prefs, and locks the arrow in the buy view.
 * Play starts the pizza kitchen with the tutorial on when the arrow is above zero.
 */
namespace CS.GUI.GameModes
{
	using BC.GamingPlatforms;
	using UnityEngine;

	public class GUIPizzaGameMode : GUIDLCGameMode
	{
		private const string TutorialSelectionPrefID = "PizzaTutorialSelection";
		
		private const string PizzaDlcId = "pizza";
        
		[SerializeField] protected GUISettingsArrows tutorialSelection;

		public override void Show()
		{
			DlcID = PizzaDlcId;
			
			base.Show();
			tutorialSelection.Value = PlayerPrefs.GetInt(TutorialSelectionPrefID, 1);
		}

		public override void Hide()
		{
			base.Hide();
			PlayerPrefs.SetInt(TutorialSelectionPrefID, tutorialSelection.Value);
		}
		
		protected override void ShowBuyView()
		{
			base.ShowBuyView();
			tutorialSelection.interactable = false;
		}

		protected override void ShowPlayView()
		{
			base.ShowPlayView();
			
			tutorialSelection.interactable = true;
		}
		
		protected override void Play()
		{
			GUIMenu.Me.GameModesUI.Pizza("PizzaKitchen", tutorialSelection.Value > 0);
		}
	}
}
