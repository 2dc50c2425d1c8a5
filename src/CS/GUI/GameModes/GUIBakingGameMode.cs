/*
 * Menu panel for the baking mode, built on the DLC panel. Show sets the DLC id before the base
 * class checks ownership, then restores the tutorial arrow from player prefs, and Hide writes the
 * arrow back. The arrow is locked in the buy view, and Play starts the baking kitchen with the
 * tutorial on when the arrow is above zero.
 */
namespace CS.GUI.GameModes
{
    using BC.GamingPlatforms;

    using UnityEngine;

    public class GUIBakingGameMode : GUIDLCGameMode
    {
        private const string TutorialSelectionPrefID = "BakingTutorialSelection";

        private const string BakingDlcId = "cakescookies";
        
        [SerializeField] protected GUISettingsArrows tutorialSelection;

        public override void Show()
        {
            DlcID = BakingDlcId;
            
            base.Show();
            
            // A missing pref reads as 1, so on a first visit the tutorial starts selected.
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
            GUIMenu.Me.GameModesUI.Baking("BakingKitchen", tutorialSelection.Value > 0);
        }
    }
}
