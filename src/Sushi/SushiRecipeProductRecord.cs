/*
 * Serializable record of a product's data, the count required, and the recipe it belongs to.
 */
using System;
using UnityEngine;

namespace Sushi
{
    [Serializable]
    public class SushiRecipeProductRecord
    {
        [SerializeField] private int requiredCount;
        [SerializeField] private SushiRecipeProductData productData;
        [SerializeField] private SushiRecipe sourceRecipe;

        public int RequiredCount => requiredCount;

        public SushiRecipeProductData ProductData => productData;

        public SushiRecipe SourceRecipe => sourceRecipe;
    }
}
