/*
 * Maps order IDs and ingredient categories to achievement IDs. The lookup lists and the constants
 * are filled by the configuration property initializer from a PizzaAchievementsConfigurationNode,
 * not by this class's own code. Each lookup scans its list in order and takes the first matching
 * entry.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    [PropertyInitializeDefaultType(typeof(PizzaAchievementsConfigurationNode))]
    public class PizzaAchievementsConfiguration
    {   
        [PropertyInitialize(CustomPropertyName = "Constants")]
        public PizzaAchievementConstants PizzaAchievementConstants { get; private set; }
        [PropertyInitialize]
        private List<PizzaAchievementData> OrdersAchievements { get; set; }
        [PropertyInitialize]
        private List<PizzaIngredientCategoryAchievementData> ProductCategoryAchievements { get; set; }

        /// <summary>
        /// Returns the first entry whose Data collection contains orderID. When nothing matches it
        /// returns false and sets achievementID to string.Empty, so the out value is always
        /// assigned.
        /// </summary>
        public bool TryGetOrderAchievement(int orderID, out string achievementID)
        {
            achievementID = string.Empty;
            PizzaAchievementData achievementData = OrdersAchievements.Find(storedData => storedData.Data.Contains(orderID));
            if (achievementData != null)
            {
                achievementID = achievementData.AchievementID;
                return true;
            }
            return false;
        }

        public bool TryGetProductCategoryAchievement(string category, out string achievementID)
        {
            achievementID = string.Empty;
            // Category matching uses plain string equality, so it is case-sensitive and ordinal.
            PizzaIngredientCategoryAchievementData achievementData = ProductCategoryAchievements.Find(storedData => storedData.Data == category);
            if (achievementData != null)
            {
                achievementID = achievementData.AchievementID;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a category-to-achievement map. The ContainsKey guard keeps the first entry for a
        /// repeated category and skips the later ones. Without the guard, Dictionary.Add would
        /// throw on the duplicate key.
        /// </summary>
        public Dictionary<string, string> GetProductCategoriesAchievements()
        {
            var productCategoriesAchievements = new Dictionary<string, string>();
            foreach (var productCategoryAchievement in ProductCategoryAchievements)
            {
                if (!productCategoriesAchievements.ContainsKey(productCategoryAchievement.Data))
                {
                    productCategoriesAchievements.Add(productCategoryAchievement.Data, productCategoryAchievement.AchievementID);
                }
            }
            return productCategoriesAchievements;
        }
    }
}
