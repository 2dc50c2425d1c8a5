/*
 * Holds the player's custom menu selection and the recently promoted product, and decides whether
 * the tier has enough dishes for a menu. Promotion candidates are the sliced products whose slices
 * appear as ingredients in the tier's orders, limited to a configured pool. Saving goes through
 * PizzaCustomMenuItemsManagerSave.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pizza
{
    public class PizzaCustomMenuItemsManager : ISaveable
	{
		/// <summary>
		/// True when the tier's order count reaches the configured minimum, or 3 when no menu
		/// configuration exists; e.g. 4 orders against a minimum of 3 pass.
		/// </summary>
		public bool IsRecipeThresholdReached => Game.Configurations.Pizza.Orders.GetAllOrdersForTier(playerTier).Count >=
			(Game.Configurations.Pizza.CustomMenuConfiguration?.MinDishesRequiredForUnlockingMenuSelection ?? 3);
		
		public List<int> CurrentMenu { get; private set; } = new List<int>();
		public List<int> RecentlyPromotedProducts { get; private set; } = new List<int>();
		public bool IsPickingMenuFinished { get; private set; }
		
		/// <summary>
		/// Read from PizzaService on each access, so it follows changes to the tier.
		/// </summary>
		private int playerTier => Game.Services.GetService<PizzaService>().PlayerStats.GetPlayerTier();
		
		public void Initialize()
		{
			Game.SaveLoadManager.RegisterToSave(this);
		}

		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			IsPickingMenuFinished = false;
		}

		public void SetIsPickingMenuFinished(bool finished)
		{
			IsPickingMenuFinished = finished;
		}
		
		public void SetMenu(List<int> newSelectedMenu)
		{
			CurrentMenu = newSelectedMenu;
		}
		
		/// <summary>
		/// Maps order ingredient IDs to the parent ProductID of every sliced product that holds
		/// them. That list is intersected with the pool and one product is picked uniformly, since
		/// the integer Random.Range excludes its upper bound. The intersection must not be empty.
		/// RecentlyPromotedProducts is replaced, not appended to.
		/// </summary>
		public int DrawRandomPromotedProducts()
		{
			var promotionIDs = new List<int>(Game.Configurations.Pizza.CustomMenuConfiguration.AvailableRandomRewardingProductsIDs);
			// -1 entries are dropped from the pool before the intersection.
			promotionIDs.RemoveAll(x => x == -1);

			var cfg = Game.Configurations.Pizza;
			
			var currentOrders = cfg.Orders.GetAllOrdersForTier(playerTier);
			
			var ingredientsInOrders = new List<int>();
			foreach (var order in currentOrders)
			{
				foreach (var ingredient in order.IngredientsIDs)
					ingredientsInOrders.Add(ingredient);
			}
			
			var slicedProductDefinitions = cfg.SlicedProducts.ReadOnlySlicedProductsCollection;
			var productsIDsInIngredients = new List<int>();

			foreach (var productDef in slicedProductDefinitions)
			{
				foreach (var data in productDef.SlicedProductData)
				{
					if (ingredientsInOrders.Contains(data.ProductID) && !productsIDsInIngredients.Contains(productDef.ProductID))
					{
						productsIDsInIngredients.Add(productDef.ProductID);
					}
				}
			}

			productsIDsInIngredients = productsIDsInIngredients.Intersect(promotionIDs).ToList();

			var promotedProductID = productsIDsInIngredients[UnityEngine.Random.Range(0, productsIDsInIngredients.Count)];
			
			RecentlyPromotedProducts = new List<int> { promotedProductID };

			return promotedProductID;
		}
		
        /// <summary>
        /// These properties have no setters, so they stay false and 0.
        /// </summary>
        public bool SaveInDefaultSave { get; }
        public int SavePriority { get; }
        public ISavePack SaveYourself()
        {
	        return new PizzaCustomMenuItemsManagerSave().Set(this);
        }

		/// <summary>
		/// Menu recipe IDs go to the kitchen GUI's custom menu rather than into CurrentMenu;
		/// promoted products are copied into a new list.
		/// </summary>
		public void LoadData(List<int> customMenuRecipesIDs, List<int> savedRecentlyPromotedProducts)
		{
			CS.GUI.GUIKitchen.Me.PizzaCustomMenu.LoadRecipes(customMenuRecipesIDs);
			RecentlyPromotedProducts = new List<int>(savedRecentlyPromotedProducts);
		}
    }
}
