/*
 * Configuration for cutting products: which products can be sliced and which ids count as maki or
 * sashimi results. Its PropertyInitialize properties come from SushiCutProductsConfigurationNode
 * by default. Init then builds two id sets and two dictionaries, and most queries read those
 * caches instead of the lists. Init must run after the lists are assigned and before any lookup
 * that uses the caches, because the caches stay null until Init runs.
 */
using Sushi;
using Sushi.GUI.Notifications;

using System.Collections.Generic;
using System.Linq;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiCutProductsConfigurationNode))]
    public class SushiCutProductsConfiguration
    {
		/// <summary>
		/// Marks a missing nigiri or standard product id in cut data; the CanProductBeCut methods
		/// compare against it.
		/// </summary>
		private const int INVALID_ID = -1;

		/// <summary>
		/// Ids that count as maki or sashimi cut results; Init builds them once and they are not
		/// rebuilt later.
		/// </summary>
		private HashSet<int> makiCuts;
		private HashSet<int> sashimiCuts;

		/// <summary>
		/// Maps MainProductID to its cut data, for constant-time lookup by source product.
		/// </summary>
		private Dictionary<int, SushiCutProductsConfigurationNode.SushiCutProductsData> cutProductsDataMap;

        /// <summary>
        /// Maps a jar product id to its piece quantity.
        /// </summary>
        private Dictionary<int, float> jarProductConfigsMap;


        [PropertyInitialize]
		public IReadOnlyList<SushiCutProductsConfigurationNode.SushiCutProductsData> SushiProductsDataCollection { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<SushiCutProductsConfigurationNode.SushiFastCutProductData> SushiFastCutProductDataCollection { get; private set; }

        [PropertyInitialize]
		public IReadOnlyList<int> SushiPreparedProductIDsCollection { get; private set; }

        [PropertyInitialize]
		public IReadOnlyList<int> SushiExcludedProductIDsCollection { get; private set; }

        [PropertyInitialize]
		public string ContentID { get; private set; }

        [PropertyInitialize]
        public ContextObjects FastCutContext { get; private set; }

        [PropertyInitialize]
        public int CutStrategyDefaultResultCount { get; private set; }

        [PropertyInitialize]
        public List<SushiCutProductsConfigurationNode.JarProductConfig> JarProductConfigs { get; private set; }

        /// <summary>
        /// Reads every list property, so the lists must be assigned first; a null list makes Select
        /// or ToDictionary throw.
        /// </summary>
        [AfterPropertyAutoInitialize]
		private void Init()
		{
            // Maki cuts are every StandardProductID plus the targets of fast cuts flagged
            // resultIsMakiCut, minus excluded ids. For example, standard ids {10, 11}, a maki
            // fast-cut target 12 and excluded {11} give {10, 12}.
            makiCuts = new HashSet<int>(SushiProductsDataCollection.Select(x => x.StandardProductID).Concat(SushiFastCutProductDataCollection.Where(x => x.resultIsMakiCut).Select(x => x.targetProductId)).Where(x => !SushiExcludedProductIDsCollection.Contains(x)));
            // Sashimi cuts follow the same rule, using NigiriProductID and resultIsSashimiCut.
            sashimiCuts = new HashSet<int>(SushiProductsDataCollection.Select(x => x.NigiriProductID).Concat(SushiFastCutProductDataCollection.Where(x => x.resultIsSashimiCut).Select(x => x.targetProductId)).Where(x => !SushiExcludedProductIDsCollection.Contains(x)));
            // ToDictionary throws if two entries share a MainProductID, so each source product may
            // appear only once.
            cutProductsDataMap = SushiProductsDataCollection.ToDictionary(x => x.MainProductID, x => x);
            // Only PieceQuantity is kept, and a duplicate ProductId throws here as well.
            jarProductConfigsMap = JarProductConfigs.ToDictionary(x => x.ProductId, x => x.PieceQuantity);
        }

		/// <summary>
		/// The ids come straight from the list through deferred Select, so they keep configuration
		/// order and duplicates are not removed.
		/// </summary>
		public IEnumerable<int> GetSliceableProductIds()
		{
			return SushiProductsDataCollection.Select(x => x.MainProductID);
		}

		public bool TryFind(int id, out SushiCutProductsConfigurationNode.SushiCutProductsData result)
		{
			return cutProductsDataMap.TryGetValue(id, out result);
		}

		/// <summary>
		/// Searches the list linearly on each call, since no set is built for prepared ids.
		/// </summary>
		public bool IsPreparedProduct(int productId)
		{
			return SushiPreparedProductIDsCollection.Contains(productId);
		}

		public bool IsMakiCut(int productId)
		{
			return makiCuts.Contains(productId);
		}

		public bool IsSashimiCut(int productId)
		{
			return sashimiCuts.Contains(productId);
		}

		/// <summary>
		/// Returns the first entry whose sourceProductId matches; a null result means no fast cut
		/// exists for this id.
		/// </summary>
		public bool TryFindFastCutData(int id, out SushiCutProductsConfigurationNode.SushiFastCutProductData result)
		{
			result = SushiFastCutProductDataCollection.FirstOrDefault(x => x.sourceProductId == id);
			return result != null;
		}

		/// <summary>
		/// True only when the product has cut data and its NigiriProductID is not -1; a product
		/// with no cut data returns false.
		/// </summary>
		public bool CanProductBeCutIntoSashimiCuts(int productId)
		{
			return cutProductsDataMap.TryGetValue(productId, out SushiCutProductsConfigurationNode.SushiCutProductsData data) && data.NigiriProductID != INVALID_ID;
		}

		/// <summary>
		/// True only when the product has cut data and its StandardProductID is not -1.
		/// </summary>
		public bool CanProductBeCutIntoMakiCuts(int productId)
		{
			return cutProductsDataMap.TryGetValue(productId, out SushiCutProductsConfigurationNode.SushiCutProductsData data) && data.StandardProductID != INVALID_ID;
		}

		/// <summary>
		/// A product's own cutCount wins only if overrideCutCount is set. For example, with
		/// overrideCutCount true and cutCount 4 the result is 4, while an unknown id or a cleared
		/// flag falls back to CutStrategyDefaultResultCount.
		/// </summary>
		public int GetCutResultCount(int sourceProductId)
		{
			if (TryFind(sourceProductId, out SushiCutProductsConfigurationNode.SushiCutProductsData cutProductsData) &&
				cutProductsData.overrideCutCount)
			{
				return cutProductsData.cutCount;
			}

			return CutStrategyDefaultResultCount;
		}

        /// <summary>
        /// Returns false with a quantity of 0 when the product has no jar config.
        /// </summary>
        public bool TryGetJarProductPieceQuantity(int productId, out float quantity)
        {
            return jarProductConfigsMap.TryGetValue(productId, out quantity);
        }
    }
}
