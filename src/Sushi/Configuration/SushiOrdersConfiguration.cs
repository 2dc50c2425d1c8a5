/*
 * Holds order settings filled by attribute-driven initialization from
 * SushiOrdersConfigurationNode, and finds an order by its unique id.
 */
using System.Collections.Generic;
using System.Linq;

using Configuration;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiOrdersConfigurationNode))]
    public class SushiOrdersConfiguration
    {
        [PropertyInitialize]
        public float SpecialOrderPlateValueMultiplier { get; private set; }

        [PropertyInitialize]
        public float TimeToAcceptOrder { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<SushiOrderData> Orders { get; private set; }

        /// <summary>
        /// FirstOrDefault scans Orders in list order. An unknown id gives default, and a repeated
        /// id gives the first order that has it.
        /// </summary>
        public SushiOrderData GetOrder(int id)
        {
            return Orders.FirstOrDefault(x => x.UniqueId == id);
        }
    }
}
