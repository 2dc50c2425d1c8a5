/*
 * Asset for order settings: a plate value multiplier for special orders, the time allowed to
 * accept an order, and the order list, which is exposed read-only. Its create-menu entry and
 * default file name say "Sets", not "Orders".
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiSetsConfigurationNode", menuName = "Configuration/Sushi/Sushi Sets Configuration Node")]
    public class SushiOrdersConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Defaults to 1.5; the default time to accept below is 20.
        /// </summary>
        [SerializeField] private float specialOrderPlateValueMultiplier = 1.5f;
        [SerializeField] private float timeToAcceptOrder = 20f;
        [SerializeField] private List<Sushi.SushiOrderData> orders;

        public float SpecialOrderPlateValueMultiplier => specialOrderPlateValueMultiplier;
        public float TimeToAcceptOrder => timeToAcceptOrder;
        /// <summary>
        /// Exposed as IReadOnlyList, so callers cannot add or remove orders through this property.
        /// </summary>
        public IReadOnlyList<Sushi.SushiOrderData> Orders => orders;
    }
}
