/*
 * End-of-day summary popup that animates in and out through windowAnimator. It closes when the
 * skip-cleanup button is clicked or, under joystick control, when the day-summary accept button is
 * pressed.
 */
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterEndDayPopup : GUIShelterDaySummaryScreen
    {
        public override ShelterDaySummaryViewType ViewType => ShelterDaySummaryViewType.EndDayPopup;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button skipCleanupButton = default;

        private void Awake()
        {
            skipCleanupButton.onClick.AddListener(SkipDayButton_OnClick);

            DisableNextButton = true;
        }

        [UnityEngine.SerializeField]
        private GUIWindowAnimator windowAnimator = default;

        private void Update()
        {
            if (!IsActive) { return; }

            // Sends the joystick press through the button's onClick, so both inputs take the same
            // closing path.
            if (Game.Input.JoystickControl && Game.Input.ShelterDaySummaryAccept.GetButtonDown())
            {
                skipCleanupButton.onClick.Invoke();
            }
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            windowAnimator.PlayShow();
        }

        public override void CloseInstant()
        {
            // Skips the animation: the base close runs at once and the animator jumps straight to
            // hidden.
            base.CloseWindow();
            windowAnimator.HideInstant();
        }

        public override void CloseWindow()
        {
            // base.CloseWindow is handed to PlayHide as a callback rather than being called here.
            windowAnimator.PlayHide(base.CloseWindow);
        }

        private void SkipDayButton_OnClick()
        {
            CloseWindow();
        }
    }
}
