/*
 * Serializable order limits and per-size slice rules. PizzaOrdersConstants holds defaults for
 * ingredient limits, concurrent orders, prestige per order and history length. It resolves a
 * PizzaSize to its PizzaSizeConstants entry, which lists the slice counts accepted for that size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaOrdersConstants
    {
        [SerializeField] private int maxNumberOfIngredientsOnPizza = 3;
        [SerializeField] private int maxNumberOfIdenticalIngredients = 2;
        [SerializeField] private int maxConcurentOrders = 5;
        /// <summary>
        /// Sizes are matched by the first entry whose size equals the requested one. A later
        /// duplicate entry for the same size is never consulted.
        /// </summary>
        [SerializeField] private List<PizzaSizeConstants> pizzaSizesData = new List<PizzaSizeConstants>();
        [SerializeField] private int prestigeForOrder = 50;
        [SerializeField] private int numberOfOrdersToShowInHistory = 15;

        public int MaxNumberOfIdenticalIngredients { get { return maxNumberOfIdenticalIngredients; } }

        public int MaxNumberOfIngredientsOnPizza
        {
            get { return maxNumberOfIngredientsOnPizza; }
        }

        public int MaxConcurentOrders
        {
            get { return maxConcurentOrders; }
        }

        public int PrestigeForOrder
        {
            get { return prestigeForOrder; }
        }

        public int NumberOfOrdersToShowInHistory
        {
            get { return numberOfOrdersToShowInHistory; }
        }

        /// <summary>
        /// Returns false both when no entry exists for the size and when the count is not in that
        /// size's list.
        /// </summary>
        public bool HasProperPizzaSliceCount(PizzaSize size, int slicesCount)
        {
            PizzaSizeConstants pizzaConfig = GetPizzaSizeConfig(size);
            
            return pizzaConfig != null && pizzaConfig.IsProperSliceCount(slicesCount);
        }

        /// <summary>
        /// Returns null when no entry matches the size.
        /// </summary>
        public PizzaSizeConstants GetPizzaSizeConfig(PizzaSize size)
        {
            return pizzaSizesData.FirstOrDefault(pizzaData => pizzaData.IsOfSize(size));
        }
    }

    [Serializable]
    public class PizzaSizeConstants
    {
        [SerializeField] private PizzaSize pizzaSize;
        [SerializeField] private List<int> possibleSlicesCount = new List<int>();

        /// <summary>
        /// Wraps the list in a read-only view, so callers cannot modify the stored counts through
        /// it.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> PossibleSlicesCount
        {
            get { return possibleSlicesCount.AsReadOnly(); }
        }

        public bool IsProperSliceCount(int sliceCount)
        {
            return possibleSlicesCount.Contains(sliceCount);
        }

        public bool IsOfSize(PizzaSize size)
        {
            return size == pizzaSize;
        }
    }
}
