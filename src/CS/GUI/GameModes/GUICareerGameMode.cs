/*
 * Career-mode options panel: it fills the kitchen selector with the kitchens tied to the Career
 * state and restores the tutorial, kitchen and time-limit arrow values from PlayerPrefs on Show.
 * It saves those values back on Hide. On Play it passes the chosen kitchen and two flags to the
 * menu's BaseCareer call. The tutorial row is active only when the kitchen selector's callback
 * reports 0. A kitchen change rebuilds the vertical navigation so that it follows the current set
 * of visible rows.
 */
namespace CS.GUI.GameModes
{
    using System.Linq;
    using UnityEngine;

    public class GUICareerGameMode : GUIGameMode
    {
        private const string TUTORIAL_SELECTION_PREF_ID = "tutorialSelectionPrefID";
        private const string KITCHEN_SELECTION_PREF_ID  = "kitchenSelectionPrefID";
        private const string RECIPE_TIME_CONSTRAINT_PREF_ID   = "baseGameCheckRecipeTime";

        [SerializeField, Header("Career Mode Data")]
        protected GUIDifficultySelection difficultySelection;

        [SerializeField]
        protected GUIKitchenSceneSelection sceneSelection;

        [SerializeField]
        protected GUISettingsArrows tutorialSelection;

        [SerializeField]
        protected GUISettingsArrows timeConstraintSelection;

        [SerializeField]
        private GameObject tutorialSelectionParent;

        private readonly GameState[] thisGameTypes = new GameState[] { GameState.Career };
        private string selectedKitchenID;

        protected override void Play()
        {
            // The tutorial is on only if its row is active and the arrow is at 1, so a hidden row
            // that still holds 1 yields false.
            var enableTutorial    = (tutorialSelectionParent.activeInHierarchy) && (tutorialSelection.Value == 1);
            // Arrow value 0 means the time limit is on, which matches the default of 0 restored in
            // Show.
            var enableTimeLimit   = timeConstraintSelection.Value == 0;
            GUIMenu.Me.GameModesUI.BaseCareer(sceneSelection.SelectedKitchenID, 0, enableTutorial, enableTimeLimit);
        }

        public override void Init()
        {
            base.Init();

            // Only the first entry of thisGameTypes picks which kitchens are listed, while the
            // whole array is also passed to the selector.
            sceneSelection.SetKitchenIDs(Game.Configurations.Common.Kitchens.GetAllKitchenIDsWithGameMode(thisGameTypes.FirstOrDefault()), thisGameTypes, SetTutorialSelectionActivity);
            sceneSelection.Arrows.OnValueChanged += Arrows_OnValueChanged;
        }

        private void Arrows_OnValueChanged(int value)
        {
            // The tutorial row may have appeared or vanished, so the chain is rebuilt; under
            // joystick control index 2 of the visible list gets focus.
            SetNavigation(2);
        }

        public override void Show()
        {
            base.Show();

            // Defaults on first use: tutorial on (1), kitchen index 1, time limit on (0).
            tutorialSelection.Value     = PlayerPrefs.GetInt(TUTORIAL_SELECTION_PREF_ID, 1);
            sceneSelection.Value        = PlayerPrefs.GetInt(KITCHEN_SELECTION_PREF_ID, 1);
            timeConstraintSelection.Value = PlayerPrefs.GetInt(RECIPE_TIME_CONSTRAINT_PREF_ID, 0);

            // If the accept button is still held when the panel opens under joystick control,
            // focus starts at the second visible selectable.
            if (Game.Input.JoystickControl && Game.Input.UIAccept.GetButton())
            {
                SetNavigation(1);
            }
        }

        public override void Hide()
        {
            base.Hide();

            PlayerPrefs.SetInt(TUTORIAL_SELECTION_PREF_ID, tutorialSelection.Value);
            PlayerPrefs.SetInt(KITCHEN_SELECTION_PREF_ID, sceneSelection.Value);
            PlayerPrefs.SetInt(RECIPE_TIME_CONSTRAINT_PREF_ID, timeConstraintSelection.Value);
        }

        private void SetTutorialSelectionActivity(int selectedKitchenId)
        {
            // Any non-zero value hides the whole tutorial row, which also removes it from
            // SetNavigation's list.
            tutorialSelectionParent.SetActive(selectedKitchenId == 0);

        }
    }
}
