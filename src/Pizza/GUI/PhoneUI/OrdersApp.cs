/*
 * Runs the pizza orders phone app; opening the app always forces the orders list view open and
 * refreshes it. On init it adds two handlers to the phone's WindowOpened event. The first clears
 * the pinned state on the details animator. The second moves from the archived details view to the
 * live order details view when the pinned element is an order.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Pizza.GUI.PhoneUI {
    [AddComponentMenu("UI Pizza Orders App")]
    public class OrdersApp : MobileApp {

        private const string ANIMBOOL_PINNED = "Pinned";

        [SerializeField] private Animator pinnedViewAnimator;

        public PizzaCheckoutWindow PizzaCheckoutWindow { get; set; }

        protected override void InitView() {
            base.InitView();
            PhoneController.Me.WindowOpened += () => ToggleDetailsPinnedView(false);
            // Multicast delegates run in the order they were added, so on each window open the
            // pinned animation flag is cleared before this handler runs.
            PhoneController.Me.WindowOpened += MoveToOrderDetailsViewIfPinnedOrder;
        }

        public void ToggleDetailsPinnedView(bool pinned) {
            pinnedViewAnimator.SetBool(ANIMBOOL_PINNED, pinned);
        }

        private void MoveToOrderDetailsViewIfPinnedOrder() {
            if (PhoneController.Me.PinnedElement is PizzaOrder order && CurrentView is ArchivedOrderDetailsView) {
                var orderDetailsView = GetView<OrderDetailsView>();
                orderDetailsView.SetData(order);
                // SetData comes before the view is opened and Refresh comes after, so the opened
                // view shows the pinned order.
                ForceOpenView(orderDetailsView);
                orderDetailsView.Refresh();
            }
        }

        protected override void OnOpenApp() {
            OrdersView ordersView = GetView<OrdersView>();
            ForceOpenView(ordersView);
            ordersView.Refresh();
        }
    }
}
