/*
 * Window for setting a kitchen timer. Each frame it shows minutes and seconds as text zero-padded
 * to at least two digits, and it forwards the add and subtract actions to the timer. ShowForTimer
 * opens the window, applies arrow and tooltip visibility for the current controller and subscribes
 * to controller changes. Hide removes that subscription, so each ShowForTimer needs a matching
 * Hide or subscriptions accumulate.
 */
namespace CS.GUI {
	using CS;
	using TMPro;
	using UnityEngine;
	using Rewired;

    public class GUITimer : GUIGenericWindow
    {
        [SerializeField]
        private TextMeshProUGUI minutesText, secondsText;
        [SerializeField]
        private KitchenTimer timer;
        [SerializeField]
        private GameObject arrowsParentObject;
        [SerializeField]
        private GameObject tooltipsParentObject;

        public void ShowForTimer(KitchenTimer timer)
        {
            base.OpenWindow();
            OnControllerChanged(Game.Input.CurrentControllerType);
            this.timer = timer;
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        private void OnControllerChanged(ControllerType controllerType)
        {
            // Arrows and tooltips are shown for every controller type except joystick.
            ChangeVisibleOfAdditionalUiControls(value: (controllerType != ControllerType.Joystick));
        }

        private void ChangeVisibleOfAdditionalUiControls(bool value)
        {
            arrowsParentObject.SetActive(value);
            tooltipsParentObject.SetActive(value);
        }

        public void Hide()
        {
            base.CloseWindow();
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        void Update()
        {
            // A value below 10 gets a leading zero, so 7 shows as 07 and 12 stays 12.
            minutesText.text = (timer.Minutes < 10 ? "0" : "")+timer.Minutes;
            secondsText.text = (timer.Seconds < 10 ? "0" : "")+timer.Seconds;
        }

        public virtual void AddMinutesAction()
        {
            timer.AddMinutes();
        }
        public virtual void SubstractMinutesAction()
        {
            timer.SubtractMinutes();
        }
        public virtual void AddSecondsAction()
        {
            timer.AddSeconds();
        }
        public virtual void SubstractSecondsAction()
        {
            timer.SubtractSeconds();
        }
    }
}
