/*
 * Checks a set of product stats against the semi-processed product definitions. Returns the ID of
 * the first definition, in list order, whose ProductsAreValid check passes, or -1 when none does.
 */
using Baking;
using Configuration;
using System.Collections.Generic;

[PropertyInitializeDefaultType(typeof(BakingSemiProcessedProductsConfigurationNode))]
public class BakingSemiProcessedProductsConfiguration
{
    [PropertyInitialize]
    private List<SemiProcessedProductDefinition> SemiProcessedProductDefinitions { get; set; }

    public BakingSemiProcessedProductsConfiguration()
    {
        // Starting with an empty list means the search returns -1 before property initialization
        // replaces it.
        SemiProcessedProductDefinitions = new List<SemiProcessedProductDefinition>();
    }

    public int IsSemiProcessedProduct(List<BakingProductStats> bakingStats)
    {
        int returnID = -1;
        foreach (var recipe in SemiProcessedProductDefinitions)
        {
            if (recipe.ProductsAreValid(bakingStats))
            {
                return recipe.SemiProcessedProductID;
            }
        }
        return returnID;
    }
}
