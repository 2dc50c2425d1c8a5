/*
 * On Start, replaces the sibling arrows control's options with one entry per connected display and
 * redraws it.
 */
using UnityEngine;

namespace CS.GUI
{
    [RequireComponent(typeof(GUISettingsArrows))]
    public class GUISettingsArrowsDefaultMonitorAddon : MonoBehaviour
    {
        private GUISettingsArrows guiSettingsArrows;

        private void Start()
        {
            guiSettingsArrows = GetComponent<GUISettingsArrows>();
            
            SetDisplays();
        }

        private void SetDisplays()
        {
            guiSettingsArrows.TextValues = new string[Display.displays.Length];
            
            for (int i = 0; i < Display.displays.Length; i++)
                guiSettingsArrows.TextValues[i] = $"Display {(i + 1)}";

            guiSettingsArrows.UpdateValue();
        }
    }
}
