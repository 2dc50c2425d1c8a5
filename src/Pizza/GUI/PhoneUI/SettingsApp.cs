/*
 * Phone settings app that, each frame under joystick control, shows gamepad hints on its current
 * view using the "button_toggle" key.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Pizza.GUI.PhoneUI
{
    public class SettingsApp : MobileApp
    {
        protected override void Update()
        {
            base.Update();

            if (Game.Input.JoystickControl)
            {
                CurrentView.ShowHintsForGamepad(true, false,
                    false, "button_toggle");
            }
        }
    }
}
