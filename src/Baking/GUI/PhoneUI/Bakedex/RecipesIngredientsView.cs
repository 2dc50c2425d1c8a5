/*
 * Slide-in panel listing a recipe's ingredients grouped by product type. The inspector list
 * `types` sets the group order, each entry naming the product types that belong to one group.
 * SetData resolves the ingredient IDs to products and buckets them by the index of the first
 * matching entry. It then shows one group view per filled bucket, in `types` order. Group views
 * are pooled: SpawnGroupViews activates as many as are needed and hides the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class RecipesIngredientsView : MonoBehaviour
    {
        [SerializeField] protected RectTransform filtersView;
        [SerializeField] protected SimpleUITweenAnimation filtersAnimation;

        [SerializeField] private Transform contentRoot;
        [SerializeField] private GameObject groupViewTemplate;

        [Serializable]
        private class ProductTypesEnumFlagList
        {
            public List<ProductType> types = new List<ProductType>();
        }

        /// <summary>
        /// Entry order decides group display order, and a type listed in several entries goes to
        /// the first one.
        /// </summary>
        [SerializeField] private List<ProductTypesEnumFlagList> types = new List<ProductTypesEnumFlagList>();

        private List<RecipeIngredientGroupView> groupsElements = new List<RecipeIngredientGroupView>();

        public void Show()
        {
            filtersAnimation.AnimateToStart(filtersView, () => filtersView.gameObject.SetActive(true));
        }


        public void Hide()
        {
            filtersAnimation.AnimateToEnd(filtersView, null, () => filtersView.gameObject.SetActive(false));
        }

        public void SetData(List<int> ingredientsIds)
        {
            Dictionary<int, List<ProductGroup>> ingredientIdsToDisplay = new Dictionary<int, List<ProductGroup>>();

            foreach (int id in ingredientsIds)
            {
                // IDs with no matching product are skipped.
                ProductGroup prodGroup = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(prod => prod.id == id);
                if (prodGroup == null)
                {
                    continue;
                }

                // FindIndex yields -1 when no entry lists the product's type.
                int groupIndex = types.FindIndex(typesFlags => typesFlags.types.Contains(prodGroup.type));

                if (!ingredientIdsToDisplay.ContainsKey(groupIndex))
                {
                    ingredientIdsToDisplay.Add(groupIndex, new List<ProductGroup>());
                }

                ingredientIdsToDisplay[groupIndex].Add(prodGroup);
            }

            // Makes exactly as many group views visible as there are buckets before any of them is
            // filled.
            SpawnGroupViews(ingredientIdsToDisplay.Count);

            // Packs filled buckets into consecutive views: with buckets 0 and 2 filled, they go to
            // views 0 and 1, and view 1 counts as last, so it shows no separator.
            int groupViewIndex = 0;
            for (int i = 0; i < types.Count; ++i)
            {
                if (ingredientIdsToDisplay.ContainsKey(i))
                {
                    groupsElements[groupViewIndex].SetData(ingredientIdsToDisplay[i], groupViewIndex == ingredientIdsToDisplay.Count - 1);
                    groupViewIndex++;
                }
            }
        }

        /// <summary>
        /// Hides pooled views from the end down to the requested count, then spawns any missing
        /// ones and activates the first visibleNodes views.
        /// </summary>
        private void SpawnGroupViews(int visibleNodes)
        {
            if (groupsElements.Count > visibleNodes)
            {
                for (int i = groupsElements.Count - 1; i >= visibleNodes; --i)
                {
                    groupsElements[i].SetVisible(false);
                }
            }

            for (int i = 0; i < visibleNodes; ++i)
            {
                if (groupsElements.Count <= i)
                {
                    groupsElements.Add(Instantiate(groupViewTemplate, contentRoot).GetComponent<RecipeIngredientGroupView>());
                }

                groupsElements[i].SetVisible(true);
            }
        }
    }
}
