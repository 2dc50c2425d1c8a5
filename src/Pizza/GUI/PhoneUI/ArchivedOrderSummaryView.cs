/*
 * Shows the graded results of a finished order: a header element plus result panels for dough,
 * sauce, cheese, cutting and other ingredients. All of them are filled in one pass from an
 * ArchivedOrderData value. The header's info button opens ArchivedOrderDetailsView for the same
 * order. Update scrolls the results while a joystick is in control, and the push-notification flag
 * is set and cleared in the same way as in the other phone views.
 */
namespace Pizza.GUI.PhoneUI
{
    using System.Collections.Generic;
    using System.Linq;
    using LanleTix;
    using Baking.GUI.PhoneUI;
    using UnityEngine;
    using UnityEngine.UI;

    
    [AddComponentMenu("UI Pizza Archived Order Summary View")]
    public class ArchivedOrderSummaryView : MobileAppView, IPushNotification
    {
        [Header("Recipe Data")]
        [SerializeField]
        private ArchivedOrderElement archivedOrderElement = null;
        
        [Header("Ingredients List View")]
        [SerializeField]
        private OrderResultPanelSimple doughInfo = null;
        [SerializeField]
        private OrderResultPanelSimple sauceInfo = null;
        
        [SerializeField]
        private OrderResultPanelSimple cheeseInfoSmall = null;
        [SerializeField]
        private OrderResultPanelMulti cheeseInfoBig = null;
        
        [SerializeField]
        private OrderResultPanelSimple cuttingInfo = null;
        [SerializeField]
        private OrderResultPanelMulti otherIngredientsInfo = null;
        
        [Header("Scroll Rect Settings")]
        [SerializeField]
        [Tooltip("Joystick scrolling speed multiplier")]
        [Range(0.1f, 10f)]
        private float scrollSpeed = 1f;
        
        [SerializeField] 
        [Tooltip("Vertical scroll view for order results")]
        private ScrollRect scrollView = null;
        
        [Header("On Hover Element")]
        [SerializeField]
        private HoverPopup hoverPopup = null;

        [SerializeField] private Scrollbar scrollBar;
        
        public HoverPopup HoverPopup { get { return hoverPopup; } }
        public bool PushedNotification { get; private set; }

        /// <summary>
        /// Bundles an order with its result sets: single results for dough, sauce and cutting, and
        /// lists for cheeses and other ingredients; only the constructor assigns them.
        /// </summary>
        public struct ArchivedOrderData
        {
            public ArchivedOrderData(PizzaOrder order, PizzaOrderResultSet.ResultSetUIData doughResults, PizzaOrderResultSet.ResultSetUIData sauceResults, PizzaOrderResultSet.ResultSetUIData cuttingResults, List<PizzaOrderResultSet.ResultSetUIData> cheeseResults, List<PizzaOrderResultSet.ResultSetUIData> otherIngredientsResults)
            {
                Order = order;
                DoughResults = doughResults;
                SauceResults = sauceResults;
                CheeseResults = cheeseResults;
                CuttingResults = cuttingResults;
                OtherIngredientsResults = otherIngredientsResults;
            }

            public PizzaOrder Order { get; private set; }
            public PizzaOrderResultSet.ResultSetUIData DoughResults { get; private set; }
            public PizzaOrderResultSet.ResultSetUIData SauceResults { get; private set; }
            public List<PizzaOrderResultSet.ResultSetUIData> CheeseResults { get; private set; }
            public PizzaOrderResultSet.ResultSetUIData CuttingResults { get; private set; }
            public List<PizzaOrderResultSet.ResultSetUIData> OtherIngredientsResults { get; private set; }
        }
        
        public void SetData(ArchivedOrderData orderData)
        {
            // The callback captures this orderData, so the header's info button opens the details
            // of the order shown here.
            archivedOrderElement.SetData(orderData, () => { ShowOrderDetails(orderData.Order); });
            
            doughInfo.SetData(orderData.DoughResults);
            sauceInfo.SetData(orderData.SauceResults);
            
            // Exactly one cheese result uses the single small panel; zero or two or more results
            // use the multi panel, so two cheeses both appear in cheeseInfoBig.
            var anyCheese = orderData.CheeseResults.Count == 1;
            cheeseInfoSmall.gameObject.SetActive(anyCheese);
            cheeseInfoBig.gameObject.SetActive(!anyCheese);
            if (anyCheese)
            {
                cheeseInfoSmall.SetData(orderData.CheeseResults[0]);
            }
            else
            {
                cheeseInfoBig.SetData(orderData.CheeseResults);
            }
            cuttingInfo.SetData(orderData.CuttingResults);
            otherIngredientsInfo.SetData(orderData.OtherIngredientsResults);
        }
        
        private void ShowOrderDetails(PizzaOrder order)
        {
            // Fetches the details view from the orders app and overwrites its data before showing
            // it.
            var view = PhoneController.Me.GetView<OrdersApp, ArchivedOrderDetailsView>();
            view.SetData(order);
            view.Show(true);
        }

        public void OnPushNotification()
        {
            PushedNotification = true;
        }

        public void MarkAsRead()
        {
            PushedNotification = false;
        }
        
        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                // Scrolls through scrollBar at a fixed speed of 1 while a joystick is in control.
                FakeCanvasPointer.ControlVerticalScroll(scrollBar, 1f,true, false);
            }
        }
    }
}
