/*
 * A popup with a text field whose accept callback receives the field's text at the moment accept
 * fires.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.Popups
{
    public class GUITextInputPopup : GUIPopup
    {
        [SerializeField] protected TMP_InputField InputFieldObj;

        public void Show(string title = "", string description = "", string acceptInfo = "",
                         string cancelInfo = "", Action<string> onAccept = null, Action onCancel = null, 
                         bool canAccept = true, bool canCancel = true)
        {
            // Input names are left empty so the defaults apply, and showCancel and showAccept keep
            // their default of true.
            base.Show(title, description, acceptInfo, cancelInfo, () => onAccept?.Invoke(InputFieldObj.text), onCancel, "", "", "", "", canAccept, canCancel);
        }
    }
}
