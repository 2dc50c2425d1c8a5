/*
 * Builds a lookup of pizza order templates grouped by content ID from configuration nodes, and
 * serves filtered views of it. Initialize resets all state, then FetchData walks every
 * PizzaOrdersConfigurationNode, copies each node's templates and appends them under the node's
 * ContentID. Every query starts from GetAllOrders, so a template whose IsRecipeDrawable is false
 * is hidden from tier filtering and ID lookup alike. ScoreTimeTick, the category pairs and the
 * sprites are overwritten for each node, so the last node read supplies them.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;
using LanleTix;

namespace Pizza.Configuration
{
    public class PizzaOrdersConfiguration
    {
        private float scoreTimeTick;
        public float ScoreTimeTick => scoreTimeTick;
        /// <summary>
        /// Key is a node's ContentID. Nodes that share a ContentID share one list, with later
        /// templates appended to it.
        /// </summary>
        private Dictionary<int, List<PizzaOrderTemplate>> orderTemplatesByContentID = new Dictionary<int, List<PizzaOrderTemplate>>();
        
        public List<PizzaOrdersConfigurationNode.RandomProductCategoryNameIconPair> RandomProductCategoryNameIconPairs { get; private set; }
        public Sprite UniversalDoughSprite { get; private set; }
        public Sprite UniversalSauceSprite { get; private set; }
        
        #region Initialize
        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            // Resetting before the fetch means a repeated Initialize call does not append
            // templates onto an earlier load.
            orderTemplatesByContentID = new Dictionary<int, List<PizzaOrderTemplate>>();
            RandomProductCategoryNameIconPairs = new List<PizzaOrdersConfigurationNode.RandomProductCategoryNameIconPair>();
            FetchData(configurationNodesCollection);
        }
        #endregion
        
        /// <summary>
        /// Filters the drawable templates with IsAvailableAtTier and returns a new list, which is
        /// empty when nothing matches.
        /// </summary>
        public List<PizzaOrderTemplate> GetAllOrdersForTier(int playerTier)
        {
            var filteredOrders = new List<PizzaOrderTemplate>();
            foreach (var pizzaOrderData in GetAllOrders())
            {
                if (pizzaOrderData.IsAvailableAtTier(playerTier))
                    filteredOrders.Add(pizzaOrderData);
            }
            return filteredOrders;
        }

        public List<PizzaOrderTemplate> GetAllOrders()
        {
            var orders = new List<PizzaOrderTemplate>();
            foreach (var item in orderTemplatesByContentID)
            {
                // Only drawable templates pass. The order follows the dictionary's enumeration,
                // then each list's stored order.
                orders.AddRange(item.Value.Where(x => x.IsRecipeDrawable));
            }
            
            return orders;
        }

        public PizzaOrderTemplate GetOrderByID(int id)
        {
            var orders = GetAllOrders();

            // Returns null when no drawable template has this ID. With duplicate IDs, the first
            // one in GetAllOrders order wins.
            return orders.FirstOrDefault(x => x.OrderID == id);
        }
        
        /// <summary>
        /// Results keep GetAllOrders order, not the order of ids, and a repeated entry in ids does
        /// not produce a repeated result. ids.Contains is a linear scan, so the cost grows with
        /// templates times ids.
        /// </summary>
        public List<PizzaOrderTemplate> GetOrderByID(List<int> ids)
        {
            var orders = GetAllOrders();
            var result = new List<PizzaOrderTemplate>();
            
            foreach (var item in orders)
            {
                if (ids.Contains(item.OrderID))
                    result.Add(item);
            }
            
            return result;
        }
        
        private void FetchData(ConfigurationNodesCollection configurationNodesCollection)
        {
            var pizzaOrders = configurationNodesCollection.GetNodes<PizzaOrdersConfigurationNode>();
            
            foreach (var pizzaOrdersConfigurationNode in pizzaOrders)
            {
                // Each node overwrites this value, as with the pair list and sprites below, so the
                // last node's values remain.
                scoreTimeTick = pizzaOrdersConfigurationNode.ScoreTimeTick;
                var templates = CreateTemplatesCopy(pizzaOrdersConfigurationNode.OrdersTemplates);
                // TryAdd fails when the ContentID is already present, and the new copies are then
                // appended to the existing list. For example, two nodes with ContentID 3 holding 2
                // and 4 templates give one list of 6.
                if (!orderTemplatesByContentID.TryAdd(pizzaOrdersConfigurationNode.ContentID, templates))
                    orderTemplatesByContentID[pizzaOrdersConfigurationNode.ContentID].AddRange(templates);
                RandomProductCategoryNameIconPairs = pizzaOrdersConfigurationNode.RandomProductCategoryNameIconPairs;
                UniversalDoughSprite = pizzaOrdersConfigurationNode.UniversalDoughSprite;
                UniversalSauceSprite = pizzaOrdersConfigurationNode.UniversalSauceSprite;
            }
        }
        
        /// <summary>
        /// CreateCopy is called on each element, so the stored list is a new list of copies rather
        /// than the node's own list.
        /// </summary>
        private List<PizzaOrderTemplate> CreateTemplatesCopy(IReadOnlyList<PizzaOrderTemplate> inputList)
        {
            List<PizzaOrderTemplate> result = new List<PizzaOrderTemplate>();
            foreach (var elem in inputList)
                result.Add(elem.CreateCopy());
            return result;
        }
    }
}
