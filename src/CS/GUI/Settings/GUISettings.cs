/*
 * Runs the settings window. It owns four setting sections and a row of tab buttons paired with tab
 * content panels, and routes input to the active tab. Each frame, unless a popup is open, an
 * accept button saves the current tab, a cancel button resets it to defaults, and the tab axis
 * moves between tabs. Moving to another tab with the axis saves the tab being left, then updates
 * the button group, shows the new panel and moves UI selection onto the new tab button. Open
 * dropdowns take priority: showing a tab or going back closes the dropdown instead.
 */
using CS.GUI.Popups;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.Settings
{
    public class GUISettings : GUISingleInitWindow
    {
        [SerializeField]
        private GUISettingsGeneral general;
        [SerializeField]
        private GUISettingsVideo video;
        [SerializeField]
        private GUIAudioSettings audio;
        [SerializeField]
        private GUIInputSettings input;

        [SerializeField]
        private GUIButtonGroup tabs;
        [SerializeField]
        private GUISettingsContent[] tabsContent;

        [SerializeField]
        private GUIDismissablePopup dismissablePopup;

        /// <summary>
        /// Index into tabsContent of the shown panel. It is kept between openings, so Show reopens
        /// the last tab.
        /// </summary>
        private int currentTab;

        public bool IsActive => gameObject.activeSelf;

        public GUISettingsGeneral GeneralSettings => general;
        public GUISettingsVideo VideoSettings => video;
        public GUIAudioSettings AudioSettings => audio;
        public GUIInputSettings InputSettings => input;

        public GUIDismissablePopup ResetSettingsPopup => dismissablePopup;

        public const int TabCount = 4;

        /// <summary>
        /// The general, video and audio sections are refreshed from stored values each time the
        /// window becomes active.
        /// </summary>
        private void OnEnable()
        {
            GeneralSettings.Load();
            VideoSettings.LoadLast();
            AudioSettings.LoadAndApply();
        }

        private void OnDisable()
        {
            AudioSettings.LoadAndApply();
        }

        protected override void Update()
        {
            // While any popup is open, the window ignores input, including the base window
            // handling.
            if (GUIPopup.AnyPopupActive)
            {
                return;
            }

            base.Update();
            if(Game.Input.UIAccept2.GetButtonDown())
            {
                SaveCurrentTab();
            }
            if (Game.Input.UICancel2.GetButtonDown())
            {
                tabsContent[currentTab].ResetToDefault();
            }
            TryChangeTab();
        }

        private void TryChangeTab()
        {
            // A tab that reports IsTabSwitchable as false keeps the tab axis from changing tabs.
            if (tabsContent[currentTab].IsTabSwitchable == false) return;
            if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative))
            {
                SelectTab(tabs.SelectPrevious);
            }
            else if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive))
            {
                SelectTab(tabs.SelectNext);
            }
        }

        private void SelectTab(Action tabSelected)
        {
            // Saving happens before the selection moves, because ShowTab changes currentTab and
            // Save acts on the current tab.
            SaveCurrentTab();
            tabSelected?.Invoke();
            ShowTab(tabs.SelectedIndex);
            // Applies the new index to the button group, then gives its button UI focus for
            // controller navigation.
            tabs.SelectIndex(tabs.SelectedIndex);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(tabs.SelectedItem.gameObject);
        }

        protected override void InitView()
        {
            base.InitView();

            QualitySettings.maxQueuedFrames = 2;
            GeneralSettings.Init();
            VideoSettings.Init();
            AudioSettings.Init();

            // Clicking a tab button shows the matching panel; unlike SelectTab, this path does not
            // save the tab being left.
            tabs.AddListenerToButtons(() =>
            {
                ShowTab(tabs.SelectedIndex);
            });
        }

        public override void Show(Action onBack = null, Action onHide = null)
        {
            base.Show(onBack, onHide);
            Game.KitchenServices?.KitchenInput?.SetCursor(false, !Game.Input.JoystickControl);

            // Reopens the tab shown last time and puts UI focus on its button.
            ShowTab(currentTab);
            tabs.SelectIndex(tabs.SelectedIndex);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(tabs.SelectedItem.gameObject);
        }

        public override void BackToPrevious()
        {
            // IsAnyDropdownActive also closes the open dropdown, so one back press closes the list
            // and a second one leaves the window.
            if (IsAnyDropdownActive())
            {
                /// Let them handle input
                return;
            }

            base.BackToPrevious();
        }

        public void ShowTab(int index)
        {
            if (IsAnyDropdownActive())
            {
                /// Let them handle input
                return;
            }

            // The index is clamped into range: with four panels, -2 becomes 0 and 7 becomes 3.
            // With no panels, the index ends at -1 and the method returns without touching
            // tabsContent.
            if (index < 0)
            {
                index = 0;
            }

            if (index >= tabsContent.Length)
            {
                index = tabsContent.Length - 1;
            }

            if (index < 0)
            {
                return;
            }
            // The old panel is hidden before currentTab changes, so only one panel is shown.
            tabsContent[currentTab].Hide();
            currentTab = index;
            tabsContent[currentTab].Show();
        }

        public void SaveCurrentTab()
        {
            tabsContent[currentTab].Save();
        }

        private bool IsAnyDropdownActive()
        {
            // A Dropdown has Toggle children only while its option list is open, so finding
            // Toggles means a list is showing. That dropdown is closed and true is returned; only
            // the first open dropdown found is closed.
            var dropDowns = transform.GetComponentsInChildren<Dropdown>();
            foreach (var dropDown in dropDowns)
            {
                if (dropDown.GetComponentsInChildren<Toggle>().Length > 0)
                {
                    dropDown.Hide();
                    return true;
                }
            }
            return false;
        }
    }
}
