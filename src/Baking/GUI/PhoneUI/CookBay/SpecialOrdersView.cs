/*
 * Three-tab phone list of special orders: tab 0 pending, tab 1 ongoing, tab 2 archived, each
 * backed by its own pool of rows under one shared parent. RefreshView hides every pooled row and
 * queries the baking service for orders in the selected state. It then fills that tab's pool or
 * shows the empty panel. Tab clicks refresh only when the selection changed, while opening the
 * view and push notifications received while active force a refresh. Row buttons route back here
 * to open details or to accept or reject by OrderUniqueID.
 */
using System;
using System.Collections.Generic;
using Baking.GameplayFlow;
using Baking.GUI.PhoneUI.PastryExpress;
using CS.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrdersView : MobileAppView, IPushNotification
    {
        [SerializeField]
        private GUIButtonGroup tabs;
        [SerializeField]
        private RectTransform spawningParent;
        [SerializeField]
        private SpecialOrderPendingElement pendingElementPrefab;
        [SerializeField]
        private SpecialOrderOngoingElement ongoingElementPrefab;
        [SerializeField]
        private SpecialOrderArchiveElement archivedElementPrefab;
        [SerializeField]
        private GameObject ordersPanel;
        [SerializeField]
        private GameObject noOrdersPanel;
        [SerializeField]
        private Scrollbar scroll;

        /// <summary>
        /// Last tab index rendered; RefreshView compares it with the group's selection to skip
        /// redundant rebuilds.
        /// </summary>
        private int currentTab;
        private float scrollSpeed = 10f;

        private List<SpecialOrderPendingElement> spawnedPendingElements = new List<SpecialOrderPendingElement>();
        private List<SpecialOrderOngoingElement> spawnedOngoingElements = new List<SpecialOrderOngoingElement>();
        private List<SpecialOrderArchiveElement> spawnedArchivedElements = new List<SpecialOrderArchiveElement>();

        public bool PushedNotification { get; private set; }

        protected override void InitView()
        {
            base.InitView();

            currentTab = tabs.SelectedIndex;
            tabs.AddListenerToButtons(() => RefreshView());
        }

        /// <summary>
        /// Only under joystick control does this drive the scrollbar, at scrollSpeed per frame.
        /// </summary>
        private void Update()
        {
            if (Game.Input.JoystickControl)
            {
                FakeCanvasPointer.ControlVerticalScroll(scroll, scrollSpeed);
            }
        }

        /// <summary>
        /// Pools grow but never shrink: with 5 orders and 3 rows, 2 rows are instantiated; with 2
        /// orders and 5 rows, rows 0 and 1 are bound and rows 2 to 4 deactivated. The dataSetter's
        /// return value is unused.
        /// </summary>
        private void UpdateView<T>(
            List<IBakingSpecialOrderRead> ordersToDisplay,
            List<T> spawnedElements,
            T orderPrefab,
            Func<SpecialOrderElementBase, IBakingSpecialOrderRead, T> dataSetter)
            where T : SpecialOrderElementBase
        {
            for (var i = ordersToDisplay.Count - spawnedElements.Count; i > 0; i--)
            {
                var spawnedElement = Instantiate(orderPrefab, spawningParent);
                spawnedElements.Add(spawnedElement);
            }

            // Rows past the order count are deactivated rather than destroyed, so a longer list
            // later reuses them.
            for (var i = 0; i < spawnedElements.Count; i++)
            {
                if (i < ordersToDisplay.Count)
                {
                    spawnedElements[i].gameObject.SetActive(true);
                    dataSetter(spawnedElements[i], ordersToDisplay[i]);
                }
                else
                {
                    spawnedElements[i].gameObject.SetActive(false);
                }
            }
        }

        private void ShowPendingOrders(List<IBakingSpecialOrderRead> ordersToDisplay)
        {
            UpdateView(
                ordersToDisplay,
                spawnedPendingElements,
                pendingElementPrefab,
                (uiElement, bakingSpecialOrder) =>
                {
                    // The cast is needed because the four-argument SetData exists only on the
                    // pending row type.
                    var element = (SpecialOrderPendingElement)uiElement;
                    element.SetData(
                        bakingSpecialOrder,
                        () => { ShowOrderDetails(bakingSpecialOrder); },
                        () => { Game.Services.GetService<BakingService>().SpecialOrders.RejectSpecialOrder(bakingSpecialOrder.OrderUniqueID); },
                        () => { Game.Services.GetService<BakingService>().SpecialOrders.AcceptSpecialOrder(bakingSpecialOrder.OrderUniqueID); });
                    return element;
                });
        }

        private void ShowOngoingOrders(List<IBakingSpecialOrderRead> ordersToDisplay)
        {
            UpdateView(
                ordersToDisplay,
                spawnedOngoingElements,
                ongoingElementPrefab,
                (uiElement, bakingSpecialOrder) =>
                {
                    // The cast makes the ongoing row's own SetData, which hides the base one, run
                    // and draw the countdown immediately.
                    var element = (SpecialOrderOngoingElement)uiElement;
                    element.SetData(
                        bakingSpecialOrder,
                        () => { ShowOrderDetails(bakingSpecialOrder); });
                    return element;
                });
        }

        private void ShowArchivedOrders(List<IBakingSpecialOrderRead> ordersToDisplay)
        {
            UpdateView(
                ordersToDisplay,
                spawnedArchivedElements,
                archivedElementPrefab,
                (uiElement, bakingSpecialOrder) =>
                {
                    var element = (SpecialOrderArchiveElement)uiElement;
                    element.SetData(
                        bakingSpecialOrder,
                        () => { ShowOrderDetails(bakingSpecialOrder); });
                    return element;
                });
        }

        public void RefreshView(bool force = false)
        {
            // The tab-click listener calls without force, so clicking the already-selected tab
            // does nothing.
            if (currentTab == tabs.SelectedIndex && !force)
            {
                return;
            }

            currentTab = tabs.SelectedIndex;

            // All three pools share spawningParent, so rows left from the previous tab must be
            // hidden before any are shown.
            DisableAllElements(spawnedPendingElements);
            DisableAllElements(spawnedOngoingElements);
            DisableAllElements(spawnedArchivedElements);

            var ordersToDisplay = new List<IBakingSpecialOrderRead>();

            switch (currentTab)
            {
                case 0:
                    ordersToDisplay = Game.Services.GetService<BakingService>().SpecialOrders.FindSpecialOrders(SpecialOrderState.Pending);
                    break;
                case 1:
                    ordersToDisplay = Game.Services.GetService<BakingService>().SpecialOrders.FindSpecialOrders(SpecialOrderState.Ongoing);
                    break;
                case 2:
                    ordersToDisplay = Game.Services.GetService<BakingService>().SpecialOrders.FindSpecialOrders(SpecialOrderState.Archived);
                    break;
                // Any index beyond 2 throws, after the pools are already hidden and currentTab
                // updated.
                default:
                    throw new NotImplementedException("Only 3 tabs implemented.");
            }

            if (ordersToDisplay.Count > 0)
            {
                ordersPanel.SetActive(true);
                noOrdersPanel.SetActive(false);

                switch (currentTab)
                {
                    case 0:
                        ShowPendingOrders(ordersToDisplay);
                        break;
                    case 1:
                        ShowOngoingOrders(ordersToDisplay);
                        break;
                    case 2:
                        ShowArchivedOrders(ordersToDisplay);
                        break;
                }
            }
            else
            {
                ordersPanel.SetActive(false);
                noOrdersPanel.SetActive(true);
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            // The refresh is forced because the tab selection is usually unchanged between
            // displays, which would otherwise skip the rebuild.
            RefreshView(true);

            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneSpecialOrdersApplicationOpened();
        }

        private void ShowOrderDetails(IBakingSpecialOrderRead bakingSpecialOrder)
        {
            // Details are shown through the PastryExpressApp's view; Show runs before SetData
            // binds the order.
            var specialOrdersDetailsView = PhoneController.Me.GetView<PastryExpressApp, SpecialOrderDetailsView>();
            specialOrdersDetailsView.Show();
            specialOrdersDetailsView.SetData(bakingSpecialOrder);
        }

        private void DisableAllElements<T>(List<T> spawnedElements) where T : SpecialOrderElementBase
        {
            foreach (var element in spawnedElements)
            {
                element?.gameObject.SetActive(false);
            }
        }

        public void OnPushNotification()
        {
            // The flag stays set until MarkAsRead; a hidden view only records it and reloads on
            // its next OnShowView.
            PushedNotification = true;
            if (Active)
            {
                RefreshView(true);
            }
        }

        public void MarkAsRead()
        {
            PushedNotification = false;
        }
    }
}
