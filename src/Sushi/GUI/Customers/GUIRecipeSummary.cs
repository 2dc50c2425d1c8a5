/*
 * Fills a recipe summary panel from a sushi set. SetRecipe writes the set's name key and icon,
 * then rebuilds a reused list of row data. The list gets one row for each set element whose recipe
 * the configuration resolves, plus one extras row when the set reports extras. It then hands the
 * list to the nested content panel, which passes each row to its element component. SetActive only
 * toggles the panel's root object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Customers {
    [System.Serializable]
    public class GUIRecipeSummary {
        [SerializeField] private GameObject summaryObject;
        [SerializeField] private AutoLocalizedTextMeshProUGUI recipeName;
        [SerializeField] private Image recipeIcon;
        [SerializeField] private ComponentList components;
        [Header("Extras")]
        [SerializeField] private Sprite extrasSprite;

        [System.Serializable]
        private class ComponentList : UIContentPanel<SushiCustomerSpecialBehaviourGUI, GUIRecipeSummaryElement,
            RecipeSummaryElementData> {
            protected override void SetData(GUIRecipeSummaryElement uiElement, RecipeSummaryElementData dataElement) {
                uiElement.SetData(dataElement);
            }
        }

        /// <summary>
        /// Reused across SetRecipe calls and cleared at the start of each one, so rows from a
        /// previous set never carry over.
        /// </summary>
        private List<RecipeSummaryElementData> componentsData = new List<RecipeSummaryElementData>();

        public void SetRecipe(SushiSet set) {
            recipeName.text = set.LocalizationId;
            recipeIcon.sprite = set.SmallIcon;

            componentsData.Clear();
            var recipestConfig = Game.Configurations.Sushi.Recipes;
            for (int i = 0; i < set.SushiSetElements.Count; ++i) {
                var element = set.SushiSetElements[i];
                // Elements whose recipe id is not found are dropped without notice, so the panel
                // can show fewer rows than the set has elements.
                if (recipestConfig.TryGetSushiRecipe(element.RecipeId, out var recipe)) {
                    var recipeData = new RecipeSummaryElementData(recipe.RecipeNameLocId, recipe.SmallIcon, element.ProductCount);
                    componentsData.Add(recipeData);
                }
            }

            int extrasCount = set.GetExtrasCount();
            // A zero count adds no row. For example, three extras add one final row showing 3x
            // next to the extras sprite.
            if (extrasCount > 0) {
                componentsData.Add(new RecipeSummaryElementData("DLC_Sushi_CustomerBubble_SetExtras", extrasSprite, extrasCount));
            }

            components.UpdateView(componentsData);
        }

        public void SetActive(bool value) {
            summaryObject.SetActive(value);
        }
    }
}
