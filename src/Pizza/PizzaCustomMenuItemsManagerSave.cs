/*
 * Serializable snapshot of the custom menu's recipe IDs and promoted products. Set copies both
 * lists from the manager, and AfterLoad passes them back to LoadData through PizzaService's custom
 * menu service.
 */
using System;
using System.Collections.Generic;

namespace Pizza
{
    [Serializable]
    public class PizzaCustomMenuItemsManagerSave : ISavePack
    {
	    public List<int> customMenuRecipesIDs = new List<int>();
	    public List<int> recentlyPromotedProducts = new List<int>();

		public void AfterLoad()
        {
			Game.Services.GetService<PizzaService>().CustomMenuService.MenuItemsManager.LoadData( customMenuRecipesIDs, recentlyPromotedProducts );
        }

        public ISavePack Set(PizzaCustomMenuItemsManager pizzaCustomMenuItemsManager)
        {
			customMenuRecipesIDs = new List<int>(pizzaCustomMenuItemsManager.CurrentMenu);
			recentlyPromotedProducts = new List<int>(pizzaCustomMenuItemsManager.RecentlyPromotedProducts);
            return this;
        }
        /// <summary>
        /// Returns false with no binary data, so only the two list fields are saved.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void BeforeSave()
        {
        }
    }
}
