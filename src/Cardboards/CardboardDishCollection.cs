/*
 * Keeps one recipe list per meal and sorts each list so that higher UnlockFame comes first. Set
 * replaces a list with a copy of the input. The Add methods append recipes not already present and
 * then re-sort. The GetRandom methods return a random recipe whose UnlockFame equals the requested
 * level, or null if none does. The lists start as null, so each one must be Set before Add or
 * GetRandom is called on it.
 */
using System;

namespace Cardboards
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CardboardDishCollection
	{
		public List<Recipe> AvailableBreakfastRecipes { get; private set; }
		public List<Recipe> AvailableDinnerRecipes { get; private set; }
		public List<Recipe> AvailableSupperRecipes { get; private set; }

		public void SetAvailableBreakfastRecipes(List<Recipe> recipes)
		{
			// Copying means that later adds or removes on the caller's list do not change this
			// collection.
			AvailableBreakfastRecipes = new List<Recipe>(recipes);
			AvailableBreakfastRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableBreakfastRecipe(Recipe recipe)
		{
			// Contains uses the recipe's equality check, so a recipe that is already present is
			// not added again. The list is still re-sorted.
			if (!AvailableBreakfastRecipes.Contains(recipe))
			{
				AvailableBreakfastRecipes.Add(recipe);
			}

			AvailableBreakfastRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableBreakfastRecipes(List<Recipe> recipes)
		{
			foreach (var recipe in recipes)
			{
				if (!AvailableBreakfastRecipes.Contains(recipe))
				{
					AvailableBreakfastRecipes.Add(recipe);
				}
			}

			AvailableBreakfastRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void SetAvailableDinnerRecipes(List<Recipe> recipes)
		{
			AvailableDinnerRecipes = new List<Recipe>(recipes);
			AvailableDinnerRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableDinnerRecipe(Recipe recipe)
		{
			if (!AvailableDinnerRecipes.Contains(recipe))
			{
				AvailableDinnerRecipes.Add(recipe);
			}

			AvailableDinnerRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableDinnerRecipes(List<Recipe> recipes)
		{
			foreach (var recipe in recipes)
			{
				if (!AvailableDinnerRecipes.Contains(recipe))
				{
					AvailableDinnerRecipes.Add(recipe);
				}
			}

			AvailableDinnerRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void SetAvailableSupperRecipes(List<Recipe> recipes)
		{
			AvailableSupperRecipes = new List<Recipe>(recipes);
			AvailableSupperRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableSupperRecipe(Recipe recipe)
		{
			if (!AvailableSupperRecipes.Contains(recipe))
			{
				AvailableSupperRecipes.Add(recipe);
			}

			AvailableSupperRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public void AddAvailableSupperRecipes(List<Recipe> recipes)
		{
			foreach (var recipe in recipes)
			{
				if (!AvailableSupperRecipes.Contains(recipe))
				{
					AvailableSupperRecipes.Add(recipe);
				}
			}

			AvailableSupperRecipes.Sort(RecipeFameBasedDescendingComparer);
		}

		public Recipe GetRandomBreakfastRecipeAtFameLevel(int fameLevel)
		{
			return GetRandomRecipeAtFameLevel(AvailableBreakfastRecipes, fameLevel);
		}

		public Recipe GetRandomDinnerRecipeAtFameLevel(int fameLevel)
		{
			return GetRandomRecipeAtFameLevel(AvailableDinnerRecipes, fameLevel);
		}

		public Recipe GetRandomSupperRecipeAtFameLevel(int fameLevel)
		{
			return GetRandomRecipeAtFameLevel(AvailableSupperRecipes, fameLevel);
		}
		
		/// <summary>
		/// This relies on the descending sort keeping all recipes of one fame level next to each
		/// other. startIndex is the first match, and endIndex counts forward from it once per
		/// match. For UnlockFame [5,3,3,3,1] and level 3, startIndex is 1 and endIndex becomes 1,
		/// 2, then 3.
		/// </summary>
		private Recipe GetRandomRecipeAtFameLevel (List<Recipe> recipes,int fameLevel) {
			if (recipes.Count == 0)
			{
				return null;
			}

			int startIndex = -1;
			int endIndex = -1;
			
			for (int i = 0; i < recipes.Count; i++)
			{
				if (recipes[i].UnlockFame == fameLevel)
				{
					startIndex = startIndex == -1 ? i : startIndex;
					endIndex = endIndex == -1 ? i : endIndex + 1;
				}
			}

			if (startIndex == -1)
			{
				return null;
			}

			// The int overload of Random.Range excludes its upper bound, hence the +1. With start
			// 1 and end 3, it returns index 1, 2 or 3.
			var randomIndex = UnityEngine.Random.Range(startIndex, endIndex + 1);

			return recipes[randomIndex];
		}

		/// <summary>
		/// Sorts by fame in descending order: for first 2 and second 5, 5.CompareTo(2) is 1, so
		/// first goes after second. A null first argument is ordered before the other argument.
		/// </summary>
		private int RecipeFameBasedDescendingComparer(Recipe first, Recipe second)
		{
			if (first == null)
			{
				return -1;
			}

			if (second == null)
			{
				return 1;
			}

			return second.UnlockFame.CompareTo(first.UnlockFame);
		}
	}
}
