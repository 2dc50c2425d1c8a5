/*
 * Indexes ingredient portion requirements by product ID and answers how much of a product a given
 * pizza size needs. Initialize clears state, and TryFetchData reads every
 * PizzaProductConfigurationNode, keeping the first entry for each product ID and logging later
 * duplicates. Two lookups share the dictionary. GetPreferredPortionWeight returns 0 for an unknown
 * product or size. GetProductPortionForPizzaSize returns float.MaxValue in those cases and can
 * pick either the minimum or the preferred requirement. ProductsAlternativesIds ends up as a copy
 * of the last node's list.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Pizza.Configuration
{
    public class PizzaProductsConfiguration
    {
        /// <summary>
        /// Keyed by the ingredient's Key, holding the first loaded entry for each key.
        /// </summary>
        private Dictionary<int, IngredientWithPortion> productPortions = new Dictionary<int, IngredientWithPortion>();
        public List<PizzaProductConfigurationNode.AlternativeIds> ProductsAlternativesIds { get; private set; }
        
        #region Initialize
        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            productPortions = new Dictionary<int, IngredientWithPortion>();
            ProductsAlternativesIds = new List<PizzaProductConfigurationNode.AlternativeIds>();
            TryFetchData(configurationNodesCollection);
        }
        #endregion
        
        /// <summary>
        /// Gives the preferred weight only. An unknown product ID, or a size other than Small,
        /// Medium or Big, falls through to 0.
        /// </summary>
        public float GetPreferredPortionWeight(int productID, PizzaSize pizzaSize)
        {
            if (productPortions.TryGetValue(productID, out IngredientWithPortion ingredient))
            {
                switch (pizzaSize)
                {
                    case PizzaSize.Small:
                        return ingredient.Value.SmallPizzaPreferredRequirement;
                    case PizzaSize.Medium:
                        return ingredient.Value.MediumPizzaPreferredRequirement;
                    case PizzaSize.Big:
                        return ingredient.Value.BigPizzaPreferredRequirement;
                }
            }
            return 0;
        }

        private void TryFetchData(ConfigurationNodesCollection configurationNodesCollection)
        {
            var configurationNodes = configurationNodesCollection.GetNodes<PizzaProductConfigurationNode>();
            
            foreach (var productsConfigurationNode in configurationNodes)
            {
                foreach (var ingredient in productsConfigurationNode.ProductIngredientsPortion)
                {
                    // A duplicate product ID, within one node or across nodes, is logged as an
                    // error and skipped, so the first loaded entry stays in effect.
                    if (!productPortions.ContainsKey(ingredient.Key))
                    {
                        productPortions.Add(ingredient.Key, ingredient);
                    }
                    else
                    {
                        Debug.LogError($"Error! Duplicate of ProductWeightRequirementParams for id: {ingredient.Key}");
                    }
                }
                
                // Replaced for each node with a fresh copy of that node's list, so only the last
                // node's alternatives remain.
                ProductsAlternativesIds = new List<PizzaProductConfigurationNode.AlternativeIds>(productsConfigurationNode.ProductsAlternativesIds);
            }
        }
        
        private bool TryGetProductPortionData(int productID, out IngredientWithPortion data)
        {
            return productPortions.TryGetValue(productID, out data);
        }
        
        /// <summary>
        /// usePrefered picks the preferred requirement, otherwise the minimum one. For example,
        /// Medium with usePrefered false gives MediumPizzaMinimumRequirement. An unmatched size
        /// returns float.MaxValue.
        /// </summary>
        private float GetProperPortionForSize(PizzaSize size, ProductWeightRequirementParams productRequirements, bool usePrefered = false)
        {
            if (size == PizzaSize.Small)
                return usePrefered ? productRequirements.SmallPizzaPreferredRequirement : productRequirements.SmallPizzaMinimumRequirement;
            if (size == PizzaSize.Medium)
                return usePrefered ? productRequirements.MediumPizzaPreferredRequirement : productRequirements.MediumPizzaMinimumRequirement;
            if (size == PizzaSize.Big)
                return usePrefered ? productRequirements.BigPizzaPreferredRequirement : productRequirements.BigPizzaMinimumRequirement;
            return float.MaxValue;
        }
        
        /// <summary>
        /// result starts at float.MaxValue and stays there when no portion data exists for the
        /// product ID. This differs from GetPreferredPortionWeight, which returns 0 in that case.
        /// </summary>
        public float GetProductPortionForPizzaSize(int productID, PizzaSize pizzaSize, bool usePrefered = false)
        {
            float result = float.MaxValue;
            
            if (TryGetProductPortionData(productID, out IngredientWithPortion ingredientPortion))
                result = GetProperPortionForSize(pizzaSize, ingredientPortion.Value, usePrefered);
            
            return result;
        }
    }
}
