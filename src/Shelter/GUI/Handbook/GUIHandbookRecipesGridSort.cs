/*
 * Comparison functions for List.Sort over grid entries, chosen by the grid's sort type. In each
 * one, null or locked entries are pushed after unlocked ones. Unlocked entries are ordered either
 * by their index in the factions service's unlock order or by translated name.
 */
using System.Collections.Generic;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public static class GUIHandbookRecipesGridSort
	{
		/// <summary>
		/// This is read from the factions service on every access, so each comparison uses the
		/// current unlock order.
		/// </summary>
		private static IReadOnlyList<Recipe> DateOrderedRecipes => Game.CurrentShelterGameService.FactionsService.RecipesInUnlockOrder;
		
		public static int DateHighestToLowestSort(GUIHandbookRecipesGridElementData first, GUIHandbookRecipesGridElementData second)
		{
			if (first == null || first.IsUnlocked == false)
			{
				return 1;
			}

			if (second == null || second.IsUnlocked == false)
			{
				return -1;
			}
			
			int firstIndex = DateOrderedRecipes.IndexOf(first.Recipe);
			int secondIndex = DateOrderedRecipes.IndexOf(second.Recipe);
			
			// Descending by unlock index, so the latest unlocked recipe comes first.
			// DateLowestToHighest reverses this.
			return secondIndex.CompareTo(firstIndex);
		}

		public static int DateLowestToHighestSort(GUIHandbookRecipesGridElementData first, GUIHandbookRecipesGridElementData second)
		{
			if (first == null || first.IsUnlocked == false)
			{
				return 1;
			}

			if (second == null || second.IsUnlocked == false)
			{
				return -1;
			}
			
			int firstIndex = DateOrderedRecipes.IndexOf(first.Recipe);
			int secondIndex = DateOrderedRecipes.IndexOf(second.Recipe);
			
			// Example: unlock indices 2 and 5 return -1, so the recipe unlocked earlier comes
			// first.
			return firstIndex.CompareTo(secondIndex);
		}
		
		public static int NameAscendingSort(GUIHandbookRecipesGridElementData first, GUIHandbookRecipesGridElementData second)
		{
			if (first == null || first.IsUnlocked == false)
			{
				return 1;
			}

			if (second == null || second.IsUnlocked == false)
			{
				return -1;
			}
			
			// Names are already lowercased in the data, so letter case does not affect the order.
			return first.TranslatedName.CompareTo(second.TranslatedName);
		}

		public static int NameDescendingSort(GUIHandbookRecipesGridElementData first, GUIHandbookRecipesGridElementData second)
		{
			if (first == null || first.IsUnlocked == false)
			{
				return 1;
			}

			if (second == null || second.IsUnlocked == false)
			{
				return -1;
			}
			
			return second.TranslatedName.CompareTo(first.TranslatedName);
		}
	}
}
