/*
 * Draws one row of the recipe list: name, icon, optional stars and a "new" marker. Clicking
 * forwards to the row's data, and highlighting the row clears its new flag. Its background is
 * moved under a shared parent, colored by row parity, and kept the same size as the row and shown
 * only while the row is enabled.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Phone
{
   public class SushiRecipesListElement : UIBehaviour
   {
      [SerializeField]
      private Image background;

      [SerializeField]
      private ExtendableButton selectButton;
      [SerializeField]
      private AutoLocalizedTextMeshProUGUI recipeNameText;
      [SerializeField]
      private SushiRecipesStars stars;
      [SerializeField]
      private Image iconImage;
      [SerializeField]
      private Image newRecipeImage;

      private RecipeListPanelElementData data;

      protected override void Awake()
      {
         selectButton.onClick.AddListener(OnClick);
         selectButton.SelectionStateChanged += OnSelectionStateChanged;
      }

      private void OnSelectionStateChanged(bool instant)
      {
         // Only the highlighted state counts as the row being seen, and rows without data are
         // ignored.
         if (selectButton.CurrentSelectionState != SelectionState.Highlighted || data == null)
         {
            return;
         }

         // The flag is cleared on the data and the marker is hidden locally, so the row does not
         // need to be rebuilt.
         data.ClearNew();
         newRecipeImage.enabled = false;
      }

      protected override void OnEnable()
      {
         // The background lives under another parent after InitBackground, so it does not follow
         // this object's active state and is toggled here instead.
         background.gameObject.SetActive(true);
      }

      protected override void OnDisable()
      {
         background.gameObject.SetActive(false);
      }

      public void SetData(RecipeListPanelElementData dataElement)
      {
         data = dataElement;
         if (dataElement.HasStars)
         {
            stars.SetAmount(dataElement.Stars);
         }

         // Stars are hidden when the data has none; SetAmount is called only when they are shown.
         stars.gameObject.SetActive(dataElement.HasStars);
         recipeNameText.text = dataElement.RecipeName;
         iconImage.sprite = dataElement.Icon;
         newRecipeImage.enabled = dataElement.IsNew;
      }

      private void OnClick()
      {
         data?.OnClick();
      }

      protected override void OnRectTransformDimensionsChange()
      {
         base.OnRectTransformDimensionsChange();
         ((RectTransform)background.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
      }

      public void InitBackground(int index, Transform backgroundsParent)
      {
         // Odd indices get an opaque background and even ones a transparent one. For example,
         // index 3 has alpha 1 and index 2 has alpha 0, which gives striped rows.
         background.color = index % 2 == 1 ? background.color.With(a: 1f) : background.color.With(a: 0f);
         background.transform.SetSiblingIndex(index);
         // worldPositionStays false keeps the local layout values when the background is moved
         // under the shared parent.
         background.transform.SetParent(backgroundsParent, worldPositionStays: false);
      }
   }
}
