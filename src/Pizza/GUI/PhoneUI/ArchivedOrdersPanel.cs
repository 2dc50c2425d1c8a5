/*
 * Drives the phone tab that lists past orders. On enable it fetches the order history from the
 * PizzaService's OrdersSummaryManager, converts each entry to ArchivedOrderData, switches between
 * the list and the empty-state panel, and rebuilds the list, trimming it in sandbox mode. Each
 * row's info button opens ArchivedOrderSummaryView for that entry. Joystick focus goes to the
 * first row on enable and on each switch to a joystick.
 */
namespace Pizza.GUI.PhoneUI
{
    using CS.GUI;
    using Baking.GUI.PhoneUI;
    using System.Linq;
    using System.Collections.Generic;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Rewired;
    using UnityEngine.UI;
    
    [AddComponentMenu("UI Pizza Archived Orders Tab")]
    public class ArchivedOrdersPanel : UIBehaviour
    {
        [SerializeField]
        private int maxNumberOfOrdersInSandbox = 10;
        [SerializeField] private ArchivedOrderList archivedOrders = null;
        [SerializeField] private GameObject scrollView = null;
        [SerializeField] private GameObject noOrdersPanel = null;
        
        [SerializeField]
        private GUIJoystickScrollViewUpdater joystickScrollViewUpdater = null;
        
        /// <summary>
        /// Set before the sandbox trim, and read by Update and the controller handler so that they
        /// skip an empty list.
        /// </summary>
        private bool anyOrders;

        private OrdersSummaryManager OrdersSummaryManager { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (Game.Services.TryGetService(out PizzaService session))
            {
                OrdersSummaryManager = session.OrdersSummaryManager;
            }
        }

        private List<ArchivedOrderSummaryView.ArchivedOrderData> PrepareHistory()
        {
            // Needs OrdersSummaryManager, which is null when no PizzaService was found at Awake;
            // the exception that follows is caught and logged by OnEnable.
            List<OrderSummaryData> orderHistory = OrdersSummaryManager.GetHistory(Game.Configurations.Pizza.Constants.PizzaOrdersConstants.NumberOfOrdersToShowInHistory);
            var archivedOrders = new List<ArchivedOrderSummaryView.ArchivedOrderData>();
            orderHistory.ForEach(x => { archivedOrders.Add(x.ToArchivedOrderData()); });
            return archivedOrders;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Any failure while building the list is logged instead of propagating out of
            // OnEnable, which leaves the panel in whatever state it had reached.
            try
            {
                var archiveOrders = PrepareHistory();
                anyOrders = archiveOrders.Count > 0;
                scrollView.SetActive(anyOrders);
                noOrdersPanel.SetActive(!anyOrders);
                if (GameManager.Me.GameState.HasFlag(GameState.PizzaSandbox))
                {
                    if (archiveOrders.Count > maxNumberOfOrdersInSandbox)
                    {
                        // Keeps the last entries of the list: 15 entries with a limit of 10 give
                        // toSkip 5, which keeps indices 5 to 14.
                        var toSkip = archiveOrders.Count - maxNumberOfOrdersInSandbox;

                        archiveOrders = archiveOrders.GetRange(toSkip, maxNumberOfOrdersInSandbox);
                    }
                }

                archivedOrders.UpdateView(archiveOrders);
                Game.Input.OnControllerChanged += MeOnOnControllerChanged;
                if (anyOrders)
                {
                    // Relies on UpdateView having produced at least one displayed row whenever
                    // anyOrders is true.
                    EventSystem.current.SetSelectedGameObject(archivedOrders.DisplayedElements.First().InfoBtn.gameObject);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        private void Update()
        {
            if (Game.Input.JoystickControl && anyOrders)
            {
                joystickScrollViewUpdater.Update(archivedOrders.DisplayedElements.Select(x=>x.InfoBtn.gameObject));
            }
        }

        private void ShowArchivedOrderDetails(ArchivedOrderSummaryView.ArchivedOrderData order)
        {
            var view = PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>();
            view.SetData(order);
            view.Show(true);
        }
        
        private void MeOnOnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick && anyOrders)
            {
                EventSystem.current.SetSelectedGameObject(archivedOrders.DisplayedElements.First().InfoBtn.gameObject);
            }
        }

        [Serializable]
        private class ArchivedOrderList : UIContentPanel<ArchivedOrdersPanel, ArchivedOrderElement, ArchivedOrderSummaryView.ArchivedOrderData>
        {
            protected override void SetData(ArchivedOrderElement uiElement, ArchivedOrderSummaryView.ArchivedOrderData dataElement)
            {
                // The lambda captures this row's data, so clicking its info button opens the
                // summary of that entry.
                uiElement.SetData(dataElement, () => { parentBehaviour.ShowArchivedOrderDetails(dataElement); });
            }
        }
    }
}
