/*
 * Reusable arrows row for a list of custom settings. SetData binds it to a name key, an index and
 * texts, and every value notification is raised again with that index, so one handler can serve
 * many rows.
 */
using System;

namespace CS.GUI
{
    public class GUISettingsArrowsCustomizable : GUISettingsArrows
    {
        public event Action<int, int> OnValueChangedWithPref;
                
        public int Index { get; private set; }

        /// <summary>
        /// Two-option texts used when SetData gets no textValues.
        /// </summary>
        private string[] defaultTextValues = { "setting_off", "setting_on" };

        [UnityEngine.SerializeField] private AutoLocalizedText nameField;

        public void SetData(string nameLocID, int customIndex, int currentValue, string[] textValues = null)
        {
            // The key is assigned before Reload so the label localizes the new name.
            nameField.text = nameLocID;
            Index = customIndex;
            nameField.Reload();

            if (textValues != null)
                TextValues = textValues;
            else
                TextValues = defaultTextValues;

            // The setter skips an equal value, so the new texts are drawn here for it.
            if (Value == currentValue)
                UpdateValue();
            else
                Value = currentValue;
        }

        protected override void OnValueChanged() 
        {
            base.OnValueChanged();
            OnValueChangedWithPref?.Invoke(Value, Index);
        }
    }
}
