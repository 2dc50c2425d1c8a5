/*
 * Product settings and lookups. It covers per-product config data, special quest product ids, and
 * the replacement table that lets derivative products stand in for a base product in special
 * orders. Derivative ids are mapped to their base id before products are compared. Excluded
 * products are matched by id. Every lookup is a linear scan over the configured lists, returning
 * null, false or the input unchanged when nothing matches.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Shelter
{
    [PropertyInitializeDefaultType(typeof(ShelterProductsConfigurationNode))]
    public class ShelterProductsConfiguration
    {
        [PropertyInitialize]
        public IReadOnlyList<ShelterProductConfigurationData> Products { get; private set; } = new List<ShelterProductConfigurationData>();

        [PropertyInitialize]
        public IReadOnlyList<ShelterProductsConfigurationNode.MutantMeat> MutantsMeats { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ShelterProductsConfigurationNode.ProductReplacement> SpecialOrderProductReplacements { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ProductGroup> SpecialOrderExcludedProducts { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<ProductType> SpecialOrderExcludedProductTypes { get; private set; }

        public int DefaultRadioactivity => 0;

        [PropertyInitialize]
        public int LaxativeId { get; private set; }

        [PropertyInitialize]
        public int StoneEssenceId { get; private set; }
        
        [PropertyInitialize]
        public int MeltedButterId { get; private set; }
        
        private List<int> questProducts;
        public IReadOnlyList<int> QuestProducts
        {
            get
            {
                // Built on first access and then cached. Values of LaxativeId or StoneEssenceId
                // assigned afterwards are not reflected in the list.
                if (questProducts == null)
                    questProducts = new List<int>
                    {
                        LaxativeId,
                        StoneEssenceId
                    };
                return questProducts;
            }
        }
    

        public ShelterProductConfigurationData GetProductConfig(int productId)
        {
            for (int i = 0; i < Products.Count; i++)
            {
                if (Products[i].ProductId == productId)
                    return Products[i];
            }
            return null;
        }

        public bool IsVegetarian(int productId)
        {
            ShelterProductConfigurationData productConfig = GetProductConfig(productId);
            // Unknown product ids count as not vegetarian.
            return productConfig?.IsVegetarian ?? false;
        }

        public IReadOnlyList<ProductGroup> SpecialOrderGetBaseProductDerivatives(int prodId)
        {
            // Returns the derivatives of the first replacement whose base id matches, or null when
            // the id is not a base product.
            for (int i = 0; i < SpecialOrderProductReplacements.Count; i++)
            {
                ShelterProductsConfigurationNode.ProductReplacement replacement = SpecialOrderProductReplacements[i];
                if (replacement.BaseProduct.id == prodId)
                    return replacement.DerivativeProducts;
            }
            return null;
        }

        public int SpecialOrderReplaceDerivativeProductId(int prodId)
        {
            for (int i = 0; i < SpecialOrderProductReplacements.Count; i++)
            {
                ShelterProductsConfigurationNode.ProductReplacement replacement = SpecialOrderProductReplacements[i];
                // Entries without a base product cannot map anything and are skipped.
                if (replacement.BaseProduct == null)
                    continue;
                for (int j = 0; j < replacement.DerivativeProducts.Count; j++)
                {
                    if (replacement.DerivativeProducts[j].id == prodId)
                        return replacement.BaseProduct.id;
                }
            }
            // Ids that are not derivatives, including base ids themselves, come back unchanged.
            return prodId;
        }

        public bool SpecialOrderAreProductsEqual(int prodId1, int prodId2)
        {
            // Both ids are normalised to their base first. If base 5 lists derivatives 7 and 9,
            // then (7, 9) and (5, 7) compare equal, while 7 and an unrelated 8 do not.
            int prod1 = SpecialOrderReplaceDerivativeProductId(prodId1);
            int prod2 = SpecialOrderReplaceDerivativeProductId(prodId2);
            return prod1 == prod2;
        }

        public bool SpecialOrderIsProductExcluded(int prodId)
        {
            // Only the product-id list is checked here. SpecialOrderExcludedProductTypes is not
            // consulted.
            for (int i = 0; i < SpecialOrderExcludedProducts.Count; i++)
            {
                ProductGroup excludedProd = SpecialOrderExcludedProducts[i];
                if (excludedProd.id == prodId)
                    return true;
            }
            return false;
        }
    }
}
