/*
 * Serializable recipe entry for one product, holding its id, a tempura flag and the thermal
 * requirements that differ from the default of zero. The lookup answers deep frying with a shared
 * tempura requirement when tempura is required. Otherwise it returns the first matching entry from
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix.WILinq;

namespace Sushi
{
    [Serializable]
    public class SushiRecipeProductData
    {
        /// <summary>
        /// One instance is shared by every product. Its required value is 1, which RequiredValue
        /// reports as 100. It is not serialized with products.
        /// </summary>
        [field: NonSerialized] public static SushiRecipeThermalData TempuraThermalData { get; } = new(GoodnesType.ThermalDeepFrying, 1f);
        
        [SerializeField] private int productId;
        [SerializeField] private bool tempuraRequired;
        [HeaderAttribute("Specify thermals that should be different than default (0)")]
        [SerializeField] private List<SushiRecipeThermalData> specificThermalDataCollection;

        public int ProductId => productId;
        public bool TempuraRequired => tempuraRequired;
        public IReadOnlyList<SushiRecipeThermalData> SpecificThermalDataCollection => specificThermalDataCollection;

        public bool TryFindSpecificThermalData(GoodnesType goodnessType, out SushiRecipeThermalData result)
        {
            // Tempura has its own logic, because the visual icon is set to default fryer.
            if (goodnessType == GoodnesType.ThermalDeepFrying && tempuraRequired)
            {
                // This branch wins over any deep-frying entry in the list.
                result = TempuraThermalData;
                return true;
            }
            
            // FirstOrDefault passes goodnessType as state to the predicate. It yields null when no
            // entry matches, so the method returns false in that case.
            result = specificThermalDataCollection.ToStructEnumerator().FirstOrDefault((x, type) => x.GoodnessType == type, goodnessType);
            return result != null;
        }
    }
}
