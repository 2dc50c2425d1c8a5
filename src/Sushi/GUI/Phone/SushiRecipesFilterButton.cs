/*
 * Switches between two button groups for the recipe filter. One appears when no filter is set, and
 * the other, which includes a clear button, appears when filters are set. Neither group appears
 * unless the button is marked active. Both show-filters buttons share the same callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
   public class SushiRecipesFilterButton : MonoBehaviour
   {
      [Header("Empty filters")]
      [SerializeField]
      private GameObject emptyFiltersObject;
      [SerializeField]
      private Button emptyShowFiltersButton;

      [Header("Active filters")]
      [SerializeField]
      private GameObject activeFiltersObject;
      [SerializeField]
      private Button showFiltersButton;
      [SerializeField]
      private Button clearFiltersButton;

      /// <summary>
      /// Both flags start false, so Init hides both groups until SetActive and UpdateState are
      /// called.
      /// </summary>
      private bool active;
      private bool filtersEmpty;

      public void Init(UnityAction onFiltersClicked, UnityAction onClearFiltersClicked)
      {
         emptyShowFiltersButton.onClick.AddListener(onFiltersClicked);
         showFiltersButton.onClick.AddListener(onFiltersClicked);
         clearFiltersButton.onClick.AddListener(onClearFiltersClicked);

         UpdateButtons();
      }

      public void SetActive(bool value)
      {
         active = value;
         UpdateButtons();
      }

      public void UpdateState(RecipeFilter activeFilter)
      {
         filtersEmpty = activeFilter.IsEmpty;
         UpdateButtons();
      }

      /// <summary>
      /// When active, exactly one group is visible; when inactive, neither is.
      /// </summary>
      private void UpdateButtons()
      {
         emptyFiltersObject.SetActive(filtersEmpty && active);
         activeFiltersObject.SetActive(!filtersEmpty && active);
      }
   }
}
