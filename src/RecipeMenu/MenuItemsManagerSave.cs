/*
 * Save pack for MenuItemsManager. Set copies references to the manager's four lists into public
 * fields. AfterLoad pushes the loaded lists back through SetSaveData and does nothing when no
 * ClassicGameService is registered. The binary hooks opt out by returning false with no data.
 */
using System;
using System.Collections.Generic;

namespace RecipeMenu
{
	[Serializable]
	public class MenuItemsManagerSave : ISavePack
	{
		public List<int> availableRecipes = new List<int>();
		public List<int> currentSelectedMenu = new List<int>();
		public List<int> lastSelectedMenu = new List<int>();
		public List<int> recentlyPromotedProducts = new List<int>();

		public void AfterLoad()
		{
			if (Game.Services.TryGetService(out ClassicGameService classicGameService))
			{
				classicGameService.MenuService.MenuItemsManager.SetSaveData(availableRecipes, currentSelectedMenu, lastSelectedMenu, recentlyPromotedProducts);
			}
		}

		public void BeforeSave()
		{

		}

		public bool BinaryData(out int id, out byte[] data)
		{
			id = int.MinValue;
			data = null;

			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}

		public ISavePack Set(MenuItemsManager menuItemsManager)
		{
			availableRecipes = menuItemsManager.AvailableRecipes;
			currentSelectedMenu = menuItemsManager.CurrentMenu;
			lastSelectedMenu = menuItemsManager.LastNonContestMenu;
			recentlyPromotedProducts = menuItemsManager.RecentlyPromotedProducts;

			return this;
		}
	}
}
