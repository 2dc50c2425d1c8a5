/*
 * Stores per-product stats, per-product flags and product groups with custom colours, and answers
 * lookups by product ID. A stats lookup returns the Clone() result of the stored entry. Flags come
 * back in a newly built list, and hashtag lookups fall back to an empty list.
 */
using Baking;
using Configuration;
using System.Collections.Generic;
using System.Linq;

[PropertyInitializeDefaultType(typeof(BakingProductsStatsConfigurationNode))]
public class BakingProductsConfiguration
{
    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    List<BakingProductStats> BakingProductsStatsCollection { get; set; } = new List<BakingProductStats>();

    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    List<BakingProductStatsFlags> BakingProductsFlagsCollection { get; set; } = new List<BakingProductStatsFlags>();

    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    public List<BakingProductsStatsConfigurationNode.BakingProductGroupCustomColour> ProductGroupsWithCustomColours { get; set; } = new List<BakingProductsStatsConfigurationNode.BakingProductGroupCustomColour>();

    public BakingProductStats FindBakingProductStats(int productID)
    {
        // Returns null when no stats have this ID; otherwise returns the stored entry's Clone()
        // result.
        return BakingProductsStatsCollection.Find(bakingProductStats => bakingProductStats.ProductID == productID)?.Clone();
    }

    public List<BakingProductStats> FindBakingProductsStats(int[] productsID)
    {
        List<BakingProductStats> productStats = new List<BakingProductStats>();

        foreach(var productID in productsID)
        {
            // A missing ID adds a null entry, so the output has exactly one element per input ID,
            // in input order.
            productStats.Add(FindBakingProductStats(productID));
        }

        return productStats;
    }

    public List<string> GetProductFlags(int productID)
    {
        List<string> flags = new List<string>();

        // Only the first flags entry for the ID is used, and a missing ID gives an empty list. The
        // flags are added one by one to a new list.
        var result = BakingProductsFlagsCollection.FirstOrDefault(stat => stat.ProductID == productID);
        if(result!=null)
        {
            foreach(var flag in result.Flags)
            {
                flags.Add(flag);
            }
        }

        return flags;
    }


    public IReadOnlyList<BakingHashtag> FindProductHashtags(int productID)
    {
        var bakingProductStats = FindBakingProductStats(productID);

        // Falls back to an empty list when the product has no stats or its hashtag list is null.
        return bakingProductStats?.HashTagLists ?? new List<BakingHashtag>();
    }
}
