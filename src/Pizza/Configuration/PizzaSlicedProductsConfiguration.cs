/*
 * Holds sliced product definitions filled in by attribute-driven property initialization and
 * answers lookups between whole products and their sliced forms. Properties marked
 * PropertyInitialize are populated from PizzaSlicedProductsConfigurationNode, and the list is
 * aggregated through ListAggregatePropertyInitializer. The AfterPropertyAutoInitialize method then
 * indexes every SlicedProductData by its ProductID. Lookup by sliced ID uses that dictionary,
 * while the other lookups scan the list on each call.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;
using System.Collections.ObjectModel;

namespace Pizza.Configuration
{
    [PropertyInitializeDefaultType(typeof(PizzaSlicedProductsConfigurationNode))]
    public class PizzaSlicedProductsConfiguration
    {
        public ReadOnlyCollection<SlicedProductDefinition> ReadOnlySlicedProductsCollection => SlicedProductsCollection.AsReadOnly();

        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<SlicedProductDefinition> SlicedProductsCollection { get; set; } = new List<SlicedProductDefinition>();

        [PropertyInitialize] public float CuttingVolumePointsTimeMultipler { get; private set; }
        [PropertyInitialize] public float CuttingVolumePointsAlternativeModeMultipler { get; private set; }

        /// <summary>
        /// Built after auto-initialization. It maps a sliced product ID to its data and keeps the
        /// first entry when an ID repeats.
        /// </summary>
        private Dictionary<int, SlicedProductData> SlicedProductDataDictionary { get; set; }

        [AfterPropertyAutoInitialize]
        private void Initialize()
        {
            CreateSlicedProductDataDictionary();
        }

        private void CreateSlicedProductDataDictionary()
        {
            SlicedProductDataDictionary = new Dictionary<int, SlicedProductData>();

            foreach (var product in SlicedProductsCollection)
            {
                foreach (var slicedProduct in product.SlicedProductData)
                {
                    if (SlicedProductDataDictionary.ContainsKey(slicedProduct.ProductID) == false)
                    {
                        SlicedProductDataDictionary.Add(slicedProduct.ProductID, slicedProduct);
                    }
                    else
                    {
                        // A duplicate ID is logged, and the entry added first remains in the
                        // dictionary.
                        Debug.LogError($"Fatal error. Duplicate of SlicedProductData for id [{slicedProduct.ProductID}]");
                    }
                }
            }
        }

        /// <summary>
        /// Scans every definition and overwrites the result on each match. When several definitions
        /// contain the same sliced ID, the last one wins, whereas the dictionary keeps the first.
        /// </summary>
        public bool TryFindProductDefinition(int processedProductID, out SlicedProductDefinition resultProductDefinition)
        {
            resultProductDefinition = null;
            foreach (var product in SlicedProductsCollection)
            {
                foreach (var slicedProduct in product.SlicedProductData)
                {
                    if (slicedProduct.ProductID == processedProductID)
                    {
                        resultProductDefinition = product;
                    }
                }
            }

            return resultProductDefinition != null;
        }

        public bool TryFindSlicedProductDefinition(int productID, out SlicedProductDefinition productDefinition)
        {
            // Matches on the definition's own ProductID, not on the IDs of its sliced entries.
            productDefinition = SlicedProductsCollection.Find(product => product.ProductID == productID);
            return productDefinition != null;
        }

        /// <summary>
        /// Works in two steps: find the definition by its product ID, then find the sliced entry
        /// whose ProductType equals slicedType. Returns false if either step fails.
        /// </summary>
        public bool TryFindSlicedProductData(int productID, BemarInsidesType slicedType, out SlicedProductData productData)
        {
            productData = null;

            if (TryFindSlicedProductDefinition(productID, out SlicedProductDefinition productDefinition))
            {
                productData = productDefinition.SlicedProductData.Find(sliceType => sliceType.ProductType == slicedType);
            }

            return productData != null;
        }

        /// <summary>
        /// A dictionary lookup by the sliced product's own ID, using the index built at
        /// initialization.
        /// </summary>
        public bool TryFindSlicedProductData(int slicedProductID, out SlicedProductData productData)
        {
            return SlicedProductDataDictionary.TryGetValue(slicedProductID, out productData);
        }
    }
}
