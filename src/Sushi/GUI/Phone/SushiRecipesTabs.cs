/*
 * Defines the recipe list's tab buttons, each tied to a serialized data provider and a badge
 * image. The tab group exposes the selected button's provider to the list view.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
   [RequireComponent(typeof(ExtendableButton))]
   public class RecipeListTabButton : GenericTabButton, INotificationBadgeOwner
   {
      public RecipeTabDataProvider DataProvider
      {
         get
         {
            return dataProvider;
         }
      }

      [SerializeField]
      private RecipeTabDataProvider dataProvider;
      [SerializeField]
      private Image newBadgeNotification;

      public void SetBadgeActive(bool value)
      {
         newBadgeNotification.enabled = value;
      }
   }

   public class RecipeListTabs : GenericTabsBase<RecipeListTabButton>
   {
      public RecipeTabDataProvider CurrentDataProvider
      {
         get
         {
            // Assumes SelectedIndex is a valid index into tabButtons; there is no bounds check
            // here.
            return tabButtons[SelectedIndex].DataProvider;
         }
      }
   }
}
