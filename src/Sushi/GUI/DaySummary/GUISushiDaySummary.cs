/*
 * Drives the day summary window. Opening it resets the blur to its default parent, fills the main
 * view with the current day and subscribes the finish button, and closing it unsubscribes the
 * button, so each open must be paired with one close or listeners stack up. Finishing the day
 * moves the blur under the popup layer and shows the finish popup with CloseWindow as its confirm
 * action and the blur reset as its cancel action. Under joystick control, Update runs the same
 * flow through the accept and cancel buttons.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.DaySummary
{
    public class GUISushiDaySummary : GUIGenericWindow
    {
        [SerializeField]
        private GUISushiDaySummaryMainView mainView;

        [SerializeField]
        private GUISushiDaySummaryFinishPopup finishPopup;

        [SerializeField]
        private GameObject blur;

        [SerializeField]
        private Transform blurDefaultParent;

        [SerializeField]
        private Transform blurPopUpActiveParent;

        [SerializeField]
        private Button finishDayButton;

        public override void OpenWindow()
        {
            base.OpenWindow();

            MoveBlurToDefaultParent();

            mainView.Show(Game.CurrentSushiGameService.SushiTime.CurrentDay);

            finishDayButton.onClick.AddListener(this.FinishDayOnClick);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();

            finishDayButton.onClick.RemoveListener(this.FinishDayOnClick);
        }

        /// <summary>
        /// Gamepad path only, since mouse clicks arrive through the button listener. While the
        /// popup is up, accept closes the window and cancel restores the blur, matching the two
        /// actions handed to the popup.
        /// </summary>
        private void Update()
        {
            if (!Game.Input.JoystickControl)
            {
                return;
            }

            if (finishPopup.gameObject.activeInHierarchy)
            {
                if (Game.Input.UIAccept.GetButtonDown())
                {
                    CloseWindow();
                    finishPopup.Hide();
                }
                else if (Game.Input.UICancel.GetButtonDown())
                {
                    MoveBlurToDefaultParent();
                    finishPopup.Hide();
                }
            }
            else if (Game.Input.UIAccept.GetButtonDown())
            {
                FinishDayOnClick();
            }
        }

        private void FinishDayOnClick()
        {
            MoveBlurToPopupActiveParent();

            finishPopup.Show(new Action(CloseWindow), new Action(MoveBlurToDefaultParent));
        }

        private void MoveBlurToPopupActiveParent()
        {
            blur.transform.SetParent(blurPopUpActiveParent);
        }

        private void MoveBlurToDefaultParent()
        {
            blur.transform.SetParent(blurDefaultParent);
        }
    }
}
