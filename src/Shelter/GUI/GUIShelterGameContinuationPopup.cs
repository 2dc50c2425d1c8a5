/*
 * End-of-game popup that lets the player keep playing or return to the main menu. The buttons, and
 * under joystick control the accept and cancel inputs, lead to the same two actions. Continuing
 * blocks input, closes the window and starts the end-game handler's continue routine.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterGameContinuationPopup : GUIShelterPopup
    {
        [SerializeField] private Button acceptButton;

        private ShelterEndGameHandler endGameHandler;
        
        /// <summary>
        /// Replaces the base Awake. It creates its own end-game handler, finds the scroll view and
        /// wires the two buttons; the null-conditional calls skip any button that is null.
        /// </summary>
        protected override void Awake()
        {
            endGameHandler = new ShelterEndGameHandler();
            
            msgScrollView = GetComponentInChildren<ScrollRect>();

            closeButton?.onClick.AddListener(ReturnToMainMenu);

            acceptButton?.onClick.AddListener(ContinuePlaying);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (closeButton != null)
            {
                closeButton.onClick.RemoveAllListeners();
            }

            if (acceptButton != null)
            {
                acceptButton.onClick.RemoveAllListeners();
            }
        }

        protected override void Update()
        {
            // The shortcuts are read only under joystick control and only while input is not
            // blocked.
            if (!Game.Input.JoystickControl || isInputBlocked)
            {
                return;
            }

            if (Game.Input.UIAccept.GetButtonDown())
            {
                ContinuePlaying();
            }

            if (Game.Input.UICancel.GetButtonDown())
            {
                ReturnToMainMenu();
            }

            UpdateScrollView();
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            ReloadMessage(currentMessageId);
            Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
            // Input stays blocked until the show animation finishes; with no animator it is not
            // blocked at all.
            isInputBlocked = windowAnimator != null;
            windowAnimator?.PlayShow(() =>
            {
                isInputBlocked = false;
            });
        }

        private void ContinuePlaying()
        {
            // Blocking first stops the joystick shortcuts in Update from firing again while the
            // window closes. The routine runs on Game.Coroutines rather than on this component.
            isInputBlocked = true;
            CloseWindow();
            Game.Coroutines.StartCoroutine(endGameHandler.ContinuePlaying());
        }

        private void ReturnToMainMenu()
        {
            GameManager.Me.OpenMainMenu();
        }
    }
}
