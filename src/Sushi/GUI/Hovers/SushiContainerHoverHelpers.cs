/*
 * Builds the rows of a container hover. Physical product parts among the container's recursive
 * movables and the container's virtual product stats are grouped in a dictionary keyed by product
 * id plus, for sushi parts, the ordered ids of attached products. GetRowDatas turns each group
 * into one row, or into one row per part when not stacked, handles the mixture product separately,
 * and appends custom virtual products at the end. The same grouping decides whether a container
 * has stackable entries and whether two sushi parts share a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LanleTix;

namespace Sushi.GUI.Hovers
{
    public static class SushiContainerHoverHelpers
    {
        /// <summary>
        /// Grouping key. Two keys match when the product ids are equal and either both ingredient
        /// lists are null or both hold the same ids in the same order.
        /// </summary>
        private class ListElementKey
        {
            public readonly int productId;

            [CanBeNull]
            private readonly IReadOnlyList<int> usedIngredientIds;

            public ListElementKey(int productId, [CanBeNull] IReadOnlyList<int> usedIngredientIds)
            {
                this.productId = productId;
                this.usedIngredientIds = usedIngredientIds;
            }

            public override bool Equals(object obj)
            {
                if (obj is ListElementKey other)
                {
                    if (productId != other.productId)
                    {
                        return false;
                    }
                    
                    // A null list never matches a non-null one. A plain part (null) and a sushi
                    // part with no attachments (empty list) therefore land in different groups.
                    if (usedIngredientIds != null && other.usedIngredientIds != null)
                    {
                        if (!AreListsEqual(other))
                        {
                            return false;
                        }
                    }
                    else if (usedIngredientIds == null && other.usedIngredientIds == null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }

            private bool AreListsEqual(ListElementKey other)
            {
                if (usedIngredientIds.Count == other.usedIngredientIds.Count)
                {
                    for (int i = 0; i < usedIngredientIds.Count; i++)
                    {
                        if (usedIngredientIds[i] != other.usedIngredientIds[i])
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Adds the ids, so the hash ignores order while Equals does not, and equal keys still
            /// hash the same. Example: product 5 with [2, 3] and with [3, 2] both hash to 10 but
            /// are different keys.
            /// </summary>
            public override int GetHashCode()
            {
                var hash = productId.GetHashCode();

                if (usedIngredientIds != null)
                {
                    foreach (var id in usedIngredientIds)
                    {
                        hash += id.GetHashCode();
                    }
                }

                return hash;
            }
        }
        
        /// <summary>
        /// One grouped entry. The part stays null for an entry first created from virtual stats.
        /// </summary>
        private class ProductPartMassPair
        {
            [CanBeNull]
            public ProductPart part;
            public float mass;
        }
        
        private class ProductQuantityPair
        {
            public readonly int productID;
            public readonly float quantity;

            public ProductQuantityPair(int productId, float quantity)
            {
                this.productID = productId;
                this.quantity = quantity;
            }
        }

        /// <summary>
        /// The mixture key yields a single row built from the first entry's mass divided by 1000
        /// and the container's matching virtual stats. When stacked, every other key gives one row
        /// with all its parts, their summed mass and the first part as representative, with
        /// multiplicity shown only for sushi parts. When not stacked, it gives one row per part
        /// with that part's own mass. Example: three matching parts of 0.02 each give one row of
        /// 0.06 when stacked, or three rows when not.
        /// </summary>
        public static List<SushiContainerHoverRowData> GetRowDatas(Container container, bool stacked)
        {
            var productKeysToPartsWithMasses = GetProductKeysToProductsWithMesses(container);
            var results = new List<SushiContainerHoverRowData>();

            foreach (var (key, partsWithMassList) in productKeysToPartsWithMasses)
            {
                int productId = key.productId;
                
                // add regular products
                // add mixture product
                ProductGroup productGroup = GetProductGroup(container, productId);

                if (productId == Constants.Me.fluidInfos.MixtureID)
                {
                    ProductPartStats stats = container.virtualProductPartStats.FirstOrDefault(x => x.productID == productId);
                    var rowData = new SushiContainerHoverRowData(productGroup, partsWithMassList[0].mass / 1000f, null, stats, null, false, null);
                    results.Add(rowData);
                }
                else
                {
                    // The group must be non-empty because parts[0] is read as the representative
                    // below.
                    Utils.Assert(partsWithMassList != null && partsWithMassList.Count > 0);
                    if (stacked)
                    {
                        var parts = partsWithMassList.Select(x => x.part).ToList();
                        float totalMass = partsWithMassList.Sum(x => x.mass);
                        var rowData = new SushiContainerHoverRowData(productGroup, totalMass, parts, null, parts[0], parts[0] is SushiProductPart, null);
                        results.Add(rowData);
                    }
                    else
                    {
                        foreach (var pair in partsWithMassList)
                        {
                            var rowData = new SushiContainerHoverRowData(productGroup, pair.mass, new List<ProductPart>() { pair.part }, null, pair.part, false, null);
                            results.Add(rowData);
                        }
                    }
                }
            }

            // add custom products
            var customVirtualProducts = new List<ProductPartStats>();
            // Custom virtual products are collected separately. Each becomes its own row, with its
            // quantity divided by 1000 and its group looked up by product id.
            container.GetCustomVirtualProducts(customVirtualProducts);
            foreach (var stats in customVirtualProducts)
            {
                var rowData = new SushiContainerHoverRowData(Game.Configurations.Common.Products.GetProductByID(stats.productID), stats.quantity / 1000f, null, stats, null, false, null);
                results.Add(rowData);
            }

            return results;
        }

        /// <summary>
        /// For the mixture id, the first virtual stats entry decides. More than one taken flavour
        /// gives the mixture group, and otherwise the group of the container's current fluid state
        /// is used. This reads index 0, so it depends on the container having virtual stats.
        /// </summary>
        private static ProductGroup GetProductGroup(Container container, int productId)
        {
            ProductGroup productGroup;

            if (productId == Constants.Me.fluidInfos.MixtureID)
            {
                if (container.virtualProductPartStats[0].takenFlavours.Count > 1)
                {
                    productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);
                }
                else
                {
                    productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(container.GetContainerFluidState());
                }
            }
            else
            {
                productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
            }

            return productGroup;
        }

        /// <summary>
        /// Parts without a PhysicsController are skipped. Virtual stats use a key with a null list,
        /// and quantities for the same product are summed into the first entry of that key's list,
        /// which is created without a part when the key is new.
        /// </summary>
        private static Dictionary<ListElementKey, List<ProductPartMassPair>> GetProductKeysToProductsWithMesses(Container container)
        {
            // product description, masses of products
            var products = new Dictionary<ListElementKey, List<ProductPartMassPair>>();

            // get regular products
            foreach (ProductPart part in container.MovablesRecursive.OfType<ProductPart>().Where(x => x != null).ToList())
            {
                if (part.PhysicsController == null)
                {
                    continue;
                }

                var key = new ListElementKey(part.stats.productID, GetAttachedProductIds(part));

                if (!products.ContainsKey(key))
                {
                    products[key] = new List<ProductPartMassPair>();
                }

                products[key].Add(new ProductPartMassPair()
                {
                    part = part,
                    mass = part.GetMass()
                });
            }

            foreach (var pair in container.virtualProductPartStats.Select(x => new ProductQuantityPair(x.productID, x.quantity)).ToList())
            {
                var key = new ListElementKey(pair.productID, null);

                if (!products.ContainsKey(key))
                {
                    products[key] = new List<ProductPartMassPair>() { new ProductPartMassPair() };
                }

                // If a non-sushi part of the same product already created this key, the quantity
                // is added to that part's entry mass.
                products[key][0].mass += pair.quantity;
            }

            return products;
        }

        /// <summary>
        /// A sushi part returns its attached products' ids in attachment order, possibly as an
        /// empty list, and any other part returns null.
        /// </summary>
        [CanBeNull]
        private static IReadOnlyList<int> GetAttachedProductIds(ProductPart pp)
        {
            IReadOnlyList<int> attachedProductIds = null;
            if (pp is SushiProductPart sushiProductPart)
            {
                attachedProductIds = sushiProductPart.AttachedProducts.Select(x => x.ProductPartStats.productID).ToList();
            }

            return attachedProductIds;
        }

        public static bool AreSushiProductPartsEquivalentForHoverList(SushiProductPart first, SushiProductPart second)
        {
            ListElementKey firstElementKey = new ListElementKey(first.stats.productID, GetAttachedProductIds(first));
            ListElementKey secondElementKey = new ListElementKey(second.stats.productID, GetAttachedProductIds(second));

            return firstElementKey.Equals(secondElementKey);
        }

        /// <summary>
        /// Returns true as soon as any key groups more than one entry, which is when stacked mode
        /// would merge rows.
        /// </summary>
        public static bool ContainsStackableEntries(Container container)
        {
            Dictionary<ListElementKey, List<ProductPartMassPair>> productKeysToProductsWithMesses = GetProductKeysToProductsWithMesses(container);
            
            foreach (var (key, pair) in productKeysToProductsWithMesses)
            {
                if (pair.Count > 1)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
