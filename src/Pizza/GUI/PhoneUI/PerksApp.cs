/*
 * Runs the pizza perks phone app; on each frame under gamepad control it asks the current view to
 * show gamepad hints with both flags false.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Pizza.GUI.PhoneUI {

    [AddComponentMenu("UI Pizza Perks App")]
    public class PerksApp : MobileApp {

        protected override void Update() {
            base.Update();

            if (Game.Input.JoystickControl) {
                CurrentView.ShowHintsForGamepad(false, false);
            }
        }

    }
}
