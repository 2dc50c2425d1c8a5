/*
 * Header or row element for an archived order that adds an info button to its base class's score
 * display; the button runs a details callback. Joystick focus is kept on that button in three
 * cases: one frame after SetData, on every switch to a joystick, and after the phone is collapsed
 * to its top bar and reopened to full view. The reopen case is tracked by a coroutine that SetData
 * restarts and OnDisable stops.
 */
namespace Pizza.GUI.PhoneUI
{
    using UnityEngine;
    using UnityEngine.UI;

    using System;
    using System.Collections;
    using Baking.GUI.PhoneUI;
    using CS.GUI;
    using Rewired;
    using UnityEngine.EventSystems;

    [AddComponentMenu("UI Pizza Archived Order Element")]
    public class ArchivedOrderElement : OrderElementWithScore
    {
        [SerializeField]
        private Button infoBtn = null;

        private Action showDetails = null;
        
        private Coroutine awaitPhoneResetRoutine;

        public Button InfoBtn
        {
            get { return infoBtn; }
        }

        public void SetData(ArchivedOrderSummaryView.ArchivedOrderData order)
        {
            // Leaves the details callback null, so clicking the info button does nothing.
            SetData(order, null);
        }

        public void SetData(ArchivedOrderSummaryView.ArchivedOrderData orderData, Action showDetails)
        {
            base.SetData(orderData);
            this.showDetails = showDetails;

            if (Game.Input.JoystickControl)
            {
                Game.Coroutines.StartWaitForNextFrame(new Action(() =>
                {
                    EventSystem.current.SetSelectedGameObject(infoBtn.gameObject);
                }));
            }

            // Stopping any earlier wait ensures only one reopen-watcher runs for this element.
            if (awaitPhoneResetRoutine != null)
            {
                Game.Coroutines.StopCoroutine(awaitPhoneResetRoutine);
            }

            awaitPhoneResetRoutine = Game.Coroutines.StartCoroutine(AwaitAppReopened());

            Game.Input.OnControllerChanged += MeOnOnControllerChanged;
        }

        private IEnumerator AwaitAppReopened()
        {
            // The two waits run in order, first OnlyTopBar and then FullView, so a phone that is
            // already in full view must be collapsed and reopened before focus is restored.
            yield return new WaitUntil(IsPhoneInDesiredStatePredicate(PhoneController.PhoneState.OnlyTopBar));
            yield return new WaitUntil(IsPhoneInDesiredStatePredicate(PhoneController.PhoneState.FullView));
            if (!Game.Input.JoystickControl)
            {
                yield break;
            }
            EventSystem.current.SetSelectedGameObject(infoBtn.gameObject);
            awaitPhoneResetRoutine = null;
        }

        /// <summary>
        /// Returns a closure that compares the phone's current state each time WaitUntil polls it.
        /// </summary>
        private Func<bool> IsPhoneInDesiredStatePredicate(PhoneController.PhoneState desiredState)
        {
            return () => PhoneController.Me.State == desiredState;
        }
        
        protected override void Awake()
        {
            base.OnEnable();
            infoBtn.onClick.AddListener(ShowDetails);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
            if (awaitPhoneResetRoutine != null)
            {
                Game.Coroutines.StopCoroutine(awaitPhoneResetRoutine);
                awaitPhoneResetRoutine = null;
            }
        }

        private void ShowDetails()
        {
            showDetails?.Invoke();
        }
        
        private void MeOnOnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick)
            {
                EventSystem.current.SetSelectedGameObject(infoBtn.gameObject);
            }
        }
    }
}
