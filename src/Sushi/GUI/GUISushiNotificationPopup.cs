/*
 * A notification window. OpenWindow sets the localized text, stores an optional callback and opens
 * the window. Any close, including one triggered by a left click read in Update, runs the stored
 * callback after the base close.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI {
    public class GUISushiNotificationPopup : GUIGenericWindow {
        [SerializeField] private AutoLocalizedTextMeshProUGUI contentText;

        private Action onClose;

        public void OpenWindow(string contentLocId, Action onClose = null) {
            contentText.text = contentLocId;
            // Replaces any previous callback, so passing null clears it.
            this.onClose = onClose;

            OpenWindow();
        }

        public override void CloseWindow() {
            base.CloseWindow();
            onClose?.Invoke();
        }

        private void Update() {
            if (Game.Input.LeftClick.GetButtonDown()) {
                CloseWindow();
            }
        }
    }
}
