/*
 * Shows the current game's pending and active orders in one list and keeps it in sync by
 * subscribing to the order manager's events while the tab is visible. Showing the tab drops old
 * subscriptions, fetches the manager, rebuilds the list from GetActiveOrders and subscribes.
 * Hiding or destroying the tab clears the list and unsubscribes. Each event handler moves an order
 * id between the list's pending and active sections and then switches between the list and an
 * empty placeholder. Accepting a pending order and opening order details are callbacks handed to
 * the list once, in Awake.
 */
using Baking.GUI.PhoneUI;
using Pizza.GUI;
using Sushi.GUI.Phone.RecipeDetails;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sushi.GUI.Phone.Orders
{
    public class ActiveOrdersTab : OrderAppTabView
    {
        [SerializeField] private GameObject rerollsInfoObject;
        [SerializeField] private TMPro.TMP_Text rerollCountLabel;
        [SerializeField] private ActiveOrdersList ordersList;
        [SerializeField] private GameObject emptyPlaceholderObject;
        [SerializeField] private GameObject listsObject;

        /// <summary>
        /// Holds the manager the handlers are subscribed to. It is non-null only between a
        /// successful OnShowView and the next CleanupEvents, which keeps each subscribe paired with
        /// an unsubscribe.
        /// </summary>
        private SushiOrderManager orderManager;
        
        private void Awake()
        {
            // Init runs once, before any show. Both callbacks receive the order id of the tile
            // that was pressed.
            ordersList.Init(AcceptOrder, ShowOrderDetails);
        }

        protected override void OnShowView()
        {
            // Unsubscribing first means that showing the tab twice in a row does not attach every
            // handler twice.
            CleanupEvents();
            orderManager = Game.CurrentSushiGameService.Orders;

            if (orderManager == null)
            {
                // With no manager, the tab returns before subscribing and leaves the list and
                // placeholder as they were.
                return;
            }
            
            UpdateRerollCount();
            
            orderManager.OrderPending += OrderManagerOnOrderPending;
            orderManager.OrderActivated += OrderManagerOnOrderActivated;
            orderManager.OrderExpired += OrderManagerOnOrderExpired;
            orderManager.OrderServed += OrderManagerOnOrderServed;
            orderManager.OrderDeclined += OrderManagerOnOrderDeclined;
            orderManager.OrderRerolled += OrderManagerOnOrderRerolled;

            var activeOrders = orderManager.GetActiveOrders();

            // Clearing and re-adding rebuilds the list from the manager's current state, because
            // events raised while the tab was hidden were never received.
            ordersList.Clear();
            foreach (var orderId in activeOrders)
            {
                // Orders whose state lookup fails, or whose state is neither Active nor Pending,
                // are skipped.
                if (orderManager.TryGetOrderState(orderId, out var state))
                {
                    if (state == SushiOrderState.Active)
                    {
                        ordersList.AddActive(orderId);
                    }
                    else if (state == SushiOrderState.Pending)
                    {
                        ordersList.AddPending(orderId);
                    }
                }
            }
            
            CheckEmpty();
        }

        private void OnDestroy()
        {
            CleanupEvents();
        }

        public override void HandleJoystickInput()
        {
            var selectedObject = EventSystem.current.currentSelectedGameObject;
            // When nothing is selected, or the selection is an inactive object, focus moves to the
            // list's default tile so the gamepad always has a target.
            if (selectedObject == null || !selectedObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(ordersList.GetDefaultToSelect());
            }
        }

        protected override void OnHideView()
        {
            ordersList.Clear();
            CleanupEvents();
        }

        private void CleanupEvents()
        {
            if (orderManager != null)
            {
                orderManager.OrderPending -= OrderManagerOnOrderPending;
                orderManager.OrderActivated -= OrderManagerOnOrderActivated;
                orderManager.OrderExpired -= OrderManagerOnOrderExpired;
                orderManager.OrderServed -= OrderManagerOnOrderServed;
                orderManager.OrderDeclined -= OrderManagerOnOrderDeclined;
                orderManager.OrderRerolled -= OrderManagerOnOrderRerolled;

                // Clearing the reference makes a second CleanupEvents call do nothing.
                orderManager = null;
            }
        }

        private void CheckEmpty()
        {
            listsObject.SetActive(!ordersList.IsEmpty);
            emptyPlaceholderObject.SetActive(ordersList.IsEmpty);
        }
        
        private void AcceptOrder(int orderId)
        {
            orderManager.SetOrderActive(orderId);
        }
        
        private void ShowOrderDetails(int orderId)
        {
            if (orderManager.TryGetOrderData(orderId, out var orderData))
            {
                // ReturnFromDetails is called when the details view closes and reopens the orders
                // app. Orders without data open nothing.
                RecipeDetailsView.Show(RecipeDetailsData.FromSet(orderData.Set), ReturnFromDetails);
            }
        }
        
        private static void ReturnFromDetails()
        {
            PhoneController.Me.ForceOpenApp<SushiOrdersApp, SushiOrdersAppView>();
        }
        
        private void UpdateRerollCount()
        {
            // In sandbox mode the reroll counter is hidden and its label is not filled in.
            if (GameManager.Me.IsSandboxMode)
            {
                rerollsInfoObject.SetActive(false);
                return;
            }
            
            rerollCountLabel.text = orderManager.GetAvailableRerollsCount().ToString();
        }

        private void OrderManagerOnOrderDeclined(int orderId)
        {
            ordersList.RemovePending(orderId);
            CheckEmpty();
        }

        private void OrderManagerOnOrderServed(int orderId)
        {
            ordersList.RemoveActive(orderId);
            CheckEmpty();
        }

        private void OrderManagerOnOrderExpired(int orderId)
        {
            ordersList.RemoveActive(orderId);
            CheckEmpty();
        }

        private void OrderManagerOnOrderActivated(int orderId)
        {
            // Activation moves the id from the pending section to the active section.
            ordersList.RemovePending(orderId);
            ordersList.AddActive(orderId);
            CheckEmpty();
        }

        private void OrderManagerOnOrderPending(int orderId)
        {
            ordersList.AddPending(orderId);
            CheckEmpty();
        }
        
        private void OrderManagerOnOrderRerolled(int orderId)
        {
            // Removing and re-adding the same id rebuilds its tile so it shows the rerolled order.
            // The available reroll count is then read again for the label.
            ordersList.RemoveActive(orderId);
            ordersList.AddActive(orderId);
            UpdateRerollCount();
        }
    }
}
