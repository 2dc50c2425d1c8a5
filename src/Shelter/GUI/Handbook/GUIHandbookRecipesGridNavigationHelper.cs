/*
 * Builds explicit controller navigation for the grid widgets from their place in the flat active
 * list, read as rows of columnCount cells. Up and down move by a whole row, and left and right
 * move by one index. A target that is missing or locked becomes null, so focus never lands on a
 * locked cell. The first row links up to the first of the controls above the grid, which
 * SetupUpSelectablesNavigation links back down.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesGridNavigationHelper
	{
		public static void SetupGridElementsNavigation(List<GUIHandbookRecipesGridElement> elements, 
			int columnCount, List<Selectable> upSelectables)
		{
			for (int i = 0; i < elements.Count; i++)
			{
				elements[i].Selectable.navigation = new Navigation()
					{
						mode = Navigation.Mode.Explicit, 
						selectOnUp = GetUpSelectable(elements, i, columnCount, upSelectables),
						selectOnRight = GetRightSelectable(elements, i),
						selectOnDown = GetDownSelectable(elements, i, columnCount),
						selectOnLeft = GetLeftSelectable(elements, i),
					};
			}
		}

		public static void SetupUpSelectablesNavigation(List<Selectable> upSelectables, Selectable downSelectable)
		{
			foreach (Selectable upSelectable in upSelectables)
			{
				Navigation navigation = upSelectable.navigation;
				// Navigation is a struct, so it is copied, changed and assigned back.
				navigation.selectOnDown = downSelectable;
				upSelectable.navigation = navigation;
			}
		}
		
		private static Selectable GetUpSelectable(List<GUIHandbookRecipesGridElement> elements, int elementIndex, int columnCount, List<Selectable> upSelectables)
		{
			// Example with 4 columns: indices 0 to 3 go up to upSelectables[0], and index 6 goes
			// up to index 2.
			if (elementIndex < columnCount && upSelectables.Count > 0)
			{
				return upSelectables[0];
			}
			
			int testedIndex = elementIndex - columnCount;
			GUIHandbookRecipesGridElement gridElement = testedIndex >= 0 && testedIndex < elements.Count ? elements[testedIndex] : null;
			
			if (gridElement == null || gridElement.IsUnlocked == false)
			{
				return null;
			}
			
			return gridElement.Selectable;
		}

		private static Selectable GetRightSelectable(List<GUIHandbookRecipesGridElement> elements, int elementIndex)
		{
			// The last element wraps to index 0.
			int testedIndex = (elementIndex + 1) % elements.Count;
			GUIHandbookRecipesGridElement gridElement = testedIndex >= 0 && testedIndex < elements.Count ? elements[testedIndex] : null;
			
			if (gridElement == null || gridElement.IsUnlocked == false)
			{
				return null;
			}
			
			return gridElement.Selectable;
		}

		private static Selectable GetDownSelectable(List<GUIHandbookRecipesGridElement> elements, int elementIndex, int columnCount)
		{
			int testedIndex = elementIndex + columnCount;
			GUIHandbookRecipesGridElement gridElement = testedIndex >= 0 && testedIndex < elements.Count ? elements[testedIndex] : null;
			
			if (gridElement == null || gridElement.IsUnlocked == false)
			{
				return null;
			}
			
			return gridElement.Selectable;
		}

		private static Selectable GetLeftSelectable(List<GUIHandbookRecipesGridElement> elements, int elementIndex)
		{
			// For index 0, the C# remainder gives -1, which fails the range check, so the first
			// element gets no left neighbour.
			int testedIndex = (elementIndex - 1) % elements.Count;
			GUIHandbookRecipesGridElement gridElement = testedIndex >= 0 && testedIndex < elements.Count ? elements[testedIndex] : null;
			
			if (gridElement == null || gridElement.IsUnlocked == false)
			{
				return null;
			}
			
			return gridElement.Selectable;
		}
	}
}
