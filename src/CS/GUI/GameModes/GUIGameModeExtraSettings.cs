/*
 * Shows extra option arrows for specific kitchens. Each GameModeExtraSettingsData entry pairs a
 * kitchen ID with a list of PlayerPrefs keys and localization IDs. UpdateState records the
 * kitchen. If an entry matches, it fills one arrow per pref from PlayerPrefs, hides the spare
 * arrows and shows the panel; otherwise it hides the panel. Changes to an arrow come back through
 * Handle, which writes the value to the pref at that arrow's index for the current kitchen.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using LanleTix;
using CS.GUI;

namespace CS.GUI.GameModes
{
    public class GUIGameModeExtraSettings : MonoBehaviour
    {
        [SerializeField]
        private List<GameModeExtraSettingsData> gameModeToSettingNameIDs = new List<GameModeExtraSettingsData>();
        [SerializeField]
        private List<GUISettingsArrowsCustomizable> settings = new List<GUISettingsArrowsCustomizable>();

        private string currentSelectedKitchenID;
        /// <summary>
        /// Handle is added to every arrow so that each later change is saved, and then the starting
        /// kitchen's state is applied.
        /// </summary>
        public void Init(string startingKitchenID)
        {
            settings.ForEach(setting =>
            {
                setting.OnValueChangedWithPref += Handle;
            });
            UpdateState(startingKitchenID);
        }
        private void Handle(int value, int index)
        {

            // Only the first entry for the current kitchen is used, and the count check ignores
            // arrow indices past that entry's pref list.
            GameModeExtraSettingsData currentPrefData = gameModeToSettingNameIDs.Find(gamemodedata => gamemodedata.KitchenID == currentSelectedKitchenID);
            if (currentPrefData != null && currentPrefData.PrefsWithLocalization.Count > index)
            {
                PlayerPrefs.SetInt(currentPrefData.PrefsWithLocalization[index].Key, value);
            }
        }
        public void UpdateState(string currentKitchenID)
        {
            currentSelectedKitchenID = currentKitchenID;
            UpdateVisibility(currentKitchenID,UpdateTemplatesState);
        }
        private void UpdateTemplatesState()
        {
            GameModeExtraSettingsData currentGameModeSetting = gameModeToSettingNameIDs.Find(data => data.KitchenID == currentSelectedKitchenID);
            if (currentGameModeSetting == null)
            {
                return;
            }
            // Spare arrows are hidden before the used ones are filled; for example, with 4 arrows
            // and 2 prefs, arrows 3 and 2 are hidden and arrows 0 and 1 are shown.
            HandleTemplatesCount(currentGameModeSetting.PrefsWithLocalization.Count);
            UpdateTempatesData(currentGameModeSetting.PrefsWithLocalization);
        }
        private void UpdateTempatesData(List<GameModeExtraSettingsPrefLoc> prefsWithLocalization)
        {
            // There must be at least as many arrows as prefs, because each pref indexes settings
            // at its own position.
            for (int i = 0; i < prefsWithLocalization.Count; i++)
            {
                settings[i].gameObject.SetActive(true);
                // The arrow gets the localization ID, its own index (which Handle later receives)
                // and the stored value, or the entry's default if the key is unset.
                settings[i].SetData(prefsWithLocalization[i].Value,i, PlayerPrefs.GetInt(prefsWithLocalization[i].Key, prefsWithLocalization[i].DefaultValue));
            }
        }

        private void HandleTemplatesCount(int count)
        {
            for (int i = settings.Count - 1; i >= count; i--)
            {
                settings[i].gameObject.SetActive(false);
            }
        }

        private void UpdateVisibility(string currentKitchenID, System.Action OnBeforeMakeVisible)
        {
            // The matching check repeats the lookup by kitchen ID; the callback fills the arrows
            // before the panel is activated.
            var anyMatches = gameModeToSettingNameIDs.Any(data => data.KitchenID == currentKitchenID);
            if (anyMatches && OnBeforeMakeVisible != null)
            {
                OnBeforeMakeVisible();
            }
            gameObject.SetActive(anyMatches);
        }
    }
    /// <summary>
    /// Serialized mapping from one kitchen ID to the extra prefs shown for it.
    /// </summary>
    [System.Serializable]
    public class GameModeExtraSettingsData
    {
        [SerializeField]
        protected string kitchenID;

        [SerializeField]
        private List<GameModeExtraSettingsPrefLoc> gamemodePrefs = new List<GameModeExtraSettingsPrefLoc>();

        public string KitchenID
        {
            get { return kitchenID; }
        }

        public List<GameModeExtraSettingsPrefLoc> PrefsWithLocalization
        {
            get
            {
                return gamemodePrefs;
            }
        }
    }
    /// <summary>
    /// Key is used as the PlayerPrefs key and Value is passed to the arrow; NiceName returns Value
    /// run through Localization.Get.
    /// </summary>
    [System.Serializable]
    public class GameModeExtraSettingsPrefLoc : SerializablePair<string, string>
    {
        /// <summary>
        /// Used when the PlayerPrefs key has no stored value.
        /// </summary>
        [SerializeField]
        private int defaultValue;
        protected override string NiceName
        {
            get
            {
                return Localization.Get(value);
            }
        }
        public int DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }
    }
}
