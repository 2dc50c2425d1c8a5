/*
 * Sushi rice configuration whose properties are filled from SushiRiceConfigurationNode: product
 * IDs for each rice state, mixing and cooking compositions with fallbacks, spreading thresholds
 * and the recipe for proper rice. After initialization, a fixed best-to-worst ranking of the four
 * cooked rice IDs is built and an empty threshold list is reported.
 */
using System.Collections.Generic;
using Configuration;
using Sushi;
using UnityEngine;

[PropertyInitializeDefaultType(typeof(SushiRiceConfigurationNode))]
public class SushiRiceConfiguration
{
    [PropertyInitialize]
    public int BadRiceId { get; private set; }
    [PropertyInitialize]
    public int BaseRiceId { get; private set; }
    [PropertyInitialize]
    public int RinsedRiceId { get; private set; }
    [PropertyInitialize]
    public int CookedRiceId { get; private set; }
    [PropertyInitialize]
    public int CookedRinsedRiceId { get; private set; }
    [PropertyInitialize]
    public int SeasonedCookedRiceId { get; private set; }
    [PropertyInitialize]
    public int SeasonedCookedRinsedRiceId { get; private set; }

    [PropertyInitialize]
    public int BlobOnNoriPortionQuantity { get; private set; }

    [PropertyInitialize]
    public float RiceMixingMaximumThermalGoodness { get; private set; }
    [PropertyInitialize]
    public List<IngredientCompositionDefinition> RiceMixingCompositions { get; private set; }
    [PropertyInitialize]
    public List<IngredientCompositionDefinition> RiceCookingCompositions { get; private set; }
    [PropertyInitialize]
    public IngredientCompositionDefinition  RiceMixingCompositionFallback { get; private set; }
    [PropertyInitialize]
    public IngredientCompositionDefinition  RiceCookingCompositionFallback { get; private set; }
    
    [PropertyInitialize]
    public List<float> RiceSpreadingThresholds { get; private set; }
    
    [PropertyInitialize]
    public List<SushiRiceConfigurationNode.EssentialityGroup> ProductIdGroupsEssentialForRiceCooking { get; private set; }

    [PropertyInitialize] 
    public SushiRecipe ProperRiceRecipe { get; private set; }

    public IReadOnlyList<int> BestToWorstRiceCollection { get; private set; }

    /// <summary>
    /// True for the four cooked variants, seasoned or plain and rinsed or not; the bad, base and
    /// rinsed raw rice IDs are not among them.
    /// </summary>
    public bool IsCookedRice(int productId)
    {
        return productId == CookedRiceId || productId == CookedRinsedRiceId || productId == SeasonedCookedRiceId ||
               productId == SeasonedCookedRinsedRiceId;
    }

    [AfterPropertyAutoInitialize]
    void AfterPropertyAutoInitialize()
    {
        // The ranking puts rinsed above unrinsed and, within each, seasoned above plain.
        BestToWorstRiceCollection = new List<int>
        {
            SeasonedCookedRinsedRiceId,
            CookedRinsedRiceId,
            SeasonedCookedRiceId,
            CookedRiceId
        };
        
        // An empty threshold list is only logged as an error; initialization carries on.
        if (RiceSpreadingThresholds.Count < 1)
        {
            Debug.LogError("No records found for RiceSpreadingThresholds in SushiRiceConfigurationNode.");
        }
    }
}
