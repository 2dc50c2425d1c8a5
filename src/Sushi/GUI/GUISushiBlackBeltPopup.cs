/*
 * A popup window that closes through its button or, under joystick control, through the UI cancel
 * input. Each frame it spins every listed transform about its local z axis.
 */
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI {
    public class GUISushiBlackBeltPopup : GUIGenericWindow {
        [SerializeField] private Button button;
        [SerializeField] private List<RotatingTransform> rotatingTransforms;

        protected override bool ShouldHideCursorForJoystick => true;

        [System.Serializable]
        private struct RotatingTransform {
            public Transform transform;
            public float rotationSpeed;
        }

        private void Awake() {
            button.onClick.AddListener(CloseWindow);
        }

        private void Update() {
            if (Game.Input.JoystickControl && Game.Input.UICancel.GetButtonDown()) {
                CloseWindow();
            }

            foreach (var rotatingTransform in rotatingTransforms) {
                // Unscaled delta time keeps the spin at rotationSpeed degrees per second even when
                // the time scale is zero, for example during a pause.
                var rotation = Time.unscaledDeltaTime * rotatingTransform.rotationSpeed;
                rotatingTransform.transform.Rotate(Vector3.forward * rotation, Space.Self);
            }
        }
    }
}
