/*
 * Static helpers that test containers, skewers and product parts against inspector-configured
 * requirements for tutorial quest conditions. The nested serializable classes hold those
 * requirements, keyed by ProductID. The CheckProduct methods evaluate raw part lists, and the
 * CheckSkewer methods apply them to a skewer's attached products. The ContainerHasSkewerWith
 * methods pass when at least one skewer in the container satisfies them. In the check methods, a
 * null requirement array imposes no requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
    public static class CSShelterExtensions
    {
        #region ProductDataStructs

        /// <summary>
        /// Common base so that TryGetProductData can look up any requirement type by ProductID.
        /// </summary>
        [Serializable]
        public abstract class ProductWithStatBase
        {
            public int ProductID;
        }

        [Serializable]
        public class ProductWithQuantity : ProductWithStatBase
        {
            public int ProductQuantity;
        }

        [Serializable]
        public class ProductPartCountMass : ProductWithStatBase
        {
            /// <summary>
            /// Expected mass of each part. ProductPartMassMargin is the allowed absolute deviation
            /// and NumberOfProductParts the exact part count; all three are read by
            /// ContainerHasPartCountMass.
            /// </summary>
            public float ProductPartMass;
            public float ProductPartMassMargin;
            public int NumberOfProductParts;
        }

        [Serializable]
        public class ProductWithTaste : ProductWithStatBase
        {
            /// <summary>
            /// Required flavours for this product. Each entry pairs a flavour product ID with a
            /// minimum quantity, and CheckProductTastes checks them.
            /// </summary>
            public List<ProductWithQuantity> ProductTastes = new List<ProductWithQuantity>();
        }

        [Serializable]
        public class ProductWithThermal : ProductWithStatBase
        {
            /// <summary>
            /// Minimum average visual thermal value, read for the given GoodnesType, that every
            /// part of this product must reach.
            /// </summary>
            public int ProductThermal;
            public GoodnesType GoodnesType;
        }

        #endregion ProductDataStructs
        
        /// <summary>
        /// Linear search that returns the first entry with the wanted ID. When none matches,
        /// foundProduct stays null and the result is false.
        /// </summary>
        public static bool TryGetProductData<T>(this T[] productsCollection, int wantedProductId, out T foundProduct) where T : ProductWithStatBase
        {
            foundProduct = null;
            for (int i = 0; i < productsCollection.Length; i++)
            {
                T product = productsCollection[i];
                if (product.ProductID == wantedProductId)
                {
                    foundProduct = product;
                    break;
                }
            }
            return foundProduct != null;
        }

        public static bool CheckSkewerProductsTastes(this Skewer skewer, ProductWithTaste[] productTastes)
        {
            if (skewer == null)
            {
                return false;
            }
            return CheckProductTastes(skewer.AttachedProducts, productTastes);
        }

        public static bool CheckSkewerProducts(this Skewer skewer, ProductWithQuantity[] productQuantities)
        {
            if (skewer == null)
            {
                return false;
            }

            return CheckProductQuantity(skewer.AttachedProducts, productQuantities);
        }

        public static bool CheckSkewerProductThermals(this Skewer skewer, ProductWithThermal[] productThermals)
        {
            if (skewer == null)
            {
                return false;
            }
            
            return CheckProductThermals(skewer.AttachedProducts, productThermals);
        }
        
        /// <summary>
        /// Reads container.movables rather than the MovablesRecursive that IsEmpty uses. It always
        /// fills skewers, even when it returns false.
        /// </summary>
        public static bool ContainerHasSkewer(this Container container, out Skewer[] skewers)
        {
            skewers = container.movables.OfType<Skewer>().ToArray();
            return skewers.Length > 0;
        }

        public static bool ContainerHasSkewerWithProducts(this Container container, ProductWithQuantity[] productsIDs = null)
        {
            if (container == null)
            {
                return false;
            }
            
            if (!container.ContainerHasSkewer(out Skewer[] skewers))
            {
                return false;
            }

            // Starts true, so a null requirement passes as long as the container has at least one
            // skewer.
            bool hasValidSkewer = true;
            if (productsIDs != null)
            {
                // Stops at the first skewer that passes. If none does, the last skewer's false
                // result is kept, so the outcome means "any skewer matches".
                foreach (var skewer in skewers)
                {
                    bool skewerHasProducts = skewer.CheckSkewerProducts(productsIDs);

                    hasValidSkewer = skewerHasProducts;
                    if (skewerHasProducts)
                    {
                        break;
                    }
                }
            }

            return hasValidSkewer;
        }
        
        public static bool ContainerHasSkewerWithThermals(this Container container, ProductWithThermal[] productThermals = null)
        {
            if (container == null)
            {
                return false;
            }
            
            if (!container.ContainerHasSkewer(out Skewer[] skewers))
            {
                return false;
            }

            // Same any-skewer rule as ContainerHasSkewerWithProducts: null passes when a skewer
            // exists, otherwise the first passing skewer decides.
            bool hasValidSkewer = true;
            if (productThermals != null)
            {
                foreach (var skewer in skewers)
                {
                    bool skewerHasProductThermals = skewer.CheckSkewerProductThermals(productThermals);

                    hasValidSkewer = skewerHasProductThermals;
                    if (skewerHasProductThermals)
                    {
                        break;
                    }
                }
            }
            return hasValidSkewer;
        }

        public static bool ContainerHasSkewerWithTastes(this Container container, ProductWithTaste[] productsTaste)
        {
            if (container == null)
            {
                return false;
            }
            
            if (!container.ContainerHasSkewer(out Skewer[] skewers))
            {
                return false;
            }
            
            // Same any-skewer rule as ContainerHasSkewerWithProducts, applied to flavour
            // requirements.
            bool hasValidSkewer = true;
            if (productsTaste != null)
            {
                foreach (var skewer in skewers)
                {
                    bool skewerHasProductTastes = skewer.CheckSkewerProductsTastes(productsTaste);
                    hasValidSkewer = skewerHasProductTastes;
                    if (skewerHasProductTastes)
                    {
                        break;
                    }
                }
            }

            return hasValidSkewer;
        }

        /// <summary>
        /// Every required product must appear at least once in productParts, and every part of that
        /// product must carry each required flavour in virtualProductPartStats at or above its
        /// minimum. Returns false on the first miss, and a null productTastes passes. For example,
        /// requiring flavour 7 at 3 fails if one of two matching parts holds flavour 7 at only 2.
        /// </summary>
        public static bool CheckProductTastes(List<ProductPart> productParts, ProductWithTaste[] productTastes)
        {
            bool allProductsAreValid = true;
            if (productTastes != null)
            {
                foreach (var productData in productTastes)
                {
                    var products = productParts.Where(product => product.ID == productData.ProductID);
                    allProductsAreValid &= products.Any();
                    if (!allProductsAreValid)
                    {
                        return false;
                    }

                    foreach (var product in products)
                    {
                        foreach (var requiredTaste in productData.ProductTastes)
                        {
                            // A missing flavour entry fails before its quantity is read.
                            var taste = product.virtualProductPartStats.Find(partStats => partStats.productID == requiredTaste.ProductID);
                            allProductsAreValid &= taste != null;
                            if (!allProductsAreValid)
                            {
                                return false;
                            }

                            allProductsAreValid &= taste.quantity >= requiredTaste.ProductQuantity;
                            if (!allProductsAreValid)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return allProductsAreValid;
        }
        
        /// <summary>
        /// Sums Quantity over all parts with each required ID, and the total must reach
        /// ProductQuantity; for example, parts of 2 and 3 meet a requirement of 5. Every entry is
        /// evaluated, and a single shortfall makes the result false.
        /// </summary>
        public static bool CheckProductQuantity(List<ProductPart> productParts, ProductWithQuantity[] productQuantities)
        {
            bool hasValidQuantities = true;
            if (productQuantities != null)
            {
                foreach (var productData in productQuantities)
                {
                    hasValidQuantities &= productData.ProductQuantity <= productParts
                                              .Where(product => product.ID == productData.ProductID)
                                              .Sum(product => product.Quantity);
                }
            }
            
            return hasValidQuantities;
        }
        
        /// <summary>
        /// For each requirement, every part with that ID must reach ProductThermal. A product with
        /// no matching parts passes, because All over an empty sequence is true.
        /// </summary>
        public static bool CheckProductThermals(List<ProductPart> productParts, ProductWithThermal[] productThermals)
        {
            bool allProductsAreValid = true;
            if (productThermals != null)
            {
                var products = productParts;
                foreach (var productData in productThermals)
                {
                    allProductsAreValid &= products
                        .Where(product => product.ID == productData.ProductID)
                        .All(product => 
                            product.stats.thermalGoodness.GetAverageVisualValue(productData.GoodnesType) >= productData.ProductThermal);
                }
            }

            return allProductsAreValid;
        }
        
        /// <summary>
        /// Empty means no movables (recursively), no virtual products and no fluid.
        /// </summary>
        public static bool IsEmpty(this Container container)
        {
            return container.MovablesRecursive.Count == 0 && container.virtualProductPartStats.Count == 0 && container.GetFluid() == null;
        }

        /// <summary>
        /// Validates the container's fluid and its solid parts. With fluids given, a fluid must
        /// exist, reach fluidQuantity when that value is above zero, and carry each listed flavour.
        /// With products given, the summed Quantity of parts for each ID must reach the required
        /// amount. A null or empty array skips its half of the check.
        /// </summary>
        public static bool ContainerHasFluidsAndProducts(this Container container, ProductWithQuantity[] fluids = null,
            ProductWithQuantity[] products = null, float fluidQuantity = 0f, bool considerQuantityInTastes = false)
        {
            bool proudctsFluidsAreValid = true;
            if (fluids != null && fluids.Length > 0)
            {
                var containerFluid = container.GetFluid();
                if (containerFluid == null)
                {
                    return false;
                }

                if (fluidQuantity > 0 && containerFluid.quantity < fluidQuantity)
                {
                    return false;
                }
                    
                foreach (var productData in fluids)
                {
                    proudctsFluidsAreValid &= containerFluid.takenFlavours.TryGetValue(productData.ProductID, out float productFluidQuantity);
                    if (!proudctsFluidsAreValid)
                    {
                        return false;
                    }

                    // Flavour amounts in the fluid are divided by 100 before comparison; for
                    // example, a takenFlavours value of 250 becomes 2.5 and meets a
                    // ProductQuantity of 2.
                    float productTasteQuantity = productFluidQuantity / 100f;
                    if (considerQuantityInTastes)
                    {
                        // Optionally adds the same flavour, condensed from every part in the
                        // container, to the fluid's amount before comparing.
                        productTasteQuantity += GetProductTasteFromContainerProductParts(container, productData.ProductID);
                    }

                    // Unlike the missing-flavour case, a low amount does not return early. The
                    // loop continues with the flag already false.
                    proudctsFluidsAreValid &= productTasteQuantity >= productData.ProductQuantity;
                }
            }

            if (products != null && products.Length > 0)
            {
                var parts = container.Parts;
                foreach (var product in products)
                {
                    // The inner && stops later product sums from being computed once the result is
                    // false.
                    proudctsFluidsAreValid &= proudctsFluidsAreValid && parts.Where(productData => productData.ID == product.ProductID)
                                                .Sum(productDAta => productDAta.Quantity) >= product.ProductQuantity;
                }
            }

            return proudctsFluidsAreValid;
        }
        
        /// <summary>
        /// Each listed product must have exactly NumberOfProductParts parts, each within
        /// ProductPartMassMargin of ProductPartMass. With a mass of 10 and a margin of 0.5, a part
        /// of 10.4 passes and one of 10.6 fails. Null or empty input passes.
        /// </summary>
        public static bool ContainerHasPartCountMass(this Container container, ProductPartCountMass[] productPartCountMasses = null)
        {
            if (productPartCountMasses == null || productPartCountMasses.Length < 1)
            {
                return true;
            }

            var parts = container.Parts;
            foreach (var productData in productPartCountMasses)
            {
                List<ProductPart> productParts = parts.FindAll(x => x.ID == productData.ProductID);
                if (productParts.Count != productData.NumberOfProductParts)
                {
                    return false;
                }
                
                foreach (var part in productParts) {
                    if (Mathf.Abs(part.stats.quantity - productData.ProductPartMass) > productData.ProductPartMassMargin) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sums one flavour across the condensed taken flavours of all parts. Parts without that
        /// flavour add nothing, and a container with no parts gives 0.
        /// </summary>
        private static float GetProductTasteFromContainerProductParts(Container container, int productId)
        {
            float productTasteQuantity = 0f;
            foreach (var prod in container.Parts)
            {
                if (prod.stats.CondenseTakenFlavoursQuantity().TryGetValue(productId, out float value))
                {
                    productTasteQuantity += value;
                }
            }

            return productTasteQuantity;
        }
    }
}
