/*
 * Sushi game-mode menu panel that sets its DLC identifier on show, restores the relax-mode and
 * tutorial selectors from PlayerPrefs, and writes them back on hide. The tutorial selector can
 * only be changed in the play view. Play starts the sushi kitchen with both choices.
 */
using CS.GUI;
using CS.GUI.GameModes;

namespace Sushi
{
    public class GUISushiGameMode : GUIDLCGameMode
    {
        private const string TutorialSelectionPrefID ="SushiTutorialSelection";
        private const string SUSHI_DLC_ID = "sushi";
        private const string SUSHI_RELAX_MODE_DEFAULT_VALUE = "SushiRelaxMode";

        [UnityEngine.SerializeField]
        protected GUISettingsArrows tutorialSelection;
        [UnityEngine.SerializeField]
        protected GUISettingsArrows timeConstraintSelection;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject tutorialSelectionParent;

        public override void Show()
        {
            // Assigned before base.Show runs, so the base panel can read the sushi identifier.
            DlcID = SUSHI_DLC_ID;
            tutorialSelectionParent.SetActive(true);
            base.Show();
            // Prefs are read after base.Show. Defaults are 0 for the time constraint (relax) and 1
            // for the tutorial (enabled).
            timeConstraintSelection.Value = UnityEngine.PlayerPrefs.GetInt(SUSHI_RELAX_MODE_DEFAULT_VALUE, 0);
            tutorialSelection.Value = UnityEngine.PlayerPrefs.GetInt(TutorialSelectionPrefID, 1);
        }
        
        public override void Hide()
        {
            base.Hide();
            UnityEngine.PlayerPrefs.SetInt(SUSHI_RELAX_MODE_DEFAULT_VALUE, timeConstraintSelection.Value);
            UnityEngine.PlayerPrefs.SetInt(TutorialSelectionPrefID, tutorialSelection.Value);
        }

        protected override void ShowPlayView()
        {
            base.ShowPlayView();
            tutorialSelection.interactable = true;
        }

        protected override void ShowBuyView()
        {
            base.ShowBuyView();
            tutorialSelection.interactable = false;
        }

        protected override void Play()
        {
            // A time-constraint value of 0 means relax mode, and any tutorial value above 0 turns
            // the tutorial on.
            var isRelaxMode = timeConstraintSelection.Value == 0;
            GUIMenu.Me.GameModesUI.Sushi("SushiKitchen", tutorialSelection.Value > 0, isRelaxMode);
        }
    }
}
