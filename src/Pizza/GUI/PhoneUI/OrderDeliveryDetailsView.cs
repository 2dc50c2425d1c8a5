/*
 * Shows the full requirements of one delivery order on the phone and lets the player hand that
 * order over for delivery. SetData stores the order and binds the header element with a deliver
 * callback. It then splits the order into dough, sauce, cheese and other products and fills one
 * panel per group. The dough and sauce panels take their name and icon from the configured recipe,
 * not from the product itself. Delivery is forwarded to the OrderDeliveryView of the same phone
 * app, and Update lets a joystick scroll the requirements list while the view is active.
 */
using System;
using System.Linq;
using Baking.GUI.PhoneUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order Delivery Details View")]
    public class OrderDeliveryDetailsView : MobileAppView
    {
        [Header("Recipe Data")]
        [SerializeField]
        private DeliveryOrderElement deliveryOrderElement;

        [Header("Ingredients List View")]
        [SerializeField]
        private IngredientPanelWithQuantity sizeInfo;

        [SerializeField]
        private IngredientPanelWithQuantity doughInfo;

        [SerializeField]
        private IngredientPanelWithQuantity sauceInfo;

        [SerializeField]
        private IngredientPanelWithQuantity cheeseInfoSmall;

        [SerializeField]
        private MultiIngredientWithQuantityPanel cheeseInfoBig;

        [SerializeField]
        private MultiIngredientWithQuantityPanel otherIngredientsInfo;

        [Header("Scroll Rect Settings")]
        [SerializeField, Tooltip("Vertical scroll view for order requirements")]
        private ScrollRect scrollView;

        [SerializeField, Tooltip("Joystick scrolling speed multiplier"), Range(0.1f, 10f)]
        private float scrollSpeed = 1f;

        /// <summary>
        /// Prefix joined with the order size to form the size label's localisation key; if the size
        /// prints as Large, the default prefix gives DLC_PizzaSize_Large.
        /// </summary>
        [SerializeField] private string pizzaSizeKeySufix = "DLC_PizzaSize_";

        private PizzaOrder PizzaOrder { get; set; }

        public override bool HideOnPhoneClose => true;

        /// <summary>
        /// Used as the header element's deliver action. It does nothing unless the pizza service is
        /// registered and has an orders manager; otherwise it hands the order to the list view,
        /// which selects it at checkout and hides its row.
        /// </summary>
        private void DeliverOrder(PizzaOrder order)
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.OrdersManager != null)
            {
                PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>().DeliverOrder(order);
            }
        }

        public void SetData(PizzaOrder order)
        {
            PizzaOrder = order;
            // The second argument is null, so the header gets no details action here and only the
            // deliver action is wired.
            deliveryOrderElement.SetData(PizzaOrder, null, DeliverOrder);

            PizzaOrder.GetRequiredProducts(out var dough, out var sauce, out var cheesePortion,
                out var otherIngredientsPortion);

            var sizeData = new IngredientPanelWithQuantity.IngredientUIData
            {
                LocID = $"{pizzaSizeKeySufix}{order.Size}"
            };
            sizeInfo.SetData(sizeData);

            SetDoughData(dough, order);
            SetSauceData(sauce, order);

            // The cheese panel is hidden when the order needs no cheese, so it never shows an
            // empty list; the other-ingredients panel is filled even when its list is empty.
            bool hasCheese = cheesePortion.Count > 0;
            cheeseInfoBig.gameObject.SetActive(hasCheese);
            if (hasCheese)
            {
                // Each quantity is the configured portion for this product at the order's size
                // multiplied by the count in the order, e.g. a portion of 50 and a count of 2 show
                // 100.
                cheeseInfoBig.SetData(cheesePortion.Select(x =>
                        new IngredientPanelSimple.IngredientUIData(x.Key,
                            Game.Configurations.Pizza.Products.GetProductPortionForPizzaSize(x.Key.id, order.Size, true) *
                            x.Value))
                    .ToList());
            }

            otherIngredientsInfo.SetData(otherIngredientsPortion.Select(x =>
                    new IngredientPanelSimple.IngredientUIData(x.Key,
                        Game.Configurations.Pizza.Products.GetProductPortionForPizzaSize(x.Key.id, order.Size, true) *
                        x.Value))
                .ToList());
        }

        private void SetDoughData(PizzaRecipeBase dough, PizzaOrder pizzaOrder)
        {
            var doughData = new IngredientPanelWithQuantity.IngredientUIData(dough);

            var doughRecipe = Game.Configurations.Pizza.Recipes.GetRecipe(pizzaOrder.DoughRecipe, PizzaRecipeType.DoughRecipe);
            doughData.LocID = doughRecipe.RecipeNameLocID;
            doughData.Icon = doughRecipe.RecipeIcon;
            doughInfo.SetData(doughData);
        }

        private void SetSauceData(PizzaRecipeBase sauce, PizzaOrder pizzaOrder)
        {
            var sauceData = new IngredientPanelWithQuantity.IngredientUIData(sauce);

            var sauceRecipe = Game.Configurations.Pizza.Recipes.GetRecipe(pizzaOrder.SauceRecipe, PizzaRecipeType.SauceRecipe);
            sauceData.LocID = sauceRecipe.RecipeNameLocID;
            sauceData.Icon = sauceRecipe.RecipeIcon;
            sauceInfo.SetData(sauceData);
        }

        /// <summary>
        /// Polled every frame, but it moves the scrollbar only while this view is active and a
        /// joystick is the current input; otherwise the scrollbar is untouched.
        /// </summary>
        private void Update()
        {
            if (Active && Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollView.verticalScrollbar, scrollSpeed);
            }
        }
    }
}
