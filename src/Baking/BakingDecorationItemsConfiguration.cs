/*
 * Looks up decoration items, figurine bundles and product decoration multipliers by id in three
 * lists filled through the PropertyInitialize attributes. The lookups return null for unknown ids.
 * The hashtag helpers turn that null into an empty result, and the multiplier falls back to 1. A
 * bundle's hashtags are built by taking each figurine id the bundle yields and gathering that
 * figurine's hashtags.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;

namespace Baking
{
    /// <summary>
    /// Decoration items (figurines), figurine bundles and the hashtag multipliers of products used
    /// as decorations, read from their configuration nodes.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingDecorationItemsDataConfigurationNode))]
    public class BakingDecorationItemsConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<DecorationItemData> DecorationItemsDataCollection { get; set; } = new List<DecorationItemData>();

        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<ProductDecorationData> ProductDecorationDataCollection { get; set; } = new List<ProductDecorationData>();

        [PropertyInitialize(SourceObjectType = typeof(BakingFigurinesBundleConfigurationNode), InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<FigurinesBundleData> FiguresBundleDataCollection { get; set; } = new List<FigurinesBundleData>();

        public IEnumerable<int> AllDecorationsIDs => DecorationItemsDataCollection.Select(data => data.ItemID);

        public IEnumerable<int> FigurinesBundleIDs => FiguresBundleDataCollection.Select(data => data.ID);

        public DecorationItemData FindDecorationItemData(int itemID)
        {
            // Linear search: it returns null when no item has the id, and the first match when
            // several items share it.
            return DecorationItemsDataCollection.Find(data => data.ItemID == itemID);
        }

        public FigurinesBundleData FindFigurinesBundleData(int bundleID)
        {
            return FiguresBundleDataCollection.Find(data => data.ID == bundleID);
        }

        /// <summary>Hashtags of one figurine; an unknown id has none.</summary>
        public IReadOnlyList<BakingHashtag> FindFigurinesHashtags(int itemID)
        {
            // A new empty list is returned on each call for an unknown id, so callers never get
            // null.
            return FindDecorationItemData(itemID)?.Hashtags ?? new List<BakingHashtag>();
        }

        /// <summary>The distinct hashtag names of every figurine in the bundle.</summary>
        public IEnumerable<string> FindFigurinesBundleHashtags(int bundleID)
        {
            FigurinesBundleData bundleData = FindFigurinesBundleData(bundleID);

            if (bundleData == null)
            {
                return Enumerable.Empty<string>();
            }

            // The chain is lazy, so figurine hashtags are looked up only when the result is
            // enumerated, and again on every enumeration. A name carried by two figurines, such as
            // "sweet" on both, appears once, and intensities are dropped.
            return bundleData.GetIDsQueue()
                .SelectMany(figureID => FindFigurinesHashtags(figureID))
                .Select(hashtag => hashtag.Hashtag)
                .Distinct();
        }

        /// <summary>Products without decoration data keep their hashtags unchanged (1).</summary>
        public float GetProductDecorationIntensityMultiplier(int productID)
        {
            ProductDecorationData data = ProductDecorationDataCollection.Find(element => element.ID == productID);
            // The first entry with the id wins. With no entry, 1 is returned, so multiplying by it
            // changes nothing.
            return data != null ? data.IntensityMultiplier : 1f;
        }
    }
}
