/*
 * Menu panel for the Pelne Lor mode, gated by a DLC. Sliders for the time limit and star goal work
 * in steps of five, and two arrows choose the recipe set and the tutorial. Show sets the DLC id,
 * the slider ranges and the recipe labels before the base class checks ownership, then restores
 * all four settings from player prefs; Hide saves them. Play turns the slider steps back into
 * minutes and stars and starts the mode through the game modes window.
 */
using CS.Analytics.Events;
using FENRATRA.Analytics;
using FENRATRA.Analytics.Templates;

using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.GameModes
{
    using BC.GamingPlatforms;
    
    public class GUIPelneLorGameMode : GUIDLCGameMode
    {
        private const string tutorialSelectionPrefID    = "tutorialSelectionPrefID2";
        private const string recipeSelectionPrefID      = "recipeSelectionPrefID2";
        private const string pelnelorTimeLimitPrefID = "pelnelorTimeLimitPrefID";
        private const string pelnelorStarGoalPrefID  = "pelnelorStarGoalPrefID";
        
        private const string PelneLorDlcId = "dlc1";
        
        [SerializeField] protected GUISettingsArrows recipesSelection;
        [SerializeField] protected Slider            timeSelection;
        [SerializeField] protected Slider            starsSelection;
        [SerializeField] protected GUISettingsArrows tutorialSelection;

        /// <summary>
        /// Sliders hold values divided by this factor, so one slider step equals five minutes or
        /// five stars.
        /// </summary>
        private const int settingsValueMultiplier = 5;

        protected override void Play()
        {
            // For example, the default time step 4 gives 20 minutes and the default star step 2
            // gives 10 stars; the cast drops any fraction before multiplying.
            var timeInMinutes     = (int)timeSelection.value * settingsValueMultiplier;
            var starsTarget       = (int)starsSelection.value * settingsValueMultiplier;
            // Value 1 is the second of the two recipe labels set in Show; any other value gives
            // false.
            var classicRecipes    = recipesSelection.Value == 1;
            var tutorial          = tutorialSelection.Value == 1;
            
            GUIMenu.Me.GameModesUI.PelneLor("PelneLorKitchen", timeInMinutes, starsTarget, classicRecipes,
                tutorial);
        }

        public override void Show()
        {
            DlcID = PelneLorDlcId;
            
            // Ranges are set before the saved values are restored, so a restored value is clamped
            // by Slider into the current bounds.
            timeSelection.minValue = Constants.minTimeSet / settingsValueMultiplier;
            timeSelection.maxValue = Constants.maxTimeSet / settingsValueMultiplier;
            
            starsSelection.minValue = Constants.minStarCollect / settingsValueMultiplier;
            starsSelection.maxValue = Constants.maxStarCollect / settingsValueMultiplier;
            
            recipesSelection.TextValues = new string[2]
            {
                Localization.Get("gmode_DLC_01"),
                Localization.Get("gmode_DLC_01") + " & " + Localization.Get("kitchen_BaseKitchen")
            };
            
            base.Show();
            
            // Restored after base.Show. Missing prefs fall back to 1 for both arrows, and to steps
            // 4 and 2 for the sliders.
            recipesSelection.Value = PlayerPrefs.GetInt(recipeSelectionPrefID, 1);
            tutorialSelection.Value = PlayerPrefs.GetInt(tutorialSelectionPrefID, 1);
            timeSelection.value = PlayerPrefs.GetFloat(pelnelorTimeLimitPrefID, 4);
            starsSelection.value = PlayerPrefs.GetFloat(pelnelorStarGoalPrefID, 2);
            
            if (Game.Input.JoystickControl && Game.Input.UIAccept.GetButton())
            {
                SetNavigation(1);
            }
        }

        public override void Hide()
        {
            base.Hide();
            PlayerPrefs.SetInt(recipeSelectionPrefID, recipesSelection.Value);
            PlayerPrefs.SetInt(tutorialSelectionPrefID, tutorialSelection.Value);
            // Slider values are stored as step counts, not as minutes or stars.
            PlayerPrefs.SetFloat(pelnelorTimeLimitPrefID, timeSelection.value );
            PlayerPrefs.SetFloat(pelnelorStarGoalPrefID, starsSelection.value );
        }
        
        protected override void ShowBuyView()
        {
            // In the buy view all four controls are locked, and the play view unlocks them again.
            base.ShowBuyView();
            tutorialSelection.interactable = starsSelection.interactable = 
                timeSelection.interactable = recipesSelection.interactable = false;
        }

        protected override void ShowPlayView()
        {
            base.ShowPlayView();
            tutorialSelection.interactable = starsSelection.interactable = 
                timeSelection.interactable = recipesSelection.interactable = true;
        }
    }
}
