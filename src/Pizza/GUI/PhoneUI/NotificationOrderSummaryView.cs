/*
 * Notification-sized phone view that shows one order through an archived-order element; SetData
 * only forwards the order to that element and fills no other panels.
 */
namespace Pizza.GUI.PhoneUI
{
    using Baking.GUI.PhoneUI;
    using UnityEngine;

    [AddComponentMenu("UI Pizza Notification Summary View")]
    public class NotificationOrderSummaryView : MobileAppView
    {
        [Header("Recipe Data")]
        [SerializeField]
        private ArchivedOrderElement archivedOrderElement = null;

        protected override void InitView()
        {
            base.InitView();
        }

        public void SetData(PizzaOrder order)
        {
            archivedOrderElement.SetData(order);
        }
    }
}
