/*
 * Details screen for one special order. SetData shows exactly one of three elements, chosen by the
 * order's state, and fills it. The scrollbar follows the joystick each frame while joystick
 * control is on. Opening the view reports an event to the smartphone events service when that
 * service is available.
 */
using Baking.GUI.PhoneUI.PastryExpress;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderDetailsView : MobileAppView
    {
        [SerializeField] private SpecialOrderDetailsPendingElement pendingElement;
        [SerializeField] private SpecialOrderDetailsOngoingElement ongoingElement;
        [SerializeField] private SpecialOrderDetailsArchivedElement archivedElement;
        [SerializeField] private Scrollbar scroll;

        private float scrollSpeed = 10f;

        /// <summary>
        /// An order state other than Pending, Ongoing or Archived changes nothing and leaves the
        /// elements as the previous call set them.
        /// </summary>
        public void SetData(Baking.GameplayFlow.IBakingSpecialOrderRead order)
        {
            switch (order.OrderState)
            {
                case Baking.GameplayFlow.SpecialOrderState.Pending:
                    pendingElement.gameObject.SetActive(true);
                    ongoingElement.gameObject.SetActive(false);
                    archivedElement.gameObject.SetActive(false);
                    // Each callback changes the order through the special orders service, then
                    // force-refreshes the PastryExpress orders list so it shows the new state.
                    pendingElement.SetData(order, 
                        () => { Game.Services.GetService<BakingService>().SpecialOrders.RejectSpecialOrder(order.OrderUniqueID);  PhoneController.Me.GetView<PastryExpressApp, SpecialOrdersView>().RefreshView(true); },
                        () => { Game.Services.GetService<BakingService>().SpecialOrders.AcceptSpecialOrder(order.OrderUniqueID);  PhoneController.Me.GetView<PastryExpressApp, SpecialOrdersView>().RefreshView(true); });
                    break;

                case Baking.GameplayFlow.SpecialOrderState.Ongoing:
                    pendingElement.gameObject.SetActive(false);
                    ongoingElement.gameObject.SetActive(true);
                    archivedElement.gameObject.SetActive(false);
                    ongoingElement.SetData(order);
                    break;

                case Baking.GameplayFlow.SpecialOrderState.Archived:
                    pendingElement.gameObject.SetActive(false);
                    ongoingElement.gameObject.SetActive(false);
                    archivedElement.gameObject.SetActive(true);
                    archivedElement.SetData(order);
                    break;
            }
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll, scrollSpeed); 
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // The null-conditional calls skip the notification when the service or its events
            // object is missing.
            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneSpecialOrdersDetailsOpened();
        }
    }
}
