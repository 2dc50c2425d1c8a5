/*
 * Configuration for maki rolls filled from SushiMakiConfigurationNode: prefab data for each size,
 * filling materials, rolling-mat content types and XYRatioThreshold. Every list starts empty
 * rather than null. Init builds three dictionaries from the lists. Lookups by ingredient count,
 * size or content type go through those dictionaries, while lookups by product id scan the lists.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using Sushi;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiMakiConfigurationNode))]
    public class SushiMakiConfiguration
    {
        /// <summary>
        /// Maps IngredientsAmount to MakiSize, so a roll's ingredient count selects its size.
        /// </summary>
        private Dictionary<int, MakiSize> makiProductCountSizeMap;
        /// <summary>
        /// Holds one prefab entry per MakiSize.
        /// </summary>
        private Dictionary<MakiSize, SushiMakiConfigurationNode.SushiMakiPrefabData> makiDataMap;
        /// <summary>
        /// Maps a content size type to its rolling-mat config, which is read for rice blob counts.
        /// </summary>
        private Dictionary<RollingMatContent.ContentSizeType, SushiMakiConfigurationNode.RollingMatContentTypeConfig> rollingMapConfigsMap;

        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<SushiMakiConfigurationNode.SushiMakiPrefabData> MakiDataCollection { get; set; } = new List<SushiMakiConfigurationNode.SushiMakiPrefabData>();

        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<SushiMakiConfigurationNode.SushiMakiFillingsData> MakiFillingsDataCollection { get; set; } = new List<SushiMakiConfigurationNode.SushiMakiFillingsData>();
 
        [PropertyInitialize]
        public List<SushiMakiConfigurationNode.RollingMatContentTypeConfig> RollingMatContentTypes { get; set; } = new List<SushiMakiConfigurationNode.RollingMatContentTypeConfig>();
    
        [PropertyInitialize]
        public float XYRatioThreshold { get; set; }
        
        /// <summary>
        /// Must run after the lists are filled, because the lookups below read these dictionaries.
        /// </summary>
        [AfterPropertyAutoInitialize]
        void Init()
        {
            // ToDictionary throws on a duplicate key, so each MakiDataCollection entry needs a
            // distinct IngredientsAmount and a distinct MakiSize, and each RollingMatContentTypes
            // entry a distinct ContentType.
            makiProductCountSizeMap = MakiDataCollection.ToDictionary(x => x.IngredientsAmount, x => x.MakiSize);
            makiDataMap = MakiDataCollection.ToDictionary(x => x.MakiSize, x => x);
            rollingMapConfigsMap =  RollingMatContentTypes.ToDictionary(x => x.ContentType, x => x);
        }

        /// <summary>
        /// Uses the first MakiFillingsDataCollection entry whose ProductID matches. The id needs
        /// such an entry, because the result of Find is dereferenced directly.
        /// </summary>
        public Material FindMakiPartialFillingMaterial(int attachedProductId)
        {
            return MakiFillingsDataCollection.Find(x => x.ProductID == attachedProductId).MakiRollFillMaterial;
        }

        /// <summary>
        /// Returns Unknown when no entry has that IngredientsAmount; for example, with entries for
        /// 3 and 5 ingredients, a count of 4 gives Unknown.
        /// </summary>
        public MakiSize GetMakiSizeByProductCount(int productCount)
        {
            if (makiProductCountSizeMap.TryGetValue(productCount, out var size))
            {
                return size;
            }
            return MakiSize.Unknown;
        }

        /// <summary>
        /// Returns 0 when no prefab entry has this ProductId.
        /// </summary>
        public int GetMakiProductCountByProductId(int productId)
        {
            if (TryGetMakiDataByProductId(productId, out var makiData))
            {
                return makiData.IngredientsAmount;
            }

            return 0;
        }
        
        public MakiSize GetMakiSizeByProductId(int productId)
        {
            if (TryGetMakiDataByProductId(productId, out var makiData))
            {
                return makiData.MakiSize;
            }

            return MakiSize.Unknown;
        }

        /// <summary>
        /// Chains count to size to data. An unmatched count becomes MakiSize.Unknown, which then
        /// finds data only if some entry is keyed by Unknown.
        /// </summary>
        public bool TryGetMakiDataByProductCount(int productCount, out SushiMakiConfigurationNode.SushiMakiPrefabData data)
        {
            return TryGetMakiData(GetMakiSizeByProductCount(productCount), out data);
        }

        public bool TryGetMakiData(MakiSize size, out SushiMakiConfigurationNode.SushiMakiPrefabData data)
        {
            return makiDataMap.TryGetValue(size, out data);
        }

        /// <summary>
        /// A linear scan that returns the first entry with this ProductId; data is null when none
        /// matches.
        /// </summary>
        public bool TryGetMakiDataByProductId(int productId, out SushiMakiConfigurationNode.SushiMakiPrefabData data)
        {
            foreach (var makiData in MakiDataCollection)
            {
                if (makiData.ProductId == productId)
                {
                    data = makiData;
                    return true;
                }
            }

            data = null;
            return false;
        }

        /// <summary>
        /// Returns 0 when the content type has no rolling-mat config.
        /// </summary>
        public int GetRiceBlobCountForContentType(RollingMatContent.ContentSizeType contentType)
        {
            if (rollingMapConfigsMap.TryGetValue(contentType, out var config))
            {
                return config.RiceBlobCount;
            }
            return 0;
        }
    }
}
