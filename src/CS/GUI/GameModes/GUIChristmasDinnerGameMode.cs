/*
 * Christmas Dinner options panel with two sliders (game time and cardboard count) and a tutorial
 * arrow. Their bounds and defaults come from the ChristmasDinnerConfigurationData instance cached
 * in Init. The game-time slider moves in steps of SettingsValueMultiplier, so its bounds, default
 * and stored value are all divided by it, and Play multiplies the value back. Show restores the
 * values from PlayerPrefs and Hide stores them. Play builds a ChristmasDinnerData and hands it to
 * the menu with the configured kitchen ID.
 */
namespace CS.GUI.GameModes
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIChristmasDinnerGameMode : GUIGameMode
    {
        private const string TutorialSelectionPrefID = "ChristmasDinnerTutorialSelectionPrefID";
        private const string GameTimeSelectionPrefID = "ChristmasDinnerGameTimePrefID";
        private const string CardboardNumberPrefID = "ChristmasDinnerCardboardNumberPrefID";
        /// <summary>
        /// For example, a configured MaxGameTime of 300 gives a slider maximum of 60, and a slider
        /// value of 60 turns back into 300 in Play.
        /// </summary>
        private const int SettingsValueMultiplier = 5;

        [SerializeField]
        private Slider gameTimeSelection;
        [SerializeField]
        private Slider cardboardsNumberSelection;
        [SerializeField]
        private GUISettingsArrows tutorialSelection;

        private ChristmasDinnerConfigurationData configurationData;

        public override void Init()
        {
            // Must run before Show, which reads the bounds and defaults from this cached instance.
            configurationData = ChristmasDinnerConfigurationData.Instance;
        }

        protected override void Play()
        {
            // The slider value is cast to int before scaling, so 12 becomes a game time of 60.
            var gameTime                = (int)gameTimeSelection.value * SettingsValueMultiplier;
            var cardboardsNumber        = (int)cardboardsNumberSelection.value;
            // This panel always requests time-attack mode.
            bool isTimeAttack           = true;
            bool tutorialEnabled        = tutorialSelection.Value == 1;

            var dinnerPreferences = new ChristmasDinnerData(gameTime, cardboardsNumber, isTimeAttack, tutorialEnabled);
            GUIMenu.Me.GameModesUI.ChristmasDinner(configurationData.KitchenID, dinnerPreferences);
        }

        public override void Show()
        {
            // Bounds are set before the values are restored, so a stored value outside the current
            // configured range is clamped by the slider.
            gameTimeSelection.minValue = configurationData.MinGameTime / SettingsValueMultiplier;
            gameTimeSelection.maxValue= configurationData.MaxGameTime / SettingsValueMultiplier;
            cardboardsNumberSelection.minValue = configurationData.MinCardboardsNumber;
            cardboardsNumberSelection.maxValue= configurationData.MaxCardboardsNumber;

            base.Show();
            cardboardsNumberSelection.value = PlayerPrefs.GetInt(CardboardNumberPrefID, configurationData.DefaultCardboardsNumber);
            // The stored float is the slider step, not the game time, and its default is
            // DefaultGameTime divided the same way as the bounds above.
            gameTimeSelection.value = PlayerPrefs.GetFloat(GameTimeSelectionPrefID, configurationData.DefaultGameTime / SettingsValueMultiplier);
            tutorialSelection.Value = PlayerPrefs.GetInt(TutorialSelectionPrefID, 1);

            // If the accept button is still held when the panel opens under joystick control,
            // focus starts on the second visible selectable.
            if (Game.Input.JoystickControl && Game.Input.UIAccept.GetButton())
            {
                SetNavigation(1);
            }
        }

        public override void Hide()
        {
            base.Hide();

            // The cardboard count is stored as an int, while the game time is stored as the raw
            // slider step in a float.
            PlayerPrefs.SetInt(CardboardNumberPrefID, (int)cardboardsNumberSelection.value);
            PlayerPrefs.SetFloat(GameTimeSelectionPrefID, gameTimeSelection.value);
            PlayerPrefs.SetInt(TutorialSelectionPrefID, tutorialSelection.Value);
        }
    }
}
