/*
 * A confirm-or-decline dialog. The caller registers what to do on accept through InitBeforeOpen.
 * The two buttons and the keyboard or pad shortcuts all reach Accept or Cancel through the
 * buttons' click events. Handlers are subscribed only while the component is enabled, and the
 * cursor state follows the active controller type on open, on close and on each controller switch.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUIPizzaSkipDay : GUIGenericWindow
    {
        [SerializeField]
        private Button acceptButton;

        [SerializeField]
        private Button declineButton;

        [SerializeField]
        private RectTransform rectTransform;

        private System.Action PerformOnAccept;
        private System.Action PerformOnCancel;

        /// <summary>
        /// Each call stacks one more accept action, so all of them run on accept; with
        /// removeAfterPerform the action unsubscribes itself after it runs once. Cancelling removes
        /// both this call's accept action and its cancel hook. The handlers refer to themselves,
        /// which is why they are declared null first.
        /// </summary>
        public void InitBeforeOpen(System.Action performOnAccept, bool removeAfterPerform)
        {
            System.Action acceptHandler = null;
            System.Action cancelHandler = null;

            acceptHandler = () =>
            {
                performOnAccept?.Invoke();
                if (removeAfterPerform)
                {
                    PerformOnAccept -= acceptHandler;
                }
            };

            cancelHandler = () =>
            {
                PerformOnAccept -= acceptHandler;
                PerformOnCancel -= cancelHandler;
            };

            PerformOnAccept += acceptHandler;
            PerformOnCancel += cancelHandler;
        }

        public override void OpenWindow()
        {
            // The layout is rebuilt before the base opens the window, so sizes are up to date when
            // it appears.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            base.OpenWindow();
            if (selectOnOpen.IsNotNull() && selectOnOpen.IsActive())
            {
                selectOnOpen.Select();
            }

            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        private void Cancel()
        {
            PerformOnCancel?.Invoke();
            CloseWindow();
        }

        private void Accept()
        {
            PerformOnAccept?.Invoke();
            CloseWindow();
            // This runs after CloseWindow, so this cursor setting is applied after CloseWindow's
            // own cursor check.
            Game.KitchenServices.KitchenInput.SetCursor(true, !Game.Input.JoystickControl);
        }

        public override void CloseWindow()
        {
            CheckCursor(Game.Input.JoystickControl);
            base.CloseWindow();
        }

        protected virtual void Update()
        {
            // Pad input uses UIAccept and other controllers use UIAccept2. Invoking onClick goes
            // through the listeners added in OnEnable, so a shortcut behaves exactly like a click.
            if (Game.Input.JoystickControl ? Game.Input.UIAccept.GetButtonDown() : Game.Input.UIAccept2.GetButtonDown())
            {
                acceptButton.onClick.Invoke();
            }
            if (Game.Input.UICancel.GetButtonDown())
            {
                declineButton.onClick.Invoke();
            }
        }

        protected virtual void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;

            declineButton.onClick.AddListener(Cancel);
            acceptButton.onClick.AddListener(Accept);
        }

        protected virtual void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;

            declineButton.onClick.RemoveListener(Cancel);
            acceptButton.onClick.RemoveListener(Accept);
        }

        protected virtual void OnControllerChanged(ControllerType controllerType)
        {
            // Custom controllers are treated the same as joysticks.
            CheckCursor(controllerType == ControllerType.Custom || controllerType == ControllerType.Joystick);
        }
    }
}
