/*
 * Row element for an order awaiting delivery, with an info button and a deliver button whose
 * clicks call back with the row's order. The callbacks come from SetData. While the row is enabled
 * under a joystick, focus goes to the deliver button, and it goes there again on any switch back
 * to a joystick.
 */
namespace Pizza.GUI.PhoneUI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using Rewired;

    [AddComponentMenu("UI Pizza Delivery Order Element")]
    public class DeliveryOrderElement : OrderElementWithTimeCounter
    {
        [SerializeField] private Button infoButton = null;
        [SerializeField] private Button deliverButton = null;

        public Action<PizzaOrder> ShowDetails { get; private set; }
        public Action<PizzaOrder> DeliverOrder { get; private set; }
        public Button InfoButton { get { return infoButton; } }
        public Button DeliveryButton { get { return deliverButton; } }

        public void SetData(PizzaOrder order)
        {
            // Rebinds the order but keeps the callbacks stored by an earlier call; before any such
            // call, both are null.
            SetData(order, ShowDetails, DeliverOrder);
        }

        public void SetData(PizzaOrder order, Action<PizzaOrder> showDetails, Action<PizzaOrder> deliverOrder)
        {
            base.SetData(order);
            ShowDetails = showDetails;
            DeliverOrder = deliverOrder;
        }

        protected override void Awake()
        {
            base.Awake();
            // Listeners are added once in Awake and read the callback properties at click time, so
            // later SetData calls change what a click does without registering again.
            infoButton.onClick.AddListener(ShowDetailsAction);
            deliverButton.onClick.AddListener(DeliverOrderAction);
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            Game.Input.OnControllerChanged += MeOnOnControllerChanged;
            if (Game.Input.JoystickControl)
            {
                EventSystem.current.SetSelectedGameObject(DeliveryButton.gameObject);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        private void MeOnOnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick)
            {
                EventSystem.current.SetSelectedGameObject(DeliveryButton.gameObject);
            }
        }

        /// <summary>
        /// A null callback turns the click into a no-op.
        /// </summary>
        private void ShowDetailsAction()
        {
            ShowDetails?.Invoke(Order);
        }

        private void DeliverOrderAction()
        {
            DeliverOrder?.Invoke(Order);
        }
    }
}
