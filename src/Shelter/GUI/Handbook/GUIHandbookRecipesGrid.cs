/*
 * Drives the handbook's recipe grid, which is split into a left and a right grid that share one
 * vertical scroll. Initialize waits for the game service, builds a pool of widgets that alternate
 * between the two spawn parents, and creates one data entry per recipe. SpawnRecipes then syncs
 * the entries with the known and locked recipes, sorts, filters, lays them out and wires
 * navigation. Sorting and filtering act on the data list, and DisplayData deals the visible
 * entries onto pooled widgets in row order. HandleUpdate has to be called every frame to drive
 * scrolling, element input and scroll syncing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesGrid : MonoBehaviour
	{
		[SerializeField] private GUIHandbookRecipesGridElement recipeGridElementTemplate;

		[SerializeField] private GridLayoutGroup leftSideGrid;
		[SerializeField] private GridLayoutGroup rightSideGrid;
		
		[SerializeField] private RectTransform leftSideContentRectTransform;
		[SerializeField] private ScrollRect rightSideScrollRect;
		
		[SerializeField] private RectTransform leftSideGridSpawnParent;
		[SerializeField] private RectTransform rightSideGridSpawnParent;
		
		[SerializeField] private GUIJoystickScrollViewUpdater gridJoystickScrollUpdater;
		[SerializeField] private float scrollSpeed = 10f;
        [SerializeField] private List<Selectable> upSelectables = new List<Selectable>();

        /// <summary>
        /// Widgets that currently show an entry, in display order; navigation and
        /// FirstGridElementGameObject depend on this order.
        /// </summary>
        private List<GUIHandbookRecipesGridElement> activeElements = new List<GUIHandbookRecipesGridElement>();
		/// <summary>
		/// Widgets not bound to a visible entry. A widget keeps the side parent it was spawned
		/// under, so anything taken from here must match the requested parent.
		/// </summary>
		private List<GUIHandbookRecipesGridElement> pooledElements = new List<GUIHandbookRecipesGridElement>();
		
		/// <summary>
		/// One entry per recipe, kept in sort order; this order decides the order on screen.
		/// </summary>
		private	List<GUIHandbookRecipesGridElementData> elementsData = new List<GUIHandbookRecipesGridElementData>();
		private string currentSearchValue = string.Empty;
		
		private bool scrollEnabled = true;

		private Selectable lastHoveredScrollRect;
		/// <summary>
		/// Sensitivity of the right scroll rect, captured in Initialize and restored when scrolling
		/// is re-enabled; it stays 0 until Initialize runs.
		/// </summary>
		private float cachedScrollSensitivity;

		public event Action<Recipe> RecipeDetailsRequested;

		public GenericGridContentSortType CurrentSortType { get; private set; }

		public void Initialize()
		{
			Game.Coroutines.StartCoroutine(InitRoutine());
			
			Localization.OnLanguageChange += HandleOnLanguageChange;
			if (rightSideScrollRect != null)
			{
				cachedScrollSensitivity = rightSideScrollRect.scrollSensitivity;
			}
		}

		private IEnumerator InitRoutine()
		{
			// Entries query the factions service, so the pool and data are built only once the
			// game service reports it is initialized.
			while (!Game.CurrentShelterGameService.Initialized)
			{
				yield return null;
			}
			
			// The pool holds the recipe count plus two, split alternately between the sides: for
			// example, 10 recipes give 12 widgets, 6 per side. GetGridElement spawns more if a
			// side runs out.
			int maxElementsOnScreen = LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes.Count + 2;
			
			for (int i = 0; i < maxElementsOnScreen; i++)
			{
				RectTransform parent = i % 2 == 0 ? leftSideGridSpawnParent : rightSideGridSpawnParent;
				pooledElements.Add(SpawnGridElement(parent));
			}
			
			SyncRecipeData(LanleTix.TemporalSingleton<RecipesManager>.Me.Recipes);
		}

		public void HandleUpdate()
		{
			if (Game.Input.JoystickControl)
			{
				// In joystick mode the active widgets go to the scroll updater, and pointer scroll
				// input is not read.
				gridJoystickScrollUpdater.Update(activeElements.Select(x => x.gameObject));
			}
			else if (scrollEnabled)
			{
				FakeCanvasPointer.ControlVerticalScroll(rightSideScrollRect.verticalScrollbar, scrollSpeed, true, true);
			}
			
			foreach (GUIHandbookRecipesGridElement gridElement in activeElements)
			{
				gridElement.HandleUpdate();
			}
			
			// This runs after the element updates, so the left content follows any scroll applied
			// this frame.
			SynchronizeScrollRects();
		}

		private void OnDestroy()
		{
			Localization.OnLanguageChange -= HandleOnLanguageChange;
		}

		/// <summary>
		/// Existing entries (matched by == on Recipe) are refreshed in place, which re-reads unlock
		/// state, and missing ones are added. Entries whose recipe is no longer in the list are
		/// then removed, iterating backwards so RemoveAt does not shift unvisited indices.
		/// </summary>
		private void SyncRecipeData(List<Recipe> recipes)
		{
			for (int i = 0; i < recipes.Count; i++)
			{
				GUIHandbookRecipesGridElementData existingData = elementsData.Find(x => x.Recipe == recipes[i]);
				if (existingData != null)
				{
					existingData.RefreshData();
				}
				else
				{
					elementsData.Add(new GUIHandbookRecipesGridElementData(recipes[i]));
				}
			}
			
			for (int i = elementsData.Count - 1; i >= 0; i--)
			{
				if (!recipes.Contains(elementsData[i].Recipe))
				{
					elementsData.RemoveAt(i);
				}
			}
		}
		
		public void SpawnRecipes()
		{
			var total = new List<Recipe>();
			// Known recipes are listed before locked ones, but the final order still comes from
			// SortContent.
			total.AddRange(LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes);
			total.AddRange(LanleTix.TemporalSingleton<RecipesManager>.Me.lockedRecipes);
			
			SpawnRecipes(total);
			
			// Gives the right spawn parent the same size as the left one once the recipes are laid
			// out.
			CopyLeftGridSetupToRight();
		}

		public GameObject FirstGridElementGameObject()
		{
			if (activeElements.Count > 0)
			{
				return activeElements[0].gameObject;
			}

			return null;	
		}
		
		public GUIHandbookRecipesGridElement FindGridElement(Recipe recipe)
		{
			return activeElements.Find((x) => x.Recipe == recipe);
		}
		
		public void ApplySortType(GenericGridContentSortType sortType)
		{
			CurrentSortType = sortType;
			
			// A sort changes only the order; each entry keeps its current filter flag.
			SortContent();
			DisplayData();
			
			SetupNavigation();
		}
		
		public void ApplySearch(string searchValue)
		{
			// A search only flips HiddenByFilter and keeps the sort order, so the grid reflects
			// both the last sort and this search.
			this.currentSearchValue = searchValue;
			
			FilterContent();
			DisplayData();
			
			SetupNavigation();
		}
		
		public void SetScrollEnabled(bool scrollEnabled)
		{
			this.scrollEnabled = scrollEnabled;
			
			if (rightSideScrollRect != null)
			{
				if (this.scrollEnabled)
				{
					rightSideScrollRect.scrollSensitivity = cachedScrollSensitivity;
				}
				else
				{
					// Zero sensitivity stops wheel scrolling, and vertical = false below stops
					// dragging.
					rightSideScrollRect.scrollSensitivity = 0;
				}
				
				rightSideScrollRect.vertical = this.scrollEnabled;

				if (rightSideScrollRect.verticalScrollbar != null)
				{
					rightSideScrollRect.verticalScrollbar.interactable = scrollEnabled;
				}
			}
		}

		public void DeselectAll()
		{
			activeElements.ForEach(x => x.SetSelected(false));
		}

		private void HandleOnLanguageChange(string language)
		{
			foreach (GUIHandbookRecipesGridElementData gridElementData in elementsData)
			{
				gridElementData.HandleOnLanguageChange(language);
			}
		}

		private void SpawnRecipes(List<Recipe> recipes)
		{
			// The order matters: data must be synced before sorting and filtering, and DisplayData
			// must fill activeElements before SetupNavigation reads it.
			SyncRecipeData(recipes);
			
			SortContent();
			FilterContent();
			
			DisplayData();
			
			SetupNavigation();
		}
		
		private GUIHandbookRecipesGridElement SpawnGridElement(RectTransform parent)
		{
			GUIHandbookRecipesGridElement gridElement = Instantiate(recipeGridElementTemplate, parent);
			// Every widget, pooled or active, stays subscribed for its whole life; the handler
			// forwards the widget's recipe through RecipeDetailsRequested.
			gridElement.DetailsClicked += HandleOnRecipeDetailsClicked;
			
			return gridElement;
		}

		private void DisplayData()
		{
			// Every widget is returned to the pool, then visible entries are dealt out row by row,
			// each row holding the left grid's constraintCount cells followed by the right grid's.
			// Example with 2 columns per side (4 per row): visible index 5 is row 1, column 1, so
			// it goes left at sibling 1*2+1 = 3. Visible index 6 is column 2, so it goes right at
			// 1*2+2-2 = 2.
			var leftSideElementCount = leftSideGrid.constraintCount;
			var rightSideElementCount = rightSideGrid.constraintCount;
			var columnsPerRow = leftSideElementCount + rightSideElementCount;
			
			pooledElements.AddRange(activeElements);
			activeElements.Clear();
			var validElementIndex = 0;
			
			for (int i = 0; i < elementsData.Count; i++)
			{
				GUIHandbookRecipesGridElementData gridElementData = elementsData[i];
				if (gridElementData.HiddenByFilter)
				{
					// The entry's previous widget is faded out here, but it may still be reused
					// further down for another entry.
					if (gridElementData.Owner)
					{
						gridElementData.Owner.Hide();
					}
					continue;
				}
				
				GUIHandbookRecipesGridElement recipeGridElement = null;
				
				int elementSiblingIndex = 0;
				int rowNumber = validElementIndex / columnsPerRow;
				
				if (validElementIndex % columnsPerRow < leftSideElementCount)
				{
					elementSiblingIndex = (rowNumber * leftSideGrid.constraintCount + validElementIndex % columnsPerRow);
					recipeGridElement = GetGridElement(leftSideGridSpawnParent, gridElementData);
				}
				else
				{
					elementSiblingIndex = (rowNumber * rightSideGrid.constraintCount + validElementIndex % columnsPerRow - leftSideGrid.constraintCount);
					recipeGridElement = GetGridElement(rightSideGridSpawnParent, gridElementData);
				}

				recipeGridElement.transform.SetSiblingIndex(elementSiblingIndex);
				recipeGridElement.transform.localRotation = Quaternion.identity;
				recipeGridElement.Show();

				validElementIndex++;
			}
			
			// Widgets left in the pool are only faded through alpha and are not deactivated.
			pooledElements.ForEach(x => x.Hide());   
		}

		/// <summary>
		/// Takes the most recently pooled widget under the requested parent. If the entry was bound
		/// to a different widget, that widget is unbound first, so an entry never has two owners.
		/// When the side has no free widget, a new one is spawned there. The widget is then bound
		/// and appended to activeElements.
		/// </summary>
		private GUIHandbookRecipesGridElement GetGridElement(RectTransform contentParent, GUIHandbookRecipesGridElementData data)
		{
			GUIHandbookRecipesGridElement gridElement = null;
			for (int i = pooledElements.Count - 1; i >= 0; i--)
			{
				if (pooledElements[i].transform.parent == contentParent)
				{
					if (data.Owner != null && data.Owner != pooledElements[i])
					{
						data.Owner.SetData(null);
					}
					
					gridElement = pooledElements[i];
					
					pooledElements.RemoveAt(i);
					
					break;
				}
			}

			if (gridElement == null)
			{
				gridElement = SpawnGridElement(contentParent);
			}
			
			gridElement.SetData(data);
			
			activeElements.Add(gridElement);
			return gridElement;
		}
		
		private void CopyLeftGridSetupToRight()
		{
			rightSideGridSpawnParent.sizeDelta = leftSideGridSpawnParent.sizeDelta;
		}

		private void SynchronizeScrollRects()
		{
			// The user scrolls the right scroll rect. Its content takes the left content's size,
			// and the left content copies its position, so both sides scroll as one.
			rightSideScrollRect.content.sizeDelta = leftSideContentRectTransform.sizeDelta;
			leftSideContentRectTransform.anchoredPosition = rightSideScrollRect.content.anchoredPosition;
		}

		private void SortContent()
		{
			switch (CurrentSortType)
			{
				case GenericGridContentSortType.DateNewest:
					elementsData.Sort(GUIHandbookRecipesGridSort.DateHighestToLowestSort);
					break;
				case GenericGridContentSortType.DateOldest:
					elementsData.Sort(GUIHandbookRecipesGridSort.DateLowestToHighestSort);
					break;
				case GenericGridContentSortType.NameAscending:
					elementsData.Sort(GUIHandbookRecipesGridSort.NameAscendingSort);
					break;
				case GenericGridContentSortType.NameDescending:
					elementsData.Sort(GUIHandbookRecipesGridSort.NameDescendingSort);
					break;
			}
		}
		
		private void FilterContent()
		{
			// The search text is split on spaces, blank pieces are dropped and the rest lowercased
			// to match the lowercased texts in the data. Example: "  Iron  soup" gives the keys
			// "iron" and "soup".
			List<string> searchKeys = new List<string>(currentSearchValue.Split(' '));
			for (int i = 0; i < searchKeys.Count; i++)
			{
				if (string.IsNullOrWhiteSpace(searchKeys[i]))
				{
					searchKeys.RemoveAt(i);
					// Steps back so the item shifted into this slot is also checked.
					i--;
				}
				else
				{
					searchKeys[i] = searchKeys[i].ToLowerInvariant();
				}
			}

			foreach (GUIHandbookRecipesGridElementData gridElement in elementsData)
			{
				// An empty search shows every entry, locked ones included; once there is any key,
				// locked entries are hidden.
				if (searchKeys.Count == 0)
				{
					gridElement.HiddenByFilter = false;
				}
				else
				{
					bool unlockedAndMatches = gridElement.IsUnlocked && DoesElementMatchSearch(gridElement, searchKeys);
					gridElement.HiddenByFilter = !unlockedAndMatches;
				}
			}
		}
		
		/// <summary>
		/// Every key must match, and a key matches if it is found in the name, in any needed
		/// product or in the faction name. Example: "iron soup" passes only if both "iron" and
		/// "soup" are found somewhere.
		/// </summary>
		private bool DoesElementMatchSearch(GUIHandbookRecipesGridElementData gridElement, List<string> searchKeys)
		{
			foreach (string searchKey in searchKeys)
			{
				bool nameContainsSearch = gridElement.TranslatedNameContainsString(searchKey);
				bool neededProductMatches = gridElement.AnyTranslatedNeededProductContainsString(searchKey);
				bool factionMatches = gridElement.FactionTranslatedName.Contains(searchKey);
				bool matches = nameContainsSearch || neededProductMatches || factionMatches;
				
				if (!matches)
				{
					return false;
				}
			}
			
			return true;
		}

		private void HandleOnRecipeDetailsClicked(GUIHandbookRecipesGridElement gridElement)
		{
			RecipeDetailsRequested?.Invoke(gridElement.Recipe);
		}

		private void SetupNavigation()
		{
			// The navigation column count is both grids' columns combined, which matches the row
			// layout used by DisplayData.
			GUIHandbookRecipesGridNavigationHelper.SetupGridElementsNavigation(activeElements, leftSideGrid.constraintCount + rightSideGrid.constraintCount, upSelectables);
			
			if (activeElements.Count > 0)
			{
				// The controls above the grid lead down into the first visible widget; when there
				// are no widgets, their down link is left unchanged.
				GUIHandbookRecipesGridNavigationHelper.SetupUpSelectablesNavigation(upSelectables, activeElements[0].Selectable);
			}
		}

		/// <summary>
		/// Only active widgets are searched, so a recipe hidden by the search is not found and pos
		/// stays null.
		/// </summary>
		public bool GetRecipePosition(int recipeID, out Transform pos)
		{
			pos = null;
			GUIHandbookRecipesGridElement elementData = activeElements.Find(elementData => elementData.Recipe.ID == recipeID);
			if (elementData != null)
			{
				pos = elementData.transform;
			}

			return elementData != null;
		}
	}
}
