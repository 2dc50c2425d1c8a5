/*
 * A text-input popup for naming a new save. Each time the object is enabled, it subscribes to a
 * gamepad input handler's WindowClosed event, opens that handler's text window, focuses the input
 * field and fills it with a timestamped default name. Text returned from the window replaces the
 * field. An empty result closes the popup and fires the callbacks collected from Show. Update
 * enables Accept every frame only for a non-empty name that does not start with '.'.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.Popups
{
    public class GUINewSaveNamePopup : GUITextInputPopup
    {
        private Action screenKeyboardClosed;

        private GUISteamGamepadInputHandler gamepadInputHandler;

        /// <summary>
        /// Created on first use, so the handler's Init runs once per popup instance.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                if(gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }

                return gamepadInputHandler;
            }
        }

        public void Show(string title = "", string description = "", string acceptInfo = "",
                         string cancelInfo = "", Action<string> onAccept = null, Action onCancel = null,
                         bool canAccept = true, bool canCancel = true,
                         Action onScreenKeyboardClosed = null)

        {
            // Added before base.Show activates the object and triggers OnEnable. Because it uses
            // +=, callbacks build up across Show calls until OnDisable clears them.
            screenKeyboardClosed += onScreenKeyboardClosed;

            // The wrapper reads the field when accept fires, so the player's edits are what the
            // callback receives.
            base.Show(title, description, acceptInfo, cancelInfo,
                      () => onAccept?.Invoke(InputFieldObj.text), onCancel, "", "", "", "", canAccept, canCancel);
        }

        private void OnEnable()
        {
            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;

            GamepadInputHandler.OpenWindow(string.Empty);

            EventSystem.current.SetSelectedGameObject(InputFieldObj.gameObject);
            // Set on every enable, so a reopened popup gets a fresh name rather than the previous
            // text.
            InputFieldObj.text = GenerateSaveName();
        }

        private void OnDisable()
        {
            screenKeyboardClosed = null;
            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
        }

        private void OnGamepadInputReceived(string desiredInput)
        {
            // A null or empty result counts as the window closing without a name.
            if(string.IsNullOrEmpty(desiredInput))
            {
                screenKeyboardClosed?.Invoke();
                Hide();
                return;
            }

            InputFieldObj.text = desiredInput;
        }

        private void Update()
        {
            // For example, "" and ".save" disable Accept, while "a.b" enables it.
            bool isInteractable = InputFieldObj.text.Length != 0 && !(InputFieldObj.text.Length > 0 && InputFieldObj.text[0] == '.');
            btnAccept.interactable = isInteractable;
        }

        private string GenerateSaveName()
        {
            // The name is the localized prefix, a dot, then year-month-day, hours-minutes-seconds
            // and tenths of a second, formatted with the current culture.
            return Localization.Get("savegame_defaultFilePrefix") + "." + DateTime.Now.ToString("yyyy-MM-dd.HH-mm-ss.f", CultureInfo.CurrentCulture);
        }
    }
}
