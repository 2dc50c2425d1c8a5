
/*
 * Extends the products configuration node with shelter product data. It holds a product list, a
 * mapping from mutant types to meat product IDs, and three single product groups exposed only by
 * their id. It also holds special-order rules that swap base products for derivatives or exclude
 * products by group or by type. Each serialized list is exposed as a read-only view over the same
 * list.
 */
using Shelter;
using Shelter.Mutants;

using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ShelterProductsConfigurationNode", menuName = "Configuration/Shelter/Products Configuration Node")]
    public class ShelterProductsConfigurationNode : ProductsConfigurationNode
    {
        [SerializeField]
        private List<ShelterProductConfigurationData> products;
        public IReadOnlyList<ShelterProductConfigurationData> Products => products;

        [SerializeField]
        private List<MutantMeat> mutantsMeats;
        public IReadOnlyList<MutantMeat> MutantsMeats => mutantsMeats;

        /// <summary>
        /// Kept as a ProductGroup in the asset; LaxativeId reads its id on each call, and the next
        /// two properties do the same for their groups.
        /// </summary>
        [SerializeField]
        private ProductGroup laxativeId;
        public int LaxativeId => laxativeId.id;

        [SerializeField]
        private ProductGroup stoneEssenceId;
        public int StoneEssenceId => stoneEssenceId.id;
        
        [SerializeField]
        private ProductGroup meltedButter;
        public int MeltedButterId => meltedButter.id;

        [SerializeField]
        private List<ProductReplacement> specialOrderProductReplacements;
        public IReadOnlyList<ProductReplacement> SpecialOrderProductReplacements => specialOrderProductReplacements;

        [SerializeField]
        private List<ProductGroup> specialOrderExcludedProducts;
        public IReadOnlyList<ProductGroup> SpecialOrderExcludedProducts => specialOrderExcludedProducts;

        [SerializeField]
        private List<ProductType> specialOrderExcludedProductTypes;
        public IReadOnlyList<ProductType> SpecialOrderExcludedProductTypes => specialOrderExcludedProductTypes;

        /// <summary>
        /// Pairs a meat product ID with the mutant type it belongs to.
        /// </summary>
        [System.Serializable]
        public class MutantMeat
        {
            public int ID;
            public MutantType mutantType;
        }

        /// <summary>
        /// One special-order rule: a base product group with the list of derivative groups tied to
        /// it.
        /// </summary>
        [System.Serializable]
        public class ProductReplacement
        {
            [SerializeField]
            private ProductGroup baseProduct;
            public ProductGroup BaseProduct => baseProduct;

            [SerializeField]
            private List<ProductGroup> derivativeProducts;
            public IReadOnlyList<ProductGroup> DerivativeProducts => derivativeProducts;
        }
    }
}
