/*
 * Drives the phone tab that lists the orders now in progress. On enable it reads the current
 * orders from the PizzaService's OrdersManager, switches between the list and the empty-state
 * panel, and rebuilds the list. While enabled it listens for ended orders, which hides their rows,
 * and for reroll-perk changes and successful rerolls, which rebuild the list. It also listens for
 * controller switches, which move selection to the first row. Every subscription made in OnEnable
 * is removed in OnDisable, so the two must stay paired.
 */
namespace Pizza.GUI.PhoneUI
{
    using System;
    using System.Linq;
    using CS.GUI;
    using Baking.GUI.PhoneUI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Rewired;
    
    [AddComponentMenu("UI Pizza Active Orders Tab")]
    public class ActiveOrdersPanel : UIBehaviour
    {
        [SerializeField] private ActiveOrderList activeOrders = null;
        [SerializeField] private GameObject scrollView = null;
        [SerializeField] private GameObject noOrdersPanel = null;
        
        [SerializeField]
        private GUIJoystickScrollViewUpdater joystickScrollViewUpdater = null;

        /// <summary>
        /// Stays null when no PizzaService is registered at Awake; every use below is guarded by a
        /// null check or the null-conditional operator.
        /// </summary>
        private OrdersManager OrdersManager { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (Game.Services.TryGetService(out PizzaService session))
            {
                OrdersManager = session.OrdersManager;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Registered before the list is built, so an order that ends afterwards hides its row;
            // OnDisable unregisters it.
            OrdersManager?.RegisterOrderEndedEventHandler(RemoveActiveOrderElement);
            // Without a PizzaService the tab shows the empty-state panel.
            var anyOrder = OrdersManager != null && OrdersManager.CurrentOrders.Count > 0;
            scrollView.SetActive(anyOrder);
            noOrdersPanel.SetActive(!anyOrder);
            if (OrdersManager != null)
            {
                // ToList hands the view a new list rather than the manager's own collection.
                activeOrders.UpdateView(OrdersManager.CurrentOrders.ToList());
            }
            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var reroll))
            {
                reroll.OnPerkUnlock += RefreshReroll;
                reroll.PerkReset += RefreshReroll;
                reroll.PerkUsed += RefreshReroll;
            }

            Game.Input.OnControllerChanged += MeOnOnControllerChanged;

            SetupSelectionToFirstRecipe();
        }

        private void MeOnOnControllerChanged(ControllerType type)
        {
            // Only a switch to a joystick moves focus, to the first displayed row's info button;
            // an empty list leaves the selection as it is.
            if (type == ControllerType.Joystick && activeOrders.DisplayedElements.Any())
            {
                EventSystem.current.SetSelectedGameObject(activeOrders.DisplayedElements.First().InfoButton.gameObject);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OrdersManager?.UnregisterOrderEndedEventHandler(RemoveActiveOrderElement);
            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var reroll))
            {
                reroll.OnPerkUnlock -= RefreshReroll;
                reroll.PerkReset -= RefreshReroll;
                reroll.PerkUsed -= RefreshReroll;
            }

            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                joystickScrollViewUpdater.Update(activeOrders.DisplayedElements.Select(x=>x.InfoButton.gameObject));
            }
        }

        /// <summary>
        /// Adapter for perk events whose handler takes a bool; the flag is ignored and the whole
        /// list is rebuilt.
        /// </summary>
        private void RefreshReroll(bool canBeUsed)
        {
            RefreshReroll();
        }

        private void RefreshReroll()
        {
            if (OrdersManager != null)
            {
                activeOrders.UpdateView(OrdersManager.CurrentOrders.ToList());
            }
        }

        private void RemoveActiveOrderElement(PizzaOrder order)
        {
            // Hides the matching row instead of rebuilding the list; if no displayed row holds
            // that order, nothing happens.
            var element = activeOrders.DisplayedElements.FirstOrDefault(x => x.Order == order);
            element?.gameObject.SetActive(false);
        }

        private void ShowActiveOrderDetails(PizzaOrder order)
        {
            var view = PhoneController.Me.GetView<OrdersApp, OrderDetailsView>();
            view.SetData(order);
            view.Show(true);
        }

        private void RerollOrder(PizzaOrder order)
        {
            if (OrdersManager != null)
            {
                // The list is rebuilt only when the manager reports a successful reroll; the out
                // value is discarded.
                if (OrdersManager.RerollOrder(order, out var _))
                {
                    RefreshReroll();
                }
            }
        }

        public void SetupSelectionToFirstRecipe()
        {
            // Clearing first drops any selection left over from another view, so mouse users end
            // up with nothing selected.
            EventSystem.current.SetSelectedGameObject(null);
            if (Game.Input.JoystickControl && activeOrders.DisplayedElements.Any())
            {
                EventSystem.current.SetSelectedGameObject(activeOrders.DisplayedElements.First().InfoButton.gameObject);
            }
        }

        [Serializable]
        private class ActiveOrderList : UIContentPanel<ActiveOrdersPanel, ActiveOrderElement, PizzaOrder>
        {
            protected override void SetData(ActiveOrderElement uiElement, PizzaOrder dataElement)
            {
                // Binds each row to its order and gives it the parent's details and reroll
                // handlers, so button clicks come back to this panel.
                uiElement.SetData(dataElement, parentBehaviour.ShowActiveOrderDetails, parentBehaviour.RerollOrder);
            }
        }
    }
}
