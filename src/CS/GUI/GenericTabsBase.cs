/*
 * Owns the tab buttons. In Awake it gives each button its list index and a click callback, then
 * selects the first. Clicks flow back through SelectTab, which deselects the current tab before
 * selecting the new one and then raises SelectedChanged. SelectNext and SelectPrevious walk the
 * list from the current index, skipping buttons whose IsActive is false, and step with the looped
 * index helpers when loopIndex is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class GenericTabsBase<T> : MonoBehaviour where T : GenericTabButton
    {
        [SerializeField]
        protected List<T> tabButtons;

        /// <summary>
        /// Starts at 0 to match the tab selected in Awake. With an empty list it stays 0 even
        /// though no tab exists.
        /// </summary>
        private int selectedIndex;

        public int SelectedIndex => selectedIndex;
        public event Action SelectedChanged;
        public IReadOnlyList<T> TabButtons => tabButtons;

        protected virtual void Awake()
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                tabButtons[i].Init(i, OnTabClicked);
            }

            if (tabButtons.Count > 0)
            {
                tabButtons[0].SetSelected(true);
            }
        }

        public virtual bool SelectTab(int value)
        {
            if (!IsValidTabIndex(value))
            {
                return false;
            }

            // Choosing the tab that is already selected still deselects and reselects it, so every
            // event fires again.
            tabButtons[SelectedIndex].SetSelected(false);

            selectedIndex = value;
            tabButtons[SelectedIndex].SetSelected(true);

            SelectedChanged?.Invoke();

            return true;
        }

        public void SelectPrevious(bool loopIndex = true)
        {
            int nextIndex = SelectedIndex;
            // At most Count steps are taken. Example without looping: four tabs, tab 1 selected,
            // tab 2 inactive. SelectNext(false) skips 2 and selects 3. From 3, the next step
            // reaches 4, fails IsValidTabIndex and stops.
            for (int i = 0; i < tabButtons.Count; i++)
            {
                if (loopIndex)
                {
                    tabButtons.DecrementIndexLooped(ref nextIndex);
                }
                else
                {
                    nextIndex--;
                }

                // Stops at the first invalid index, or on returning to the selected tab, without
                // changing selection.
                if(!IsValidTabIndex(nextIndex) || nextIndex == SelectedIndex)
                {
                    break;
                }

                T newTabButton = tabButtons[nextIndex];

                if (newTabButton.IsActive)
                {
                    SelectTab(nextIndex);
                    break;
                }
            }
        }

        public void SelectNext(bool loopIndex = true)
        {
            int nextIndex = SelectedIndex;
            for (int i = 0; i < tabButtons.Count; i++)
            {
                if (loopIndex)
                {
                    tabButtons.IncrementIndexLooped(ref nextIndex);
                }
                else
                {
                    nextIndex++;
                }

                if (!IsValidTabIndex(nextIndex) || nextIndex == SelectedIndex)
                {
                    break;
                }

                T newTabButton = tabButtons[nextIndex];

                if (newTabButton.IsActive)
                {
                    SelectTab(nextIndex);
                    break;
                }
            }
        }

        private void OnTabClicked(GenericTabButton tabButton)
        {
            // Routes clicks through SelectTab, so a click gets the same deselect, select and event
            // order as code-driven selection.
            SelectTab(tabButton.TabIndex);
        }

        protected bool IsValidTabIndex(int value)
        {
            return value >= 0 && value < tabButtons.Count;
        }
    }
}
