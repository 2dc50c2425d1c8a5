/*
 * Notification-sized phone view that shows one order's header through an order element; SetData
 * forwards the order and fills nothing else.
 */
namespace Pizza.GUI.PhoneUI
{
    using Baking.GUI.PhoneUI;
    using UnityEngine;

    [AddComponentMenu("UI Pizza Notification Order View")]
    public class NotificationOrderView : MobileAppView
    {
        [Header("Recipe Data")]
        [SerializeField]
        private OrderElementBase activeOrderElement = null;
        
        protected override void InitView()
        {
            base.InitView();
        }

        public void SetData(PizzaOrder order)
        {
            activeOrderElement.SetData(order);
        }
    }
}
