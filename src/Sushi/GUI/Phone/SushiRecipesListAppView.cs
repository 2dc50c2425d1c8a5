/*
 * Implements the recipe list screen. The selected tab's data provider, combined with the filter
 * held by the recipe filters view, produces the rows shown in the panel. Changing tabs, showing
 * the view, and clearing filters all rebuild the list. Badge ids from each tab's provider feed a
 * controller that lights tab badges, and that controller is enabled and disabled along with the
 * view. Gamepad input switches tabs, opens the filters and clears them.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.GUI;
using Sushi.GUI.Phone.Recipes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sushi.GUI.Phone
{
   public class SushiRecipesListAppView : MobileAppView
   {
      [Serializable]
      public class RecipesListPanel : UIContentPanel<SushiRecipesListAppView, SushiRecipesListElement, RecipeListPanelElementData>
      {
         [SerializeField]
         private Transform backgroundsParent;

         protected override void SetData(SushiRecipesListElement uiElement, RecipeListPanelElementData dataElement)
         {
            uiElement.SetData(dataElement);
         }

         protected override void OnElementSpawned(SushiRecipesListElement uiElement)
         {
            base.OnElementSpawned(uiElement);
            // The new element's position in spawnedObjects sets its background, so spawn order
            // decides the alternating shading.
            uiElement.InitBackground(spawnedObjects.Count - 1, backgroundsParent);
         }
      }

      protected override bool ShouldDisplayVirtualCursor => false;

      [Header("Tabs")]
      [SerializeField]
      private RecipeListTabs tabs;

      [Header("Recipes List")]
      [SerializeField]
      private RecipesListPanel listPanel;

      [Header("Filters")]
      [SerializeField]
      private SushiRecipesFilterButton filterButton;

      private TabNotificationBadgesController tabBadgesController;

      protected override void InitView()
      {
         base.InitView();

         // Disables the template object, so the prefab itself never appears as a list row.
         listPanel.ObjectPrefab.gameObject.SetActive(false);
         filterButton.Init(OnFiltersClicked, OnClearFiltersClicked);
         tabs.SelectedChanged += OnTabClicked;

         // Tab badges are keyed by tab index. The lambda maps an index back to its button,
         // matching the dictionary built in PrepareTabBadgesDictionary.
         tabBadgesController = new TabNotificationBadgesController(Game.CurrentSushiGameService.Notifications, idx => tabs.TabButtons[idx], PrepareTabBadgesDictionary());
      }

      private void OnClearFiltersClicked()
      {
         // The filter object belongs to the recipe filters view, so Clear changes the filter that
         // view shows as well.
         var filter = GetActiveFilter();
         if (filter.IsEmpty)
         {
            // Clearing an already empty filter skips the rebuild.
            return;
         }

         filter.Clear();
         filterButton.UpdateState(filter);
         UpdateList();
      }

      private void OnFiltersClicked()
      {
         PhoneController.Me.GetView<SushiRecipesApp, RecipeFiltersAppView>().Show(true);
      }

      private void OnTabClicked()
      {
         filterButton.SetActive(tabs.CurrentDataProvider.DoesSupportFilters);
         UpdateList();
      }

      protected override void OnShowView()
      {
         base.OnShowView();
         // The button state is refreshed on every show, because the filter may have changed in the
         // filters view while this view was hidden.
         filterButton.SetActive(tabs.CurrentDataProvider.DoesSupportFilters);
         filterButton.UpdateState(GetActiveFilter());
         UpdateList();

         tabBadgesController.Enable();
      }

      protected override void OnHideView()
      {
         base.OnHideView();
         tabBadgesController.Disable();
      }

      private void UpdateList()
      {
         RecipeFilter filter = GetActiveFilter();
         var recipes = tabs.CurrentDataProvider.GetListElements(filter);
         listPanel.UpdateView(recipes);
         // Selection is cleared after the rows are replaced, as in the cart view.
         EventSystem.current.SetSelectedGameObject(null);
      }

      private RecipeFilter GetActiveFilter()
      {
         return PhoneController.Me.GetView<SushiRecipesApp, RecipeFiltersAppView>().CurrentFilter;
      }

      private void Update()
      {
         if (!Active)
         {
            return;
         }

         if (Game.Input.JoystickControl)
         {
            ShowHintsForGamepad(true, true);
         }

         if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative))
         {
            tabs.SelectPrevious();
         }
         else if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive))
         {
            tabs.SelectNext();
         }

         // The filters shortcut is ignored for tabs whose provider does not support filters,
         // matching the hidden filter button.
         if (Game.Input.UIAccept2.GetButtonDown() && tabs.CurrentDataProvider.DoesSupportFilters)
         {
            OnFiltersClicked();
         }

         if (Game.Input.UICancel2.GetButtonDown())
         {
            // Unlike the filters shortcut, clearing is not gated by tab support;
            // OnClearFiltersClicked exits early when the filter is already empty.
            OnClearFiltersClicked();
         }

         GUIJoystickScrollViewUpdater.UpdateSelected(scrollRect, listPanel.DisplayedElements);
      }

      private Dictionary<int, IReadOnlyList<NotificationBadgeId>> PrepareTabBadgesDictionary()
      {
         var dictionary = new Dictionary<int, IReadOnlyList<NotificationBadgeId>>();

         // Keys are button indices, so the order of TabButtons must match the indices the tab
         // controller later asks for.
         for (var idx = 0; idx < tabs.TabButtons.Count; idx++)
         {
            var button = tabs.TabButtons[idx];
            var dataProv = button.DataProvider;
            dictionary.Add(idx, dataProv.GetBadgeIds());
         }

         return dictionary;
      }
   }
}
