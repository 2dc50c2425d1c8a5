/*
 * Holds the list of pizza order templates together with a content ID, a score time tick, the icons
 * for random product categories, and universal dough and sauce sprites. It also provides an editor
 * context-menu action that counts how often each ingredient ID appears across all templates and
 * logs the totals.
 */
using Pizza;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaOrdersConfigurationNode",
        menuName = "Configuration/Pizza/Pizza Orders Configuration Node")]
    public class PizzaOrdersConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// [field: SerializeField] serializes the compiler-generated backing fields, so the
        /// auto-properties can be edited in the Inspector while the private setters stop other code
        /// from changing them.
        /// </summary>
        [System.Serializable]
        public class RandomProductCategoryNameIconPair
        {
            [field: SerializeField]
            public string CategoryName { get; private set; }
            [field: SerializeField]
            public Sprite CategoryIcon { get; private set; }
        }

        public int ContentID => contentID;
        /// <summary>
        /// Builds a new ReadOnlyCollection wrapper on each access; the template list itself is not
        /// copied.
        /// </summary>
        public IReadOnlyList<PizzaOrderTemplate> OrdersTemplates => ordersTemplates.AsReadOnly();
        public float ScoreTimeTick => scoreTimeTick;
        [field: SerializeField]
        public List<RandomProductCategoryNameIconPair> RandomProductCategoryNameIconPairs { get; private set; }
        public Sprite UniversalDoughSprite => universalDoughSprite;
        public Sprite UniversalSauceSprite => universalSauceSprite;

        [SerializeField]
        private int contentID;
        /// <summary>
        /// 10 * 60 = 600 by default.
        /// </summary>
        [SerializeField]
        private float scoreTimeTick = 10f * 60f;
        [SerializeField]
        private List<PizzaOrderTemplate> ordersTemplates = new List<PizzaOrderTemplate>();

        [SerializeField]
        private Sprite universalDoughSprite;

        [SerializeField]
        private Sprite universalSauceSprite;

        /// <summary>
        /// Counts every occurrence of each ingredient ID across all order templates, including
        /// repeats within one template. It then logs one line per ID in ascending order, all in a
        /// single Debug.Log call. For example, templates [3, 5] and [5] produce "Product ID: 3 is
        /// used 1 times." and "Product ID: 5 is used 2 times.". With no templates, it logs an empty
        /// string.
        /// </summary>
        [ContextMenu(nameof(SortIngredientsByIDAndListFrequency))]
        public void SortIngredientsByIDAndListFrequency()
        {
            Dictionary<int, int> idToFrequencyDictionary = new Dictionary<int, int>();

            foreach (PizzaOrderTemplate orderTemplate in OrdersTemplates)
            {
                foreach (int ingredientID in orderTemplate.IngredientsIDs)
                {
                    if (idToFrequencyDictionary.ContainsKey(ingredientID))
                    {
                        idToFrequencyDictionary[ingredientID] += 1;
                        continue;
                    }

                    idToFrequencyDictionary.Add(ingredientID, 1);
                }
            }

            string messageToPrint = string.Empty;

            foreach (var item in idToFrequencyDictionary.OrderBy(i => i.Key))
            {
                messageToPrint += $"Product ID: {item.Key} is used {item.Value} times.{System.Environment.NewLine}";
            }

            Debug.Log(messageToPrint);
        }
    }
}
