/*
 * Holds loose-product render, dispenser and decoration data, and looks up each kind by product ID,
 * returning null when absent. After automatic property initialization, the list of loose product
 * IDs is rebuilt from the dispenser data alone. A product with only render or decoration data is
 * therefore not listed.
 */
using Baking;
using Configuration;
using System.Collections.Generic;

[PropertyInitializeDefaultType(typeof(BakingLooseProductsConfigurationNode))]
public class BakingLooseProductsConfiguration
{
    /// <summary>
    /// Stays null until HandleAfterPropertyAutoInitialize runs.
    /// </summary>
    public IReadOnlyList<int> LooseProductsIDs { get; private set; }

    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    public List<LooseProductRenderData> LooseProductRenderDataCollection { get; set; } = new List<LooseProductRenderData>();

    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    List<LooseProductDispenserData> LooseProductDispenserDataCollection { get; set; } = new List<LooseProductDispenserData>();

    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    List<LooseProductDecorationData> LooseProductsDecorationDataCollection { get; set; } = new List<LooseProductDecorationData>();

    public LooseProductRenderData FindLooseProductRenderData(int looseProductID)
    {
        return LooseProductRenderDataCollection.Find(data => data.ID == looseProductID);
    }

    public LooseProductDispenserData FindLooseProductDispenserData(int looseProductID)
    {
        return LooseProductDispenserDataCollection.Find(data => data.ID == looseProductID);
    }

    public LooseProductDecorationData FindLooseProductDecorationData(int looseProductID)
    {
        return LooseProductsDecorationDataCollection.Find(data => data.ID == looseProductID);
    }

    [AfterPropertyAutoInitialize]
    void HandleAfterPropertyAutoInitialize()
    {
        List<int> looseProductsIDs = new List<int>();
        // IDs follow the dispenser list's order, and an ID repeated in that list appears more than
        // once.
        LooseProductDispenserDataCollection.ForEach(element => looseProductsIDs.Add(element.ID));

        LooseProductsIDs = looseProductsIDs;
    }
}
