/*
 * Shows the full requirements of one active order and offers pinning, rerolling, and shortcuts to
 * its dough and sauce recipes. SetData fills the header element, the reroll panel and the
 * ingredient panels; after a successful reroll it runs again with the replacement order. While the
 * view is shown it follows the reroll perk's unlock, reset and use events to keep the reroll panel
 * current, and it moves joystick focus when the controller changes. OnHideView removes both sets
 * of handlers. Pinning goes through the phone controller, and a pinned order also listens to the
 * checkout window so it unpins itself once that order is served.
 */
using System.Linq;
using Baking.GUI.PhoneUI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Pizza.GUI.PhoneUI
{
    [AddComponentMenu("UI Pizza Order Details View")]
    public class OrderDetailsView : MobileAppView
    {
        [Header("Pin Button")]
        [SerializeField]
        private Button pinButton;

        [SerializeField] private Image pinIcon;
        [SerializeField] private Image pinnedIcon;

        [Header("Recipe Data")]
        [SerializeField]
        private ActiveOrderElement activeOrderElement;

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
        private IngredientPanelWithQuantity cuttingInfo;

        [SerializeField]
        private MultiIngredientWithQuantityPanel otherIngredientsInfo;

        [Header("Scroll Rect Settings")]
        [SerializeField, Tooltip("Vertical scroll view for order requirements")]
        private ScrollRect scrollView;

        [SerializeField, Tooltip("Joystick scrolling speed multiplier"), Range(0.1f, 10f)]
        private float scrollSpeed = 1f;

        [Header("Reroll options")]
        [SerializeField]
        private GameObject rerollPanel;

        [SerializeField]
        private TMP_Text rerollLabel;

        [Header("Shortcut buttons")]
        [SerializeField]
        private Button doughRecipeButton;
        [SerializeField]
        private Button sauceRecipeButton;

        private PizzaOrder PizzaOrder { get; set; }

        /// <summary>
        /// True only when the phone's pinned element is this exact order object, so the pin icons
        /// follow whichever order SetData last stored.
        /// </summary>
        private bool OrderIsPinned => PhoneController.Me.PinnedElement == PizzaOrder;

        protected override void InitView()
        {
            base.InitView();
            // These handlers read PizzaOrder at click time, so they act on whatever order SetData
            // last stored.
            pinButton.onClick.AddListener(TogglePinRecipe);
            doughRecipeButton.onClick.AddListener(ShowDoughRecipe);
            sauceRecipeButton.onClick.AddListener(ShowSauceRecipe);
        }

        protected override void OnShowView()
        {
            // Selection is cleared before the base show and set to the dough recipe button at the
            // end, so joystick focus starts on that button each time the view opens.
            EventSystem.current.SetSelectedGameObject(null);
            base.OnShowView();

            // Perk handlers are added on every show and removed in OnHideView. The two sides must
            // stay paired, or RefreshReroll would run more than once per perk event.
            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
            {
                perk.OnPerkUnlock += RefreshReroll;
                perk.PerkReset += RefreshReroll;
                perk.PerkUsed += RefreshReroll;
            }

            UpdatePinIcon();
            Game.Input.OnControllerChanged += MeOnOnControllerChanged;
            EventSystem.current.SetSelectedGameObject(doughRecipeButton.gameObject);
        }

        protected override void OnHideView()
        {
            base.OnHideView();

            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
            {
                perk.OnPerkUnlock -= RefreshReroll;
                perk.PerkReset -= RefreshReroll;
                perk.PerkUsed -= RefreshReroll;
            }

            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        /// <summary>
        /// Adapter that matches the perk events' bool parameter; the flag is ignored because the
        /// refresh rereads the perk's state.
        /// </summary>
        private void RefreshReroll(bool canBeUsed)
        {
            RefreshReroll();
        }

        /// <summary>
        /// Rebinds the header with the current order and the reroll action. It then shows the
        /// reroll panel only when the perk is unlocked and the game is not in sandbox mode, with
        /// the remaining uses as the panel's label.
        /// </summary>
        private void RefreshReroll()
        {
            activeOrderElement.SetData(PizzaOrder, null, RerollOrder);

            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
            {
                rerollPanel.gameObject.SetActive(perk.IsUnlock && !GameManager.Me.GameState.HasFlag(GameState.Sandbox));
                rerollLabel.SetText(perk.UsageLeft.ToString());
            }
        }

        /// <summary>
        /// Subscribes UnpinSelf to the kitchen's checkout window; TogglePinRecipe calls this just
        /// before pinning the order.
        /// </summary>
        private void SetupPinnedElement()
        {
            var kitchenServices = Game.KitchenServices;
            var checkoutWindow = kitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();
            // Register for PizzaCheckedOut to unpin this order once it is served
            checkoutWindow.PizzaCheckedOut += UnpinSelf;
        }

        /// <summary>
        /// The handler fires for every checked-out pizza, so it acts only if the served order is
        /// the pinned one.
        /// </summary>
        private void UnpinSelf(PizzaOrder order, PizzaBase pizza)
        {
            if (PhoneController.Me.PinnedElement == order)
            {
                PhoneController.Me.UnpinCurrentElement();
                // After the served order is unpinned the handler is removed, so the next pin must
                // subscribe again through SetupPinnedElement.
                UnregisterFromCheckout();
            }
        }

        /// <summary>
        /// Removes the handler that SetupPinnedElement added; it is called both on a manual unpin
        /// and on an unpin after checkout.
        /// </summary>
        private void UnregisterFromCheckout()
        {
            var kitchenServices = Game.KitchenServices;
            var checkoutWindow = kitchenServices?.ObjectContainer?.GetObject<PizzaCheckoutWindow>();
            checkoutWindow.PizzaCheckedOut -= UnpinSelf;
        }

        /// <summary>
        /// Unpinning also drops the checkout subscription, and pinning adds that subscription
        /// before the order is pinned; in both cases the icons are refreshed at the end.
        /// </summary>
        public override void TogglePinRecipe()
        {
            if (OrderIsPinned)
            {
                PhoneController.Me.UnpinCurrentElement();
                UnregisterFromCheckout();
            }
            else
            {
                SetupPinnedElement();
                PhoneController.Me.PinElement(PizzaOrder);
            }

            UpdatePinIcon();
        }

        private void UpdatePinIcon()
        {
            // Exactly one of the two icons is visible at a time.
            pinIcon.gameObject.SetActive(!OrderIsPinned);
            pinnedIcon.gameObject.SetActive(OrderIsPinned);
        }

        /// <summary>
        /// Used as the header element's reroll action. If the orders manager accepts the reroll,
        /// the view redraws itself with the replacement order; otherwise nothing changes.
        /// </summary>
        private void RerollOrder(PizzaOrder order)
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService) && pizzaService.OrdersManager != null)
            {
                if (pizzaService.OrdersManager.RerollOrder(order, out var newOrder))
                {
                    SetData(newOrder);
                }
            }
        }

        public void SetData(PizzaOrder order)
        {
            PizzaOrder = order;

            // Pin icons are refreshed right after the order is stored, because OrderIsPinned
            // depends on it.
            UpdatePinIcon();
            activeOrderElement.SetData(PizzaOrder, null, RerollOrder);

            // Same reroll panel logic as RefreshReroll, so the panel is correct even when no perk
            // event fires while the view is open.
            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
            {
                rerollPanel.gameObject.SetActive(perk.IsUnlock && !GameManager.Me.GameState.HasFlag(GameState.Sandbox));
                rerollLabel.SetText(perk.UsageLeft.ToString());
            }

            PizzaOrder.GetRequiredProducts(out var dough, out var sauce, out var cheesePortion,
                out var otherIngredientsPortion);

            SetDoughData(dough, order);
            SetSauceData(sauce, order);

            // The cheese panel is hidden when the order has no cheese; the other-ingredients panel
            // is always filled.
            bool hasCheese = cheesePortion.Count > 0;
            cheeseInfoBig.gameObject.SetActive(hasCheese);
            if (hasCheese)
            {
                // Quantity is the configured portion for this product at the order's size times
                // the count in the order, e.g. a portion of 30 and a count of 3 show 90.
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

        /// <summary>
        /// Also fills the size panel, whose key joins PizzaDough's size prefix with the order size.
        /// The dough's name and icon come from the order's dough recipe, not from the product.
        /// </summary>
        private void SetDoughData(PizzaRecipeBase dough, PizzaOrder pizzaOrder)
        {
            var sizeData = new IngredientPanelWithQuantity.IngredientUIData
            {
                LocID = $"{PizzaDough.pizzaSizeKeySufix}{pizzaOrder.Size}"
            };
            sizeInfo.SetData(sizeData);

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
        /// Opens the details of the order's dough recipe and makes this view the back target, so
        /// the back button returns here with the same order still stored.
        /// </summary>
        private void ShowDoughRecipe()
        {
            var doughRecipe = Game.Configurations.Pizza.Recipes.GetRecipe(PizzaOrder.DoughRecipe, PizzaRecipeType.DoughRecipe);
            var detailsView = PhoneController.Me.GetView<OrdersApp, RecipeDetailsView>();
            detailsView.PrepareRecipeDetails(doughRecipe);
            detailsView.ViewOnBack = this;
            detailsView.SetBackButtonClickAction(() => Show());
            detailsView.Show();
        }

        /// <summary>
        /// Same flow as ShowDoughRecipe, using the order's sauce recipe.
        /// </summary>
        private void ShowSauceRecipe()
        {
            var sauceRecipe = Game.Configurations.Pizza.Recipes.GetRecipe(PizzaOrder.SauceRecipe, PizzaRecipeType.SauceRecipe);
            var detailsView = PhoneController.Me.GetView<OrdersApp, RecipeDetailsView>();
            detailsView.PrepareRecipeDetails(sauceRecipe);
            detailsView.ViewOnBack = this;
            detailsView.SetBackButtonClickAction(() => Show());
            detailsView.Show();
        }

        /// <summary>
        /// Moves the scrollbar only while the view is active and a joystick is the current input.
        /// </summary>
        private void Update()
        {
            if (Active && Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scrollView.verticalScrollbar, scrollSpeed);
            }
        }

        /// <summary>
        /// Moves focus to the pin button when the player switches to a joystick; any other
        /// controller leaves the selection alone.
        /// </summary>
        private void MeOnOnControllerChanged(ControllerType controllerType)
        {
            if (controllerType == ControllerType.Joystick)
            {
                EventSystem.current.SetSelectedGameObject(pinButton.gameObject);
            }
        }
    }
}
