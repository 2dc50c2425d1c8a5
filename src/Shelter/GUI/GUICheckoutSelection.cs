/*
 * Checkout window where the player decides what a slotted dish is used for: a simple trade with
 * the current faction, an active order, or a quest requirement. SetupCheckout fills the order and
 * quest panels. While the window is open it listens for element clicks and controller changes,
 * rebuilds controller navigation over the visible buttons, and keeps a default selection. Whenever
 * the selected checkout point's choices change, it switches between the simple-trade assign and
 * info buttons. The context is always read from GUIShelter's active checkout context.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI
{
    public class
        GUICheckoutSelection : GUIGenericWindow
    {
        [Header("GUICheckoutSelection")]
        [SerializeField] private GUICheckoutOrderSelection orderSelection;
        [SerializeField] private GUICheckoutQuestSelection questSelection;
        [SerializeField] private Button selectSimpleTradeButton;
        [SerializeField] private Button simpleTradeInfoButton;

        /// <summary>
        /// Rebuilt from scratch by every UpdateNavigation call.
        /// </summary>
        private List<Button> allElements = new List<Button>();

        protected override bool ShouldHideCursorForJoystick => true;

        /// <summary>
        /// Read on each access, so it follows whatever context GUIShelter currently holds.
        /// </summary>
        private GUIShelterCheckout.Context CheckoutContext => TemporalSingleton<GUIShelter>.Me.Checkout.ActiveContext;

        protected void Awake()
        {
            this.selectSimpleTradeButton.onClick.AddListener(SelectSimpleTrade);
            this.simpleTradeInfoButton.onClick.AddListener(ShowSimpleTradeInfo);
        }

        private void OnEnable()
        {
            // This subscription follows enable and disable, not window open and close.
            ShelterCheckoutSpawnPoint.ChoicesChanged += this.UpdateOnChoiceChange;
        }

        private void OnDisable()
        {
            ShelterCheckoutSpawnPoint.ChoicesChanged -= this.UpdateOnChoiceChange;
        }

        protected override void OnWindowOpened()
        {
            base.OnWindowOpened();

            Game.Input.OnControllerChanged += InputOnOnControllerChanged;

            foreach (var element in this.orderSelection.Elements)
            {
                element.Clicked += this.SelectionElementOnClicked;
            }
            foreach (var element in this.questSelection.Elements)
            {
                element.Clicked += this.SelectionElementOnClicked;
            }

            // The order matters here. Refreshing the buttons first sets which of assign and info
            // is active, UpdateNavigation reads those activeSelf states, and the default selection
            // depends on them too.
            this.UpdateOnChoiceChange(TemporalSingleton<GUIShelter>.Me.Checkout.ActiveContext.checkoutPoint);
            this.UpdateNavigation();
            this.SetSimpleTradeAsFirstSelectedElement();
        }

        private void SelectionElementOnClicked(GUICheckoutSelectionElement selectionElement)
        {
            // Navigation is rebuilt before selecting because the click can change which button the
            // element exposes.
            UpdateNavigation();
            EventSystem.current.SetSelectedGameObject(selectionElement.ActiveButton.gameObject);
        }

        protected override void OnWindowClosed()
        {
            base.OnWindowClosed();

            Game.Input.OnControllerChanged -= InputOnOnControllerChanged;

            foreach (var element in this.orderSelection.Elements)
            {
                element.Clicked -= this.SelectionElementOnClicked;
            }
            foreach (var element in this.questSelection.Elements)
            {
                element.Clicked -= this.SelectionElementOnClicked;
            }
            foreach (var element in this.allElements)
            {
                element.onClick.RemoveListener(this.UpdateNavigation);
            }

            this.UpdateNavigation();
        }

        private void InputOnOnControllerChanged(ControllerType controllerType)
        {
            // The cursor is rechecked for every controller type, but navigation and the default
            // selection are reset only for joystick or custom controllers.
            GUIGenericWindow.CheckCursor(ShouldHideCursorForJoystick);
            if (controllerType == ControllerType.Joystick || controllerType == ControllerType.Custom)
            {
                this.UpdateNavigation();
                this.SetSimpleTradeAsFirstSelectedElement();
            }
        }

        /// <summary>
        /// Collects buttons in a fixed order: simple-trade assign, simple-trade info, the radiation
        /// panel's button, then each order element's and each quest element's active button. The
        /// active checks here cover only the simple-trade and radiation buttons; every order and
        /// quest element is added whatever its state.
        /// </summary>
        public void UpdateNavigation()
        {
            this.allElements.Clear();
            if (this.selectSimpleTradeButton.gameObject.activeSelf)
            {
                this.allElements.Add(this.selectSimpleTradeButton);
            }

            if (this.simpleTradeInfoButton.gameObject.activeSelf)
            {
                this.allElements.Add(this.simpleTradeInfoButton);
            }

            if (this.questSelection.GuiRadiationQuest.IsActive)
            {
                this.allElements.Add(this.questSelection.GuiRadiationQuest.ActiveButton);
            }

            this.allElements.AddRange(this.orderSelection.Elements.Select(value => value.ActiveButton));
            this.allElements.AddRange(this.questSelection.Elements.Select(value => value.ActiveButton));
            this.allElements.SetAutoNavigation(true, true);
        }

        private void SetSimpleTradeAsFirstSelectedElement()
        {
            // When the assign button is hidden, the info button becomes the first selection.
            EventSystem.current.SetSelectedGameObject(this.selectSimpleTradeButton.gameObject.activeSelf
                ? this.selectSimpleTradeButton.gameObject
                : this.simpleTradeInfoButton.gameObject
            );
        }

        public void HandleInput()
        {
            if (ShelterInputUtils.BackOrClose())
            {
                // Cancelling ends the whole checkout through GUIShelter rather than only closing
                // this window.
                this.Cancel();
            }
        }

        private void Cancel()
        {
            TemporalSingleton<GUIShelter>.Me.Checkout.EndCheckout();
        }

        public void SetupCheckout(GUIShelterCheckout.Context checkoutContext)
        {
            this.orderSelection.SetData(checkoutContext);
            this.questSelection.SetData(checkoutContext);
        }

        public void SelectSimpleTrade()
        {
            var checkoutContext = this.CheckoutContext;
            // A choices object built from only the current faction marks the dish for the simple
            // trade.
            checkoutContext.checkoutPoint.SetChoices(checkoutContext.dishContainer, checkoutContext.dishScore,
                new ShelterCheckoutChoices(Game.CurrentShelterGameService.FactionsService.CurrentFaction));
            // Navigation and the default selection are refreshed after the choice, since the
            // assign and info buttons may have swapped.
            UpdateNavigation();
            this.SetSimpleTradeAsFirstSelectedElement();
        }

        public void ShowSimpleTradeInfo()
        {
            // This assumes a dish is slotted at the context's point, because the faction is read
            // from that dish's choices.
            TemporalSingleton<GUIShelter>.Me.Checkout.ShowInfo(this.CheckoutContext.dishScore,
                this.CheckoutContext.checkoutPoint.CurrentlySlottedDish.CheckoutChoices.Faction);
        }

        private void UpdateOnChoiceChange(ShelterCheckoutSpawnPoint changedSpawnPoint)
        {
            // change not for selected dish
            if (changedSpawnPoint != this.CheckoutContext.checkoutPoint)
            {
                return;
            }

            var dish = changedSpawnPoint.CurrentlySlottedDish;
            // Same rule as GUICheckoutRadiationQuest: a dish that is unslotted or assigned to a
            // quest or order can be assigned, and any other dish shows info.
            var dishIsAllowed = dish == null || dish.CheckoutChoices.FactionQuest != null ||
                                dish.CheckoutChoices.SpecialOrder != null;
            this.selectSimpleTradeButton.gameObject.SetActive(dishIsAllowed);
            this.simpleTradeInfoButton.gameObject.SetActive(!dishIsAllowed);
        }
    }
}
