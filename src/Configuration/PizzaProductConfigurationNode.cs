/*
 * Holds per-product ingredient portion entries and lists of alternative product IDs. Every time
 * the asset is validated in the editor, each portion entry's UpdateNiceName is called. A
 * context-menu action logs every entry's preferred requirement for small, medium and big pizzas,
 * sorted by product ID.
 */
using Pizza;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaProductConfigurationNode",
        menuName = "Configuration/Pizza/Products Configuration Node")]
    public class PizzaProductConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<IngredientWithPortion> ProductIngredientsPortion => productIngredientsPortion;
        public List<AlternativeIds> ProductsAlternativesIds => productsAlternativesIds;

        /// <summary>
        /// Wraps one list of alternative IDs in a serializable class, so the outer list can hold
        /// one such list per entry.
        /// </summary>
        [System.Serializable]
        public class AlternativeIds
        {
            public List<int> ProductAlternativesIds => productAlternativesIds;

            [SerializeField]
            private List<int> productAlternativesIds;
        }
        
        [SerializeField]
        private List<IngredientWithPortion> productIngredientsPortion = new List<IngredientWithPortion>();

        [SerializeField]
        private List<AlternativeIds> productsAlternativesIds = new List<AlternativeIds>();

        /// <summary>
        /// Unity calls OnValidate in the editor when the asset loads or when a value changes in the
        /// Inspector, so every entry's UpdateNiceName runs after each edit.
        /// </summary>
        private void OnValidate()
        {
            productIngredientsPortion.ForEach(data => data.UpdateNiceName());
        }

        /// <summary>
        /// Orders the entries by Key in ascending order and builds one line per entry with its
        /// three preferred requirements. The result is logged in a single Debug.Log call; an empty
        /// list logs an empty string.
        /// </summary>
        [ContextMenu(nameof(LogOrderedIngredientsIDsAndTheirMassPerPizza))]
        private void LogOrderedIngredientsIDsAndTheirMassPerPizza()
        {
            var result = string.Empty;

            foreach (var pair in productIngredientsPortion.OrderBy(x => x.Key).ToList())
            {
                result += "id: " + pair.Key +
                          " Small pizza: " + pair.Value.SmallPizzaPreferredRequirement +
                          " Mid pizza: " + pair.Value.MediumPizzaPreferredRequirement +
                          " Big pizza: " + pair.Value.BigPizzaPreferredRequirement + System.Environment.NewLine;
            }
            
            Debug.Log(result);
        }
    }
}
