/*
 * Shows the full requirements of one pizza order in the phone's orders app: size, dough, sauce,
 * cheese and other toppings, each with a quantity scaled to the order's pizza size. SetData fills
 * the header element and the ingredient panels from the order's required products. Update scrolls
 * the requirements with the joystick while the decoration screen is not using that input. The view
 * also keeps an unread push-notification flag, set by OnPushNotification and cleared by
 * MarkAsRead.
 */
namespace Pizza.GUI.PhoneUI
{
    using System.Collections.Generic;
    using System.Linq;
    using CS.GUI;
    using Baking.GUI.PhoneUI;
    using UnityEngine;
    using UnityEngine.UI;
    using Pizza.Decoration;
    
    [AddComponentMenu("UI Pizza Archived Order Details View")]
    public class ArchivedOrderDetailsView : MobileAppView, IPushNotification
    {
        [Header("Recipe Data")]
        [SerializeField]
        private OrderElementBase activeOrderElement = null;
        
        [Header("Ingredients List View")]
        [SerializeField]
        private IngredientPanelWithQuantity sizeInfo = null;
        [SerializeField]
        private IngredientPanelWithQuantity doughInfo = null;
        [SerializeField]
        private IngredientPanelWithQuantity sauceInfo = null;
        
        [SerializeField]
        private IngredientPanelWithQuantity cheeseInfoSmall = null;
        [SerializeField]
        private MultiIngredientWithQuantityPanel cheeseInfoBig = null;
        
        [SerializeField]
        private IngredientPanelWithQuantity cuttingInfo = null;
        [SerializeField]
        private MultiIngredientWithQuantityPanel otherIngredientsInfo = null;
        
        [Header("Scroll Rect Settings")]
        [SerializeField]
        [Tooltip("Joystick scrolling speed multiplier")]
        [Range(0.1f, 10f)]
        private float scrollSpeed = 1f;
        
        [SerializeField] 
        [Tooltip("Vertical scroll view for order requirements")]
        private ScrollRect scrollView = null;
        /// <summary>
        /// Prefix of the localisation key for the size label; SetData appends order.Size to it.
        /// </summary>
        [SerializeField]
        private string pizzaSizeKeySufix = "DLC_PizzaSize_";
        private PizzaDecorationFlowManager pizzaDecorationFlowManager;

        private PizzaOrder PizzaOrder { get; set; }
        public bool PushedNotification { get; private set; }

        protected override void InitView()
        {
            base.InitView();
            // Looked up once and cached, because Update dereferences it every frame and needs a
            // PizzaDecorationFlowManager in the scene.
            if (pizzaDecorationFlowManager == null)
            {
                pizzaDecorationFlowManager = FindObjectOfType<PizzaDecorationFlowManager>();
            }
        }

        public void SetData(PizzaOrder order)
        {
            PizzaOrder = order;
            
            activeOrderElement.SetData(order);
            // Splits the order's requirements into a single dough and sauce, plus two collections
            // that pair each cheese or other product with a multiplier.
            order.GetRequiredProducts(out var attachedDough, out var attachedSauce, out var cheeseToppings, out var otherIngredients);
            
            sizeInfo.SetData(new IngredientPanelSimple.IngredientUIData()
            {
                LocID = $"{pizzaSizeKeySufix}{order.Size}"
            });
            doughInfo.SetData(new IngredientPanelSimple.IngredientUIData(attachedDough));
            sauceInfo.SetData(new IngredientPanelSimple.IngredientUIData(attachedSauce));
            // With no cheese toppings, the cheese panel is hidden and left unfilled.
            var anyCheese = cheeseToppings.Count>0;
            cheeseInfoBig.gameObject.SetActive(anyCheese);
            if (anyCheese)
            {
                cheeseInfoBig.SetData(new List<IngredientPanelSimple.IngredientUIData>(cheeseToppings.Select(x =>
                {
                    // Quantity is the product's portion for this pizza size times the entry's
                    // value; for example, a portion of 2 and a value of 3 shows 6.
                    return new IngredientPanelSimple.IngredientUIData(x.Key, Game.Configurations.Pizza.Products.GetProductPortionForPizzaSize(x.Key.id, order.Size,true) * x.Value);
                })));
            }
            
            otherIngredientsInfo.SetData(new List<IngredientPanelSimple.IngredientUIData>(otherIngredients.Select(x =>
            {
                return new IngredientPanelSimple.IngredientUIData(x.Key, Game.Configurations.Pizza.Products.GetProductPortionForPizzaSize(x.Key.id, order.Size,true) * x.Value);
            })));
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
            // Runs when no generic window is open, or when this view is active under joystick
            // control even if a window is open.
            if (!GUIGenericWindow.AnyWindowActive || (Active && Game.Input.JoystickControl))
            {
                // Scrolls when the phone accepts scroll input and the decoration screen is not in
                // topping input, or whenever the current decoration view is not the decoration
                // view controller; either test alone is enough.
                if ((Game.Input.PhoneScrollable && !(pizzaDecorationFlowManager.PizzaDecorationViewController.CurrentInputSystem is PizzaDecorationToppingComponent)) || !(pizzaDecorationFlowManager.CurrentDecorationView is PizzaDecorationViewController))
                {
                    FakeCanvasPointer.ControlVerticalScroll(scrollView.verticalScrollbar, scrollSpeed,true, false);
                }
                // While the phone is collapsed to its top bar, the virtual cursor is hidden every
                // frame.
                if (PhoneController.Me.State == PhoneController.PhoneState.OnlyTopBar)
                {
                    PhoneController.Me.VirtualCursor.Hide();
                }
            }
        }
    }
}
