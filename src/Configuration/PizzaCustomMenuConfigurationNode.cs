/*
 * Creates an asset holding custom menu settings: minimum dish counts per prestige, the dish count
 * needed to unlock menu selection, the minimum number of promoted products, a rewards multiplier
 * and the product IDs eligible for random rewards. None of the fields has an initializer, so every
 * number starts at zero until it is set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaCustomMenuConfigurationNode",
        menuName = "Configuration/Pizza/Custom Menu Configuration Node")]
    public class PizzaCustomMenuConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Returns the serialized list itself, unlike AvailableRandomRewardingProductsIDs, which is
        /// typed as read-only.
        /// </summary>
        public List<int> MinDishesInMenuPerPrestige => minDishesInMenuPerPrestige;
        public int MinDishesRequiredForUnlockingMenuSelection => minDishesRequiredForUnlockingMenuSelection;
        public int MinAvailablePromotedProducts => minAvailablePromotedProducts;
        public float RewardsMultiplier => rewardsMultiplier;
        public IReadOnlyList<int> AvailableRandomRewardingProductsIDs => availableRandomRewardingProductsIDs;

        [SerializeField]
        private List<int> minDishesInMenuPerPrestige;

        [SerializeField]
        private int minDishesRequiredForUnlockingMenuSelection;

        [SerializeField]
        private int minAvailablePromotedProducts;

        [SerializeField]
        private float rewardsMultiplier;

        [SerializeField]
        private List<int> availableRandomRewardingProductsIDs;
    }
}
