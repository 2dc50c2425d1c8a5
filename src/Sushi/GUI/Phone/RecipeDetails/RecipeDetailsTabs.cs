/*
 * Drives a tab strip in which only the available tabs are visible and share the full width evenly.
 * SetAvailableTabs switches each button on or off by index and then lays out the visible ones.
 * SelectTab sends a request to a visible button.
 */
using CS.GUI;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Sushi.GUI.Phone.RecipeDetails
{
    public class RecipeDetailsTabs : GenericTabs
    {
        public override bool SelectTab(int value)
        {
            if (value == SelectedIndex || !IsValidTabIndex(value))
            {
                return false;
            }

            // Searches from the requested index onward for the first visible button. With tab 1
            // hidden, a request for 1 selects tab 2.
            int listIndex = tabButtons.FindIndex(value, x => x.gameObject.activeSelf);

            if (listIndex == -1)
            {
                return false;
            }

            return base.SelectTab(listIndex);
        }

        public void SetAvailableTabs(IReadOnlyList<int> indices)
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                // Each button stays visible only if its own index appears in indices.
                tabButtons[i].gameObject.SetActive(indices.Contains(i));
            }

            ResizeButtons();
        }

        private void ResizeButtons()
        {
            int activeButtons = tabButtons.Count(x => x.gameObject.activeSelf);

            // Returns early when no tab is visible, which avoids dividing by zero.
            if (activeButtons == 0)
            {
                return;
            }

            // Each active tab is given 1/n of the width at its position among active tabs, e.g. 2
            // active tabs give 0.5 each.
            float unit = 1f / activeButtons;
            int slot = 0;

            for (int i = 0; i < tabButtons.Count; i++)
            {
                GenericTabButton tab = tabButtons[i];

                if (tab.gameObject.activeSelf)
                {
                    UnityEngine.RectTransform rt = tab.transform as UnityEngine.RectTransform;

                    UnityEngine.RectTransform tabRT = tab.transform as UnityEngine.RectTransform;

                    // The slot counts only visible tabs, so hidden tabs leave no gaps. With 3
                    // visible tabs the ranges are 0–0.33, 0.33–0.67 and 0.67–1.
                    tabRT.anchorMin = tabRT.anchorMin.With(x: (slot * unit));
                    rt.anchorMax = rt.anchorMax.With(x: (slot + 1) * unit);
                    slot++;
                }
            }
        }
    }
}
