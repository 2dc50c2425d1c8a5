/*
 * Collects sushi cutting settings: a content id, a default cut result count, a context for fast
 * cuts, and lists of cut products, fast-cut conversions, prepared and excluded product ids and jar
 * products. Most lists are exposed as read-only views, while JarProductConfigs returns the list
 * itself.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiCutProductsConfigurationNode",
        menuName = "Configuration/Sushi Cut Products Configuration Node")]
    public class SushiCutProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string contentID;

        public string ContentID => contentID;

        /// <summary>
        /// Starts at 0 for a new asset, since default for int is 0, until it is set in the
        /// inspector.
        /// </summary>
        [SerializeField]
        private int cutStrategyDefaultResultCount = default;
        public int CutStrategyDefaultResultCount => cutStrategyDefaultResultCount;

        [SerializeField]
        private ContextObjects fastCutContext = default;
        public ContextObjects FastCutContext => fastCutContext;
        
        [SerializeField]
        private List<SushiCutProductsData> sushiProductsDataCollection;
        public IReadOnlyList<SushiCutProductsData> SushiProductsDataCollection => sushiProductsDataCollection;
        
        [SerializeField]
        private List<SushiFastCutProductData> sushiFastCutProductDataCollection;
        public IReadOnlyList<SushiFastCutProductData> SushiFastCutProductDataCollection => sushiFastCutProductDataCollection;
        
        [SerializeField]
        private List<int> sushiPreparedProductIDsCollection;
        public IReadOnlyList<int> SushiPreparedProductIDsCollection => sushiPreparedProductIDsCollection;
        
        [SerializeField]
        private List<int> sushiExcludedProductIDsCollection;
        public IReadOnlyList<int> SushiExcludedProductIDsCollection => sushiExcludedProductIDsCollection;
        
        [SerializeField]
        private List<JarProductConfig> jarProductConfigs;
        public List<JarProductConfig> JarProductConfigs => jarProductConfigs;

        /// <summary>
        /// Links a main product id to its nigiri and standard product ids; each entry stores
        /// overrideCutCount and cutCount beside the node-wide CutStrategyDefaultResultCount.
        /// </summary>
        [System.Serializable]
        public class SushiCutProductsData
        {
            public int MainProductID;
            public int NigiriProductID;
            public int StandardProductID;

            public bool overrideCutCount;
            public int cutCount;
        }

        /// <summary>
        /// Describes a fast cut from a source product to a target product with a result count and
        /// two flags for the kind of cut.
        /// </summary>
        [System.Serializable]
        public class SushiFastCutProductData
        {
            public int sourceProductId;
            public int targetProductId;
            public int targetProductCount;
            public bool resultIsSashimiCut;
            public bool resultIsMakiCut;
        }
        
        /// <summary>
        /// Pairs a product id with a float piece quantity, so fractional amounts can be configured.
        /// </summary>
        [System.Serializable]
        public class JarProductConfig
        {
            [SerializeField]
            private int productId;
            public int ProductId => productId;

            [SerializeField]
            private float pieceQuantity;
            public float PieceQuantity => pieceQuantity;
        }
    }
}
