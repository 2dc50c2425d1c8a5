/*
 * Reads the products a recipe uses, and the ones it lacks, sorted into three kinds by product
 * type: spices are seasonings, liquids are fluids, and everything else is concrete. The private
 * GetProducts goes over each component's quality requirements twice. First it adds each
 * requirement's product with its target quantity, then each taste requirement's product with
 * quantity 1. It skips kinds the filter leaves out and products already listed. The public readers
 * wrap it with a filter and may sort by quantity, largest first, or reduce the result to IDs. The
 * NotIncluded methods compare the result with every product ProductsManager holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cardboards
{
    public static class RecipeHelpers
    {
        /// <summary>
        /// Holds one flag per product kind; a product passes if the flag for its own kind is set,
        /// so (true, true, true) passes every product.
        /// </summary>
        private class RecipeProductSearchFilters
        {
            public bool IncludeConcrete { get; private set; }

            public bool IncludeFluids { get; private set; }

            public bool IncludeSeasonings { get; private set; }

            public RecipeProductSearchFilters(bool includeConcrete, bool includeFluids, bool includeSeasonings)
            {
                IncludeConcrete = includeConcrete;
                IncludeFluids = includeFluids;
                IncludeSeasonings = includeSeasonings;
            }
        }


        /// <summary>
        /// Passes every kind, so this is the recipe's full product list with no duplicates, in
        /// order of first appearance.
        /// </summary>
        public static List<RecipeProductData> GetProducts(Recipe recipe)
        {
            return GetProducts(recipe, new RecipeProductSearchFilters(true,true,true));
        }

        /// <summary>
        /// Sorted in place by DescendingComparer, largest quantity first; List.Sort is not stable,
        /// so products with equal quantities, such as taste products at 1, have no fixed order
        /// among themselves.
        /// </summary>
        public static List<RecipeProductData> GetProductsDescendingOrder(Recipe recipe)
        {
            var ascendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(true,true,true));

            ascendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            return ascendingQuantitiesProducts;
        }

        /// <summary>
        /// Concrete only: products whose type is neither Spice nor Liquid.
        /// </summary>
        public static List<RecipeProductData> GetConcreteProducts(Recipe recipe)
        {
            return GetProducts(recipe, new RecipeProductSearchFilters(true, false,false));
        }

        public static List<RecipeProductData> GetConcreteProductsDescendingOrder(Recipe recipe)
        {
            // Same sort as GetProductsDescendingOrder, applied to concrete products only.
            var ascendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(true, false, false));

            ascendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            return ascendingQuantitiesProducts;
        }

        /// <summary>
        /// Sorting happens before the IDs are taken, so they follow quantity order: quantities 200,
        /// 50 and 120 for IDs 7, 3 and 9 give 7, 9, 3.
        /// </summary>
        public static List<int> GetConcreteProductsIDsDescendingOrder(Recipe recipe)
        {
            var descendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(true, false, false));
            descendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            var productsIDs = new List<int>(descendingQuantitiesProducts.Count);

            foreach (var descProduct in descendingQuantitiesProducts)
                productsIDs.Add(descProduct.ProductID);

            return productsIDs;
        }


        public static List<RecipeProductData> GetFluidProducts(Recipe recipe)
        {
            return GetProducts(recipe, new RecipeProductSearchFilters(false, true, false));
        }

        public static List<RecipeProductData> GetFluidProductsDescendingOrder(Recipe recipe)
        {
            var ascendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(false, true, false));

            ascendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            return ascendingQuantitiesProducts;
        }

        public static List<int> GetFluidProductsIdsDescendingOrder(Recipe recipe)
        {
            // Fluid IDs in descending quantity order; a recipe with no fluids gives an empty list.
            var descendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(false, true, false));
            descendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            var productsIDs = new List<int>(descendingQuantitiesProducts.Count);

            foreach (var descProduct in descendingQuantitiesProducts)
                productsIDs.Add(descProduct.ProductID);

            return productsIDs;
        }


        public static List<RecipeProductData> GetSeasoningProducts(Recipe recipe)
        {
            return GetProducts(recipe, new RecipeProductSearchFilters(false, false, true));
        }

        public static List<RecipeProductData> GetSeasoningProductsDescendingOrder(Recipe recipe)
        {
            var ascendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(false, false, true));

            ascendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            return ascendingQuantitiesProducts;
        }

        /// <summary>
        /// Spice IDs ordered the same way as the concrete and fluid ID readers, largest quantity
        /// first.
        /// </summary>
        public static List<int> GetSeasoningProductsIDsDescendingOrder(Recipe recipe)
        {
            var descendingQuantitiesProducts = GetProducts(recipe, new RecipeProductSearchFilters(false, false, true));
            descendingQuantitiesProducts.Sort(RecipeProductData.DescendingComparer);

            var productsIDs = new List<int>(descendingQuantitiesProducts.Count);

            foreach (var descProduct in descendingQuantitiesProducts)
                productsIDs.Add(descProduct.ProductID);

            return productsIDs;
        }


        /// <summary>
        /// Checks all three kinds, so a product named only in a taste requirement also counts as
        /// contained.
        /// </summary>
        public static bool DishContainsProduct(Recipe recipe, int productID)
        {
            var products = GetProducts(recipe);

            foreach (var recipeData in products)
                if (recipeData.ProductID == productID)
                    return true;

            return false;
        }


        /// <summary>
        /// Goes through every product ProductsManager knows, of every type, and keeps only the
        /// concrete products that the recipe lacks.
        /// </summary>
        public static List<ProductGroup> GetConcreteProductsNotIncludedInRecipe(Recipe recipe)
        {
            // Each manager product is checked with == against every concrete product of the
            // recipe, which means one inner scan per manager product. A product the recipe lacks
            // is returned only if it also passes the concrete filter.
            var recipeProducts = GetConcreteProducts(recipe);
            var notIncludedProducts = new List<ProductGroup>();

            for (int i = 0; i < LanleTix.TemporalSingleton<ProductsManager>.Me.Products.Count; i++)
            {
                bool productIsIncludedInRecipe = false;

                for (int j = 0; j < recipeProducts.Count; j++)
                {
                    if (recipeProducts[j].Product == LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i])
                    {
                        productIsIncludedInRecipe = true;
                        break;
                    }
                }

                if (!productIsIncludedInRecipe && ProductFulfillSearchFilters(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i], new RecipeProductSearchFilters(true, false, false)))
                    notIncludedProducts.Add(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i]);
            }

            return notIncludedProducts;
        }
        
        /// <summary>
        /// Same products as GetConcreteProductsNotIncludedInRecipe, reduced to ids and kept in
        /// ProductsManager order, not sorted by quantity.
        /// </summary>
        public static List<int> GetConcreteProductsIDsNotIncludedInRecipe(Recipe recipe)
        {
            var fluidProductsGroupsNotIncluded = GetConcreteProductsNotIncludedInRecipe(recipe);
            var productsIDs = new List<int>(fluidProductsGroupsNotIncluded.Count);

            foreach (var productGroup in fluidProductsGroupsNotIncluded)
                productsIDs.Add(productGroup.id);

            return productsIDs;
        }

        /// <summary>
        /// Goes through every product of every type and keeps only the fluids that the
        /// recipe lacks.
        /// </summary>
        public static List<ProductGroup> GetFluidProductsNotIncludedInRecipe(Recipe recipe)
        {
            // Fluids named only in taste requirements count as included as well, because
            // GetFluidProducts collects them.
            var recipeProducts = GetFluidProducts(recipe);
            var notIncludedProducts = new List<ProductGroup>();

            for (int i = 0; i < LanleTix.TemporalSingleton<ProductsManager>.Me.Products.Count; i++)
            {
                bool productIsIncludedInRecipe = false;

                for (int j = 0; j < recipeProducts.Count; j++)
                {
                    if (recipeProducts[j].Product == LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i])
                    {
                        productIsIncludedInRecipe = true;
                        break;
                    }
                }

                if (!productIsIncludedInRecipe && ProductFulfillSearchFilters(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i], new RecipeProductSearchFilters(false, true, false)))
                    notIncludedProducts.Add(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i]);
            }

            return notIncludedProducts;
        }
        
        /// <summary>
        /// Ids come in ProductsManager order, since products the recipe lacks have no recipe
        /// quantity to sort by.
        /// </summary>
        public static List<int> GetFluidProductsIdsNotIncludedInRecipe(Recipe recipe)
        {
            var fluidProductsGroupsNotIncluded = GetFluidProductsNotIncludedInRecipe(recipe);
            var productsIDs = new List<int>(fluidProductsGroupsNotIncluded.Count);

            foreach (var productGroup in fluidProductsGroupsNotIncluded)
                productsIDs.Add(productGroup.id);

            return productsIDs;
        }


        /// <summary>
        /// Goes through every product of every type and keeps only the spices the recipe lacks.
        /// </summary>
        public static List<ProductGroup> GetSeasoningProductsNotIncludedInRecipe(Recipe recipe)
        {
            // Spices taken from taste requirements count as included, so they are not returned.
            var recipeSeasonings = GetSeasoningProducts(recipe);
            var notIncludedSeasonings = new List<ProductGroup>();

            for (int i = 0; i < LanleTix.TemporalSingleton<ProductsManager>.Me.Products.Count; i++)
            {
                bool seasoningIsIncludedInRecipe = false;

                for (int j = 0; j < recipeSeasonings.Count; j++)
                {
                    if (recipeSeasonings[j].Product == LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i])
                    {
                        seasoningIsIncludedInRecipe = true;
                        break;
                    }
                }

                if (!seasoningIsIncludedInRecipe && ProductFulfillSearchFilters(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i], new RecipeProductSearchFilters(false, false, true)))
                    notIncludedSeasonings.Add(LanleTix.TemporalSingleton<ProductsManager>.Me.Products[i]);
            }

            return notIncludedSeasonings;
        }

        public static List<int> GetSeasoningProductsIDsNotIncludedInRecipe(Recipe recipe)
        {
            // Ids of the missing spices in manager order; empty when the recipe uses every spice
            // the manager holds.
            var fluidProductsGroupsNotIncluded = GetSeasoningProductsNotIncludedInRecipe(recipe);
            var productsIDs = new List<int>(fluidProductsGroupsNotIncluded.Count);

            foreach (var productGroup in fluidProductsGroupsNotIncluded)
                productsIDs.Add(productGroup.id);

            return productsIDs;
        }

        private static List<RecipeProductData> GetProducts(Recipe recipe, RecipeProductSearchFilters filters)
        {
            List<RecipeProductData> foundConcreteProducts = new List<RecipeProductData>();

            // An empty components list gives an empty result.
            foreach (var component in recipe.components)
            {
                foreach (var qualityReq in component.qualityRequirements)
                {
                    AddQuantityScoreInfoProductsToList(filters, qualityReq.productID, qualityReq.targetQuantity, foundConcreteProducts);
                }

                // This loop runs after the first one within each component. A product that is both
                // a target and a taste product of one component keeps its target quantity. If it
                // first shows up as a taste product of an earlier component, it keeps quantity 1.
                foreach (var qualityReq in component.qualityRequirements)
                {
                    AddQualityRequirementsProductsToList(filters,qualityReq, foundConcreteProducts);
                }
            }

            return foundConcreteProducts;
        }

        /// <summary>
        /// Looks the product up by ID before filtering; only the first entry per product is kept,
        /// so a later target of 300 for a product already added at 100 is dropped.
        /// </summary>
        private static void AddQuantityScoreInfoProductsToList(RecipeProductSearchFilters filters, int productID, float productQuantity,
            List<RecipeProductData> list)
        {
            var product = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);

            if (ProductFulfillSearchFilters(product, filters) && !IsProductInList(product, list))
            {
                list.Add(new RecipeProductData(product, productQuantity));
            }
        }

        private static void AddQualityRequirementsProductsToList(RecipeProductSearchFilters filters,
            DishComponentQualityRequirements qualityRequirements, List<RecipeProductData> list)
        {
            foreach (var tasteRequirement in qualityRequirements.tasteRequirements)
            {
                var product = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(tasteRequirement.productID);

                if (ProductFulfillSearchFilters(product, filters) && !IsProductInList(product, list))
                {
                    // Taste products get a fixed quantity of 1 because they carry none of their
                    // own here.
                    list.Add(new RecipeProductData(product, 1.0f));
                }
            }
        }

        /// <summary>
        /// Concrete means neither Spice nor Liquid. Each kind is checked against its own flag and
        /// the results are ORed, so a Liquid passes (false, true, false) and fails (true, false,
        /// false).
        /// </summary>
        private static bool ProductFulfillSearchFilters(ProductGroup product, RecipeProductSearchFilters filters)
        {
            bool productIsConcrete = !product.type.Is(ProductType.Spice) && !product.type.Is(ProductType.Liquid) &&
                                     filters.IncludeConcrete;
            bool productIsSeasoning = product.type.Is(ProductType.Spice) && filters.IncludeSeasonings;
            bool productIsFluid = product.type.Is(ProductType.Liquid) && filters.IncludeFluids;

            return (productIsConcrete || productIsSeasoning || productIsFluid);
        }

        /// <summary>
        /// A linear scan with ==, so building a list of n products takes on the order of n squared
        /// comparisons.
        /// </summary>
        private static bool IsProductInList(ProductGroup product, List<RecipeProductData> list)
        {
            foreach (var prod in list)
                if (prod.Product == product)
                    return true;

            return false;
        }
    }
}
