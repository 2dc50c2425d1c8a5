/*
 * Shows one row of ingredient icons for a product-type group, reusing previously spawned elements
 * and hiding the separator after the last group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class RecipeIngredientGroupView : MonoBehaviour
    {
        [SerializeField] protected GameObject templateToSpawn;
        [SerializeField] protected Transform spawnRoot;

        [SerializeField] protected GameObject separator;

        private List<RecipeIngredientElement> spawnedElements = new List<RecipeIngredientElement>();

        public void SetData(List<ProductGroup> products, bool isLast) 
        {  
            // Loops over whichever is larger, products or spawned elements. With 3 products and 5
            // elements, indices 3 and 4 are hidden; with 5 products and 3 elements, two new
            // elements are spawned.
            int requiredSpawnedElements = products.Count > spawnedElements.Count ? products.Count : spawnedElements.Count;

            for (int i = 0; i < requiredSpawnedElements; ++i)
            {
                // disable element if there is no more data
                if (i >= products.Count)
                {
                    spawnedElements[i].SetVisible(false);
                    continue;
                }

                // if there is no more elements - spawn new one
                if (spawnedElements.Count <= i)
                {
                    spawnedElements.Add(Object.Instantiate(templateToSpawn, spawnRoot).GetComponent<RecipeIngredientElement>());
                }

                // set visible and set data
                spawnedElements[i].SetVisible(true);
                // The label is the localization ID built from the product ID with a "product_"
                // prefix.
                spawnedElements[i].SetData(products[i].icon, "product_" + products[i].id);
            }

            // Only groups that are not last show a separator below them.
            separator.gameObject.SetActive(!isLast);
        }


        public void SetVisible(bool isVisible)
        {
            this.gameObject.SetActive(isVisible);
        }
    }
}
