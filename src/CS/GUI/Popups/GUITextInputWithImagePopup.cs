/*
 * A text-input popup that also shows a sprite and, every frame, a character count out of 280, such
 * as "12/280" for twelve characters.
 */
using CS.GUI.Popups;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.Popups
{
    public class GUITextInputWithImagePopup : GUITextInputPopup
    {
        [SerializeField] private Image image;
        [SerializeField] private Text counter;

        public void Show(Sprite sprite, string title = "", string description = "", string acceptInfo = "",
                         string cancelInfo = "", Action<string> onAccept = null, Action onCancel = null,
                         bool canAccept = true, bool canCancel = true, string InputDefaultText = "")
        {
            base.Show(title, description, acceptInfo, cancelInfo, () => onAccept?.Invoke(InputFieldObj.text), onCancel, "", "", "", "", canAccept, canCancel);
            // Set after base.Show, so any text from an earlier use is replaced by the given
            // default.
            InputFieldObj.text = InputDefaultText;
            image.sprite = sprite;
        }

        void Update()
        {
            // Rebuilt every frame while the popup is active, from the field's current length.
            counter.text = InputFieldObj.text.Length.ToString() + "/" + 280;
        }
    }
}
