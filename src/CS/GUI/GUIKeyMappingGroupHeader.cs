/*
 * Sets a key-mapping group header's localized text field to the given string.
 */
namespace CS.GUI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIKeyMappingGroupHeader : MonoBehaviour
    {
        [SerializeField]
        private AutoLocalizedText headerText;

        public void SetText(string desiredText)
        {
            headerText.text = desiredText;
        }
    }
}
