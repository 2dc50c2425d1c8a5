/*
 * Holds dough configuration: mixing constants for eatable and spoiled dough, dough and liquid ID
 * lists, and thermal thresholds, all set by attribute initialization. It also holds lookup tables
 * that the custom Initialize step builds from the dough configuration node. The dictionaries stay
 * null until Initialize has run. Each table is keyed by volume level or by icon name, and when the
 * node has duplicate keys the first entry wins, because TryAdd skips later ones.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Pizza.Configuration
{
    [global::Configuration.PropertyInitializeDefaultType(typeof(global::Configuration.PizzaDoughConfigurationNode))]
    public class PizzaDoughConfiguration
    {
        [global::Configuration.PropertyInitialize(CustomPropertyName = "EatablePizzaDoughConstants")]
        public PizzaDoughMixingConstants eatablePizzaDoughConstants { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "SpoiledPizzaDoughConstants")]
        public PizzaDoughMixingConstants spoiledPizzaDoughconstants { get; private set; }

        [global::Configuration.PropertyInitialize(CustomPropertyName = "DoughsIDs")]
        List<int> DoughsIDsCollection { get; set; }

        /// <summary>
        /// Read-only view over the private list: callers can't add or remove IDs through it, but it
        /// is the same list instance.
        /// </summary>
        public IReadOnlyList<int> DoughsIDs => this.DoughsIDsCollection;

        [global::Configuration.PropertyInitialize(CustomPropertyName = "LiquidDoughIngredientsIDs")]
        List<int> LiquidDoughIngredientsIDsCollection { get; set; }

        public IReadOnlyList<int> LiquidsIDs => LiquidDoughIngredientsIDsCollection;

        /// <summary>
        /// Null until TryFetchDataFromConfigurationNodes runs. The same applies to the three tables
        /// below.
        /// </summary>
        public Dictionary<int, float> doughVolumeLevelToMass { get; private set; }
        public Dictionary<int, float> doughVolumeLevelToRadius { get; private set; }
        public Dictionary<int, PizzaSize> doughVolumeLevelToPizzaSize { get; private set; }
        public Dictionary<string, Texture> doughIDToIcon { get; private set; }

        [global::Configuration.PropertyInitialize]
        public Vector2 ThermalPointToPassScoreStage { get; private set; }

        [global::Configuration.PropertyInitialize]
        public Vector2 ThermalExtremsPointToPassScoreStage { get; private set; }

        [global::Configuration.CustomInitialize]
        public void Initialize(global::Configuration.ConfigurationNodesCollection configurationNodesCollection)
        {
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }

        void TryFetchDataFromConfigurationNodes(global::Configuration.ConfigurationNodesCollection configurationNodesCollection)
        {
            // Each dictionary is created anew, so a repeated call rebuilds the tables instead of
            // merging into them.
            var node = configurationNodesCollection.GetNode<global::Configuration.PizzaDoughConfigurationNode>();
            doughVolumeLevelToMass = new Dictionary<int, float>();
            // TryAdd keeps the first entry for each volume level: two entries with VolumeLevel 3
            // leave the mass from the first one. The radius and size tables follow the same rule.
            node.DoughSizeDatas.ForEach(x => doughVolumeLevelToMass.TryAdd(x.VolumeLevel, x.VolumeLevelToMass));

            doughVolumeLevelToRadius = new Dictionary<int, float>();
            node.DoughSizeDatas.ForEach(x => doughVolumeLevelToRadius.TryAdd(x.VolumeLevel, x.VolumeLevelToDoughRadius));

            doughVolumeLevelToPizzaSize = new Dictionary<int, PizzaSize>();
            node.DoughSizeDatas.ForEach(x => doughVolumeLevelToPizzaSize.TryAdd(x.VolumeLevel, x.VolumeLevelToPizzaSize));

            doughIDToIcon = new Dictionary<string, Texture>();
            // Icons are keyed by each entry's Name, so a duplicate name keeps the first icon.
            node.DoughIcons.ForEach(x => doughIDToIcon.TryAdd(x.Name, x.Icon));
        }
    }
}
