/*
 * Holds the settings for the pizza custom menu. Every property has a private setter and is marked
 * PropertyInitialize, with PizzaCustomMenuConfigurationNode named as the default type.
 * MinDishesInMenu derives the current minimum from the per-prestige list.
 */
namespace Configuration
{
    using System.Collections.Generic;
    using System.Linq;
    using Pizza;
    using Shelter;

    /// <summary>
    /// Contains properties for the pizza recipe custom menu design.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(PizzaCustomMenuConfigurationNode))]
    public class PizzaCustomMenuConfiguration
    {
        [PropertyInitialize]
        public List<int> MinDishesInMenuPerPrestige
        {
            get;
            private set;
        }

        [PropertyInitialize]
        public int MinDishesRequiredForUnlockingMenuSelection
        {
            get;
            private set;
        }

        [PropertyInitialize]
        public int MinAvailablePromotedProducts
        {
            get;
            private set;
        }

        [PropertyInitialize]
        public float RewardsMultiplier
        {
            get;
            private set;
        }

        [PropertyInitialize]
        public IReadOnlyList<int> AvailableRandomRewardingProductsIDs
        {
            get;
            private set;
        }

        //// ACCESSORS
        public int MinDishesInMenu
        {
            // With a PizzaService, a negative prestige level uses the first entry (0 if the list
            // is empty), and any other level indexes the list directly, so level 2 reads entry 2.
            // The list needs an entry for every reachable level. Without the service, the last
            // entry is used.
            get
            {
                if(Game.Services.TryGetService(out PizzaService pizzaService) == true)
                {
                    if(pizzaService.PlayerStats.PrestigeLevel < 0)
                    {
                        return this.MinDishesInMenuPerPrestige.FirstOrDefault();
                    }
                    else
                    {
                        return this.MinDishesInMenuPerPrestige[pizzaService.PlayerStats.PrestigeLevel];
                    }
                }
                else
                {
                    return this.MinDishesInMenuPerPrestige.Last();
                }
            }
        }
    }
}
