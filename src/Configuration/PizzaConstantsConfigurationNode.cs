/*
 * Creates the asset that gathers pizza constants: grouped constant objects for decoration, bemars,
 * orders, ingredient scoring and general pizza values, plus a few floats for the day phase, the
 * recipe threshold and the spawn area size. The file also defines PrestigeLevelInfo, the per-level
 * unlock record that PizzaProgressConfigurationNode keeps in its prestigeLevels list.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaConstantsConfigurationNode",
        menuName = "Configuration/Pizza/Constants Configuration Node")]
    public class PizzaConstantsConfigurationNode : ScriptableObjectConfigurationNode
    {
        public PizzaDecorationConstants DecorationConstants => decorationConstants;
        public PizzaBemarsConstants BemarsConstants => bemarsConstants;
        public PizzaOrdersConstants OrdersConstants => ordersConstants;
        public PizzaOrderIngredientScoringConstants IngredientScoringConstants => ingredientScoringConstants;
        public float PizzaTimeDayPhaseMinutes => pizzaTimeDayPhaseMinutes;
        public PizzaConstants PizzaConstants => pizzaConstants;
        public float ProcentageTresholdForRecipeApp => procentageTresholdForRecipeApp;

        /// <summary>
        /// The defaults keep the default size (0.25) inside the min/max range (0.1 to 0.5), but
        /// nothing in this class enforces that order once values are edited.
        /// </summary>
        public float MinSpawnAreaSize => minSpawnAreaSize;
        public float MaxSpawnAreaSize => maxSpawnAreaSize;
        public float DefaultSpawnAreaSize => defaultSpawnAreaSize;

        [SerializeField]
        private PizzaDecorationConstants decorationConstants;

        [SerializeField]
        private PizzaBemarsConstants bemarsConstants;

        [SerializeField]
        private PizzaOrdersConstants ordersConstants;

        [SerializeField]
        private PizzaOrderIngredientScoringConstants ingredientScoringConstants;

        [SerializeField]
        private PizzaConstants pizzaConstants;

        /// <summary>
        /// Serialized default of 30.
        /// </summary>
        [SerializeField]
        private float pizzaTimeDayPhaseMinutes = 30;

        /// <summary>
        /// Serialized default of 5, a plain float whose scale is set by whatever reads it.
        /// </summary>
        [SerializeField]
        private float procentageTresholdForRecipeApp = 5f;

        [SerializeField] 
        private float minSpawnAreaSize = 0.1f;
        
        [SerializeField] 
        private float maxSpawnAreaSize = 0.5f;
        
        [SerializeField] 
        private float defaultSpawnAreaSize = 0.25f;
    }

    /// <summary>
    /// One prestige-level entry: the prestige and level it belongs to, the player tier, ingredient
    /// unlock counts, an optional recipe, and perk unlocks.
    /// </summary>
    [System.Serializable]
    public class PrestigeLevelInfo
    {
        public int Prestige => prestige;
        public int Level => level;
        public int IngredientsToUnlock => ingredientsToUnlock;
        public int IngredientsToPickFrom => ingredientsToPickFrom;
        public int RecipeIdToUnlock => recipeIdToUnlock;
        public bool PerkToUnlock => perkToUnlock;
        public PizzaRecipeType RecipeTypeToUnlock => recipeTypeToUnlock;
        /// <summary>
        /// AsReadOnly wraps the list in a new ReadOnlyCollection on each access without copying its
        /// elements, so callers see later changes but cannot modify the list through the wrapper.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> ConstantPerksToUnlock => constantPerksToUnlock.AsReadOnly();
        public int PlayerTierForPrestigeLevel => playerTierForPrestigeLevel;

        /// <summary>
        /// The Inspector shows fields in this declaration order, which differs from the order of
        /// the properties above.
        /// </summary>
        [SerializeField]
        private int level;
        [SerializeField]
        private int prestige;
        [SerializeField]
        private int playerTierForPrestigeLevel;
        [SerializeField]
        private int ingredientsToUnlock;
        [SerializeField]
        private int ingredientsToPickFrom;
        [SerializeField]
        private PizzaRecipeType recipeTypeToUnlock;
        [SerializeField]
        private bool perkToUnlock;
        [SerializeField]
        private List<int> constantPerksToUnlock;

        // no recipe by defult
        [SerializeField]
        private int recipeIdToUnlock = -1;
    }
}
