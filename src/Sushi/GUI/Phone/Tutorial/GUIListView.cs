/*
 * Tutorial list screen: a column of category buttons, each of which can expand a grid of tutorial
 * blocks beneath it. Init must run before use. It passes the block listener to the grids
 * controller and builds one button per configured category, and all buttons share
 * OnCategoryButtonClicked. Clicking a selected button collapses it; clicking another selects it
 * and collapses whichever was open. Show and Hide only toggle the canvas and IsOpen.
 */
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App List View")]
    public class GUIListView: MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private CategoriesListPanel categoriesListPanel;
        [SerializeField] private TutorialGridsController gridsController;
        
        private ScrollRect myScroll;

        public bool IsOpen { get; private set; }
        
        /// <summary>
        /// Looks up the first ScrollRect among the children on first use and caches it. If none is
        /// found, the lookup runs again on the next access.
        /// </summary>
        private ScrollRect ScrollRect
        {
            get
            {
                if (myScroll == null)
                {
                    myScroll = GetComponentInChildren<ScrollRect>();
                }

                return myScroll;
            }
        }
        
        public void Init(ITutorialBlockEventsListener listener)
        {
            gridsController.Init(listener);
            // Hides the panel's template object so it does not show as an entry.
            categoriesListPanel.ObjectPrefab.gameObject.SetActive(false);

            var categoryData = new List<CategoryButtonData>();
            // One delegate instance shared by every category button.
            var categoryButtonCallback = new System.Action<GUICategoryButton>(OnCategoryButtonClicked);
                
            // Builds one button per dictionary entry, in the dictionary's enumeration order.
            foreach (var categoryToTutorialsPair in Game.Configurations.Sushi.Tutorial.TutorialsByCategory)
            {
                int categoryId = categoryToTutorialsPair.Key;
                var tutorials = categoryToTutorialsPair.Value;
                categoryData.Add(new CategoryButtonData(categoryId, tutorials, categoryButtonCallback));
            }
                
            categoriesListPanel.UpdateView(categoryData);
        }

        public void Show()
        {
            IsOpen = true;
            canvas.enabled = true;
        }

        public void SelectFirstItem()
        {
            // Gives the first category focus for joystick navigation; does nothing when the list
            // is empty.
            if (categoriesListPanel.SpawnedElements.Count > 0)
            {
                EventSystem.current.SetSelectedGameObject(categoriesListPanel.SpawnedElements[0].gameObject);
            }
        }
        
        public void Hide()
        {
            IsOpen = false;
            canvas.enabled = false;
        }

        public void HandleJoystickInput()
        {
            if (categoriesListPanel.SpawnedElements.Count > 0)
            {
                // Called only when the list has at least one button.
                GUIJoystickScrollViewUpdater.UpdateSelected(ScrollRect, categoriesListPanel.SpawnedElements[0]);
            }
        }

        private void OnCategoryButtonClicked(GUICategoryButton button)
        {
            // Clicking the open category collapses it, so the buttons act as toggles.
            if (button.IsSelected)
            {
                button.SetSelected(false);
                HideTutorials(button);
            }
            else
            {
                SelectCategoryExclusive(button.Id);
            }
        }

        private void SelectCategoryExclusive(int id)
        {
            // Visits every button so that at most one stays selected. The old one is collapsed and
            // deselected, the new one expanded and selected, and a button already in its wanted
            // state is left alone. For example, with button 2 open and id 5 clicked, button 2
            // hides and button 5 displays.
            for (int i = 0; i < categoriesListPanel.SpawnedElements.Count; i++)
            {
                GUICategoryButton button = categoriesListPanel.SpawnedElements[i];
                bool isNewSelectedOne = button.Id == id;
                if (button.IsSelected && !isNewSelectedOne)
                {
                    HideTutorials(button);
                    button.SetSelected(false);
                }
                else if (!button.IsSelected && isNewSelectedOne)
                {
                    DisplayTutorials(button);
                    button.SetSelected(true);
                }
            }
        }

        private void HideTutorials(GUICategoryButton categoryButton)
        {
            gridsController.HideTutorials(categoryButton);
        }
        
        private void DisplayTutorials(GUICategoryButton categoryButton)
        {
            gridsController.DisplayTutorials(categoryButton);
        }

        public void UpdateTutorialUnlockStatus()
        {
            gridsController.UpdateUnlockStatus();
        }

        /// <summary>
        /// Collapses the first selected button and returns true, or returns false when none is
        /// selected. Since selection is exclusive, at most one button is affected.
        /// </summary>
        public bool TryCollapseActiveCategory()
        {
            for (int i = 0; i < categoriesListPanel.SpawnedElements.Count; i++)
            {
                GUICategoryButton button = categoriesListPanel.SpawnedElements[i];
                if(button.IsSelected)
                {
                    button.SetSelected(false);
                    HideTutorials(button);

                    return true;
                }
            }

            return false;
        }
    }
}
