/*
 * Debug overlay host: F9 toggles a flag that frees the kitchen cursor and makes OnGUI call
 * whichever draw action was set last, with the GUI scaled by 1.2.
 */
namespace Pizza
{
    using System;
    using UnityEngine;

    public class DebugQuestsManager : MonoBehaviour
    {
        private bool showGUI;
        private Action drawDebugAction;

        public Action DrawDebugAction => drawDebugAction;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F9))
            {
                // The cursor is locked and hidden while the overlay is off, and unlocked and
                // visible while it is on.
                showGUI = !showGUI;
                SetCursor();
            }
        }

        private void SetCursor()
        {
            Game.KitchenServices.KitchenInput.CursorLocked = !showGUI;
            Game.KitchenServices.KitchenInput.CursorVisible = showGUI;
        }

        public void SetDrawAction(Action action)
        {
            drawDebugAction = action;
        }

        private void OnGUI()
        {
            if (showGUI)
            {
                // Scales every following GUI call by 1.2 around the top-left corner, so the
                // overlay draws larger.
                UnityEngine.GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * 1.2f);
                drawDebugAction?.Invoke();
            }
        }
    }
}
