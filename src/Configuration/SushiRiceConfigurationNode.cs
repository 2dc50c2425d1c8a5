/*
 * Asset for rice settings. It holds the product IDs for each rice state (bad, base, rinsed,
 * cooked, cooked rinsed, seasoned cooked, seasoned cooked rinsed) and the portion quantity of one
 * blob on nori. It also holds a maximum thermal goodness for mixing, spreading thresholds, and
 * composition definition lists for mixing and cooking, each with its own separate fallback.
 * Finally it holds groups of product IDs essential for cooking and the recipe of proper rice. All
 * values are plain serialized data behind read-only properties, and nothing here validates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sushi;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiRiceConfigurationNode", menuName = "Configuration/Sushi/Rice Configuration Node")]
    public class SushiRiceConfigurationNode: ScriptableObjectConfigurationNode
    {
        [Serializable]
        public class EssentialityGroup
        {
            /// <summary>
            /// Exposed only as IReadOnlyList, so callers cannot add or remove IDs through the
            /// property.
            /// </summary>
            [SerializeField] private List<int> essentialIds;

            public IReadOnlyList<int> EssentialIds => essentialIds;
        }
        
        [SerializeField] private int badRiceId;
        [SerializeField] private int baseRiceId;
        [SerializeField] private int rinsedRiceId;
        [SerializeField] private int cookedRiceId;
        [SerializeField] private int cookedRinsedRiceId;
        [SerializeField] private int seasonedCookedRiceId;
        [SerializeField] private int seasonedCookedRinsedRiceId;
        /// <summary>
        /// An int quantity. This class gives it no unit.
        /// </summary>
        [SerializeField] private int blobOnNoriPortionQuantity;
        
        [SerializeField] private float riceMixingMaximumThermalGoodness;
        /// <summary>
        /// Plain floats. Their order and count are not enforced here.
        /// </summary>
        [SerializeField] private List<float> riceSpreadingThresholds;
        [SerializeField] private List<IngredientCompositionDefinition> riceMixingCompositions;
        [SerializeField] private List<IngredientCompositionDefinition> riceCookingCompositions;
        /// <summary>
        /// Each fallback is a single definition stored apart from its list and is exposed on its
        /// own.
        /// </summary>
        [SerializeField] private IngredientCompositionDefinition riceMixingCompositionFallback;
        [SerializeField] private IngredientCompositionDefinition riceCookingCompositionFallback;
        [Tooltip("At least one ingredient from every group must be present in the container to start cooking")]
        [SerializeField] private List<EssentialityGroup> productIdGroupsEssentialForRiceCooking;
        [SerializeField] private SushiRecipe properRiceRecipe;
        
        /// <summary>
        /// Private, unlike the other ID properties, so code outside this class cannot read the bad
        /// rice ID through it.
        /// </summary>
        private int BadRiceId => badRiceId;
        public int BaseRiceId => baseRiceId;
        public int RinsedRiceId => rinsedRiceId;
        public int CookedRiceId => cookedRiceId;
        public int CookedRinsedRiceId => cookedRinsedRiceId;
        public int SeasonedCookedRiceId => seasonedCookedRiceId;
        public int SeasonedCookedRinsedRiceId => seasonedCookedRinsedRiceId;
        public int BlobOnNoriPortionQuantity => blobOnNoriPortionQuantity;
        public float RiceMixingMaximumThermalGoodness => riceMixingMaximumThermalGoodness;
        public List<IngredientCompositionDefinition> RiceMixingCompositions => riceMixingCompositions;
        public List<IngredientCompositionDefinition> RiceCookingCompositions => riceCookingCompositions;
        public IngredientCompositionDefinition RiceMixingCompositionFallback => riceMixingCompositionFallback;
        public IngredientCompositionDefinition RiceCookingCompositionFallback => riceCookingCompositionFallback;
        public List<float> RiceSpreadingThresholds => riceSpreadingThresholds;
        public List<EssentialityGroup> ProductIdGroupsEssentialForRiceCooking => productIdGroupsEssentialForRiceCooking;
        public SushiRecipe ProperRiceRecipe => properRiceRecipe;
    }
}
