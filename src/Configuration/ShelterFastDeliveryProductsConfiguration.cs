/*
 * Carries one list of custom product cells for fast delivery, marked for property initialization,
 * with ShelterFastDeliveryProductsConfigurationNode as the default source type.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(ShelterFastDeliveryProductsConfigurationNode))]
    public class ShelterFastDeliveryProductsConfiguration
    {
        [PropertyInitialize]
        public List<ShelterFastDeliveryProductsConfigurationNode.CustomProductsDataCell> CustomProductsDataCells { get; private set; }
    }
}
