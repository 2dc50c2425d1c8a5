/*
 * Creates the dough configuration asset: dough and liquid-ingredient IDs, separate mixing
 * constants for eatable and spoiled dough, size data, named icons, and two thermal ranges for the
 * score stage. The IDs are exposed as IReadOnlyList, while the size data and icon lists are
 * returned as mutable lists.
 */
using Pizza;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
		fileName = "PizzaDoughConfigurationNode",
		menuName = "Configuration/Pizza/Pizza Dough Configuration Node")]
    public class PizzaDoughConfigurationNode : ScriptableObjectConfigurationNode
    {
        public IReadOnlyList<int> DoughsIDs => doughsIDs;
        public IReadOnlyList<int> LiquidDoughIngredientsIDs => liquidDoughIngredientsIDs;
        public PizzaDoughMixingConstants EatablePizzaDoughConstants => eatablePizzaDoughConstants;
        public PizzaDoughMixingConstants SpoiledPizzaDoughConstants => spoiledPizzaDoughConstants;
        public List<PizzaDoughSizeData> DoughSizeDatas => doughSizeData;
        public List<PizzaDoughIconDataCell> DoughIcons => doughIcons;
        public Vector2 ThermalPointToPassScoreStage => thermalPointToPassScoreStage;
        /// <summary>
        /// Default (20, 166) lies outside the inner default (60, 140) on both ends.
        /// </summary>
        public Vector2 ThermalExtremsPointToPassScoreStage => thermalExtremsPointToPassScoreStage;
        [SerializeField]
        private List<int> doughsIDs = new List<int>();
        [SerializeField]
        private List<int> liquidDoughIngredientsIDs = new List<int>();
        /// <summary>
        /// Both mixing constant objects are created when the field is initialised, so they are
        /// non-null even before the asset's data is loaded.
        /// </summary>
        [SerializeField]
        private PizzaDoughMixingConstants eatablePizzaDoughConstants = new PizzaDoughMixingConstants();
        [SerializeField]
        private PizzaDoughMixingConstants spoiledPizzaDoughConstants = new PizzaDoughMixingConstants();
        [SerializeField]
        private List<PizzaDoughSizeData> doughSizeData = new List<PizzaDoughSizeData>();
        [SerializeField] 
        private List<PizzaDoughIconDataCell> doughIcons;
        [SerializeField]
        private Vector2 thermalPointToPassScoreStage = new Vector2(60, 140);
        [SerializeField]
        private Vector2 thermalExtremsPointToPassScoreStage = new Vector2(20, 166);
    }

    /// <summary>
    /// Name-to-texture pair stored as public fields that Unity serializes directly; no lookup by
    /// Name is provided here.
    /// </summary>
    [Serializable]
    public class PizzaDoughIconDataCell
    {
	    public string Name;
        public Texture Icon;
    }
}
