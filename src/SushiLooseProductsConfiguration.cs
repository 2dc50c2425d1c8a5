/*
 * Configuration holding render data for loose sushi products, filled as a list by the
 * configuration initializer. A lookup by product ID returns the first entry whose ID matches, or
 * the type's default when none does.
 */
using System.Collections.Generic;
using Baking;
using Configuration;
using JetBrains.Annotations;
using UnityEngine;

[PropertyInitializeDefaultType(typeof(SushiLooseProductsConfigurationNode))]
public class SushiLooseProductsConfiguration
{
    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    public List<LooseProductRenderData> LooseProductRenderDataCollection { get; set; } =
        new List<LooseProductRenderData>();

    public LooseProductRenderData FindLooseProductRenderData(int looseProductID)
    {
        return LooseProductRenderDataCollection.Find(data => data.ID == looseProductID);
    }
}
