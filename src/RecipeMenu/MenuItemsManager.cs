/*
 * Tracks the recipes the player may put on the menu, the current and last non-contest menus, and
 * the recently promoted products, and hands them to the save system. An empty AvailableRecipes
 * list is treated as an older save and is rebuilt from the recipes manager's known and upgraded
 * recipes. DrawRandomPromotedProducts picks three promoted products, avoids the previous draw, and
 * tries to guarantee a minimum number of already unlocked ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.Assertions;
using LanleTix;
using Random = System.Random;

namespace RecipeMenu
{
	public class MenuItemsManager : ISaveable
	{
		public List<int> AvailableRecipes { get; private set; } = new List<int>();
		public List<int> CurrentMenu { get; private set; } = new List<int>();
		public List<int> LastNonContestMenu { get; private set; } = new List<int>();
		public List<int> RecentlyPromotedProducts { get; private set; } = new List<int>();

		public event Action OldSaveIntegrated;

		public bool IsRecipeThresholdReached
		{
			get
			{
				if (AvailableRecipes.Count == 0)
				{
					// While the list stays empty, the rebuild and the event repeat on every read.
					OldSavesRecipesListSupport();
					OldSaveIntegrated?.Invoke();
				}

				// Falls back to 5 when no menu selection settings exist, so 4 available recipes
				// with no settings do not reach the threshold.
				return AvailableRecipes.Count >= (Game.Configurations.MenuSelectionSettings?.MinDishesRequiredForUnlockingMenuSelection ?? 5);
			}
		}

		public bool IsPickingMenuFinished { get; private set; }

		#region Save

		public void Initialize()
		{
			Game.SaveLoadManager.RegisterToSave(this);

			if (TemporalSingleton<RecipesManager>.Me != null)
			{
				TemporalSingleton<RecipesManager>.Me.RecipeUnlocked += HandleRecipeUnlocked;
			}
		}

		public void DayStarted(Action onDayStarted)
		{
			onDayStarted();
		}


		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);

			if (TemporalSingleton<RecipesManager>.Me != null)
			{
				TemporalSingleton<RecipesManager>.Me.RecipeUnlocked -= HandleRecipeUnlocked;
			}

			IsPickingMenuFinished = false;
		}

		/// <summary>
		/// Manages users that havent updated to the required game version. Will generate available recipes list based on previous
		/// system.
		/// </summary>
		public void OldSavesRecipesListSupport()
		{
			if (TemporalSingleton<RecipesManager>.Me != null)
			{
				// The list is replaced rather than cleared, so a list already handed to a save
				// pack is left unchanged.
				AvailableRecipes = new List<int>();

				foreach (Recipe item in TemporalSingleton<RecipesManager>.Me.knownRecipes)
				{
					AvailableRecipes.Add(item.ID);
				}

				foreach (Recipe item in TemporalSingleton<RecipesManager>.Me.upgradedRecipes)
				{
					AvailableRecipes.Add(item.ID);
				}
			}
		}

		#endregion

		public void TriggerPickingMenuFinished(bool finished)
		{
			IsPickingMenuFinished = finished;
		}

		public void SetMenu(List<int> newSelectedMenu, bool isContestMenu = false)
		{
			// Keeps the caller's list itself, so later changes the caller makes show up here.
			CurrentMenu = newSelectedMenu;

			if (!isContestMenu)
			{
				LastNonContestMenu = newSelectedMenu;
			}
		}

		public List<int> DrawRandomPromotedProducts(int minimumMatchingProducts)
		{
			List<int> shuffledList = new List<int>(Game.Configurations.MenuSelectionSettings.AvailableRandomRewardingProductsIDs);
			shuffledList.RemoveAll(x => x == -1);
			List<int> currentlyUnlockedList = new List<int>(TemporalSingleton<ProductsManager>.Me.GetAvailableProductsIDs());

			// Products from the previous draw are excluded so that consecutive draws do not repeat
			// them.
			foreach (int promotedProduct in RecentlyPromotedProducts)
			{
				shuffledList.Remove(promotedProduct);
				currentlyUnlockedList.Remove(promotedProduct);
			}

			Random rnd = new Random();
			shuffledList = shuffledList.OrderBy(a => rnd.Next()).ToList();

			List<int> matchingList = currentlyUnlockedList.Intersect(shuffledList).ToList();

			List<int> newList = new List<int>();
			int lastListCount = shuffledList.Count;

			// The last three shuffled entries become the initial picks.
			for (int i = lastListCount - 1; i >= lastListCount - 3; i--)
			{
				newList.Add(shuffledList[i]);
			}

			int matchingProducts = 0;
			List<int> indexesAlreadyChecked = new List<int>();

			foreach (int newItem in newList)
			{
				if (matchingList.Contains(newItem))
				{
					matchingProducts++;
					indexesAlreadyChecked.Add(newList.IndexOf(newItem));
				}
			}

			// If there are too few unlocked candidates or too few picks to reach the minimum, the
			// draw is returned as it is.
			if (matchingList.Count < minimumMatchingProducts || newList.Count < minimumMatchingProducts)
			{
				RecentlyPromotedProducts = newList;
				return newList;
			}

			// Puts random unlocked candidates that are not already picked into random unmatched
			// slots until the minimum is met. Example: minimum 2, picks [7, 12, 30], with 12 and
			// 44 unlocked, gives one match at slot 1, so slot 0 or 2 gets 44.
			while (matchingProducts < minimumMatchingProducts)
			{
				int rndIndexToReplace = UnityEngine.Random.Range(0, newList.Count);
				int rndMatchingsPosition = UnityEngine.Random.Range(0, matchingList.Count);

				if (!indexesAlreadyChecked.Contains(rndIndexToReplace) && !newList.Contains(matchingList[rndMatchingsPosition]))
				{
					newList[rndIndexToReplace] = matchingList[rndMatchingsPosition];
					indexesAlreadyChecked.Add(rndIndexToReplace);
					matchingProducts++;
				}
			}

			RecentlyPromotedProducts = newList;
			return newList;
		}

		private void HandleRecipeUnlocked(int recipeID)
		{
			if (AvailableRecipes.Count == 0) // First time checked, means we need to initialize the list
			{
				OldSavesRecipesListSupport();
			}

			if (!AvailableRecipes.Contains(recipeID))
			{
				AvailableRecipes.Add(recipeID);
			}
		}

		#region Save

		/// <summary>
		/// Called from MenuItemsManagerSave.AfterLoad; the loaded lists are kept by reference.
		/// </summary>
		public void SetSaveData(List<int> availableRecipes, List<int> currentSelectedMenu, List<int> lastSelectedMenu, List<int> recentlyPromotedProducts)
		{
			AvailableRecipes = availableRecipes;
			CurrentMenu = currentSelectedMenu;
			LastNonContestMenu = lastSelectedMenu;
			RecentlyPromotedProducts = recentlyPromotedProducts;
		}

		public bool SaveInDefaultSave { get; }
		public int SavePriority { get; }

		public ISavePack SaveYourself()
		{
			return new MenuItemsManagerSave().Set(this);
		}

		#endregion
	}
}
