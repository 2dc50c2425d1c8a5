/*
 * Phone app view that hosts the order tabs and activates the tab view whose index matches the
 * selected tab. Tab changes, whether from clicks or from the gamepad's tab axis in Update, lead to
 * OnSelectedTabChanged. That method activates the matching view, deactivates the rest and raises
 * ActiveViewChanged. While the app is active and a joystick is in control, the active tab receives
 * its gamepad input every frame.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.Phone.Orders
{
    public class SushiOrdersAppView : MobileAppView
    {
        [Header("SushiOrdersAppView")]
        [SerializeField] private GenericTabs tabs;
        [SerializeField] private List<OrderAppTabView> views;

        private OrderAppTabView activeView;

        public event Action ActiveViewChanged;

        protected override bool ShouldDisplayVirtualCursor => false;

        public OrderAppTabView ActiveView => activeView;
        
        protected override void InitView()
        {
            base.InitView();
            
            tabs.SelectedChanged += OnSelectedTabChanged;
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            
            // With notifications pending and another tab selected, the first tab is selected.
            // Otherwise the current selection is reapplied so the matching view is shown again.
            if (Game.KitchenServices.MobileNotifications.HasNotifications(this) && tabs.SelectedIndex != 0)
            {
                tabs.SelectTab(0);
            }
            else
            {
                OnSelectedTabChanged();
            }
        }

        private void Update()
        {
            if (!Active)
            {
                return;
            }
            
            if (Game.Input.JoystickControl)
            {
                ShowHintsForGamepad(false, true, false, "");

                if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative, false, ""))
                {
                    tabs.SelectPrevious();
                }
                else if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive, false, ""))
                {
                    tabs.SelectNext();
                }
                
                if (activeView != null)
                {
                    activeView.HandleJoystickInput();
                }
            }
        }

        private void OnSelectedTabChanged()
        {
            var selectedTabIndex = tabs.SelectedIndex;
            for (int i = 0; i < views.Count; i++)
            {
                // SetActive is called on every view each time, so the selected view reruns
                // OnShowView and every other view runs OnHideView, even one that was already
                // hidden.
                views[i].SetActive(i == selectedTabIndex);
            }

            // An index past the end of the views list leaves every view hidden, keeps the previous
            // activeView and raises no event.
            if (selectedTabIndex < views.Count)
            {
                activeView = views[selectedTabIndex];
                ActiveViewChanged?.Invoke();
            }
        }
    }
}
