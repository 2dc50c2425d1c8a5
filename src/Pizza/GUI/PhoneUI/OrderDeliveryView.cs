/*
 * Lists the orders waiting for delivery and lets the player open an order's details or deliver it.
 * InitView caches the orders manager from the pizza service, and OnShowView rebuilds the list from
 * its current orders, so the manager must be set before the view is shown. While the view is
 * shown, closing the orders app also closes the phone, and controller changes move joystick focus
 * to the first order's info button; OnHideView undoes both. Delivering passes the order to the
 * app's checkout window and hides the order's row.
 */
using System;
using System.Linq;
using Baking.GUI.PhoneUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Delivery Orders View")]
    public class OrderDeliveryView : MobileAppView
    {
        [SerializeField]
        private AvailableOrdersList availableOrders;

        private OrdersManager OrdersManager { get; set; }
        public override bool HideOnPhoneClose => true;

        protected override void InitView()
        {
            base.InitView();

            if (Game.Services.TryGetService<PizzaService>(out var pizzaService))
            {
                OrdersManager = pizzaService.OrdersManager;
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // ToList takes a snapshot, so later changes to the manager's orders appear only when
            // the view is shown again.
            availableOrders.UpdateView(OrdersManager.CurrentOrders.ToList());
            (ParentApp as OrdersApp).ClosePhoneOnClose = true;
            Game.Input.OnControllerChanged += MeOnOnControllerChanged;
            // Focus is set only when a joystick is in use and at least one row exists, because
            // First would throw on an empty list.
            if (Game.Input.JoystickControl && availableOrders.DisplayedElements.Any())
            {
                EventSystem.current.SetSelectedGameObject(availableOrders.DisplayedElements.First().InfoButton.gameObject);
            }
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            (ParentApp as OrdersApp).ClosePhoneOnClose = false;
            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        [Serializable]
        private class AvailableOrdersList : UIContentPanel<OrderDeliveryView, DeliveryOrderElement, PizzaOrder>
        {
            /// <summary>
            /// Wires each row's details action to open the details view and its deliver action to
            /// DeliverOrder on the owning view.
            /// </summary>
            protected override void SetData(DeliveryOrderElement uiElement, PizzaOrder dataElement)
            {
                uiElement.SetData(dataElement, parentBehaviour.ShowActiveOrderDetails,
                    parentBehaviour.DeliverOrder);
            }
        }

        private void RemoveDeliveryOrderElement(PizzaOrder order)
        {
            // Rows are matched to the order by reference. If no row matches, nothing happens; a
            // matching row is hidden rather than destroyed.
            var orderForDelete = availableOrders.DisplayedElements.FirstOrDefault(x => x.Order == order);
            orderForDelete?.gameObject.SetActive(false);
        }

        private void ShowActiveOrderDetails(PizzaOrder order)
        {
            var orderDetailsView = PhoneController.Me.GetView<OrdersApp, OrderDeliveryDetailsView>();
            orderDetailsView.SetData(order);
            orderDetailsView.Show();
        }

        public void DeliverOrder(PizzaOrder order)
        {
            (ParentApp as OrdersApp).PizzaCheckoutWindow.SelectOrder(order);
            RemoveDeliveryOrderElement(order);
        }

        private void MeOnOnControllerChanged(ControllerType controllerType)
        {
            if (controllerType == ControllerType.Joystick && availableOrders.DisplayedElements.Any())
            {
                EventSystem.current.SetSelectedGameObject(availableOrders.DisplayedElements.First().InfoButton.gameObject);
            }
        }
    }
}
