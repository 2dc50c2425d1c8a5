/*
 * Fills a panel with a recipe's name key, icon and one row for each description line of each
 * recipe component. The panel rebuilds itself when the language changes. While no GUIGenericWindow
 * is active, its scroll view can be scrolled through FakeCanvasPointer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIPinnedRecipeView : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeNameLabel;
		[SerializeField] private Image recipeIconImage;

		[SerializeField] private GUIPinnedRecipeComponentInfo recipeComponentPrefab;
		[SerializeField] private Transform recipeComponentsParent;
		[SerializeField] private float scrollSpeed = 10.0f;
		[SerializeField] private ScrollRect scrollRect;

		private List<GUIPinnedRecipeComponentInfo> spawnedComponentsInfo = new List<GUIPinnedRecipeComponentInfo>();
		private Recipe currentRecipe;

		private void Awake()
		{
			// This subscription is paired with the unsubscribe in OnDestroy, so destroyed views
			// drop out of language-change events.
			Localization.OnLanguageChange += OnLanguageChange;
		}

		private void OnDestroy()
		{
			Localization.OnLanguageChange -= OnLanguageChange;
		}

		public void SetupForRecipe(Recipe recipe)
		{
			if(recipeNameLabel != null)
			{
				// The label receives a key built from the recipe ID, not display text.
				recipeNameLabel.text = "recipe_" + recipe.ID;
			}
			if(recipeIconImage != null)
			{
				recipeIconImage.sprite = recipe.image;
			}
			SpawnRecipeComponents(recipe);
		}

		protected virtual void Update()
		{
			if(!GUIGenericWindow.AnyWindowActive)
			{
				// Scrolling is skipped while any GUIGenericWindow is open.
				FakeCanvasPointer.ControlVerticalScroll(scrollRect.verticalScrollbar, scrollSpeed, false, true);
			}
		}

		private void SpawnRecipeComponents(Recipe recipe)
		{
			currentRecipe = recipe;
			// Each call destroys every existing row and rebuilds the list from an empty state.
			spawnedComponentsInfo.ForEach(x => Destroy(x.gameObject));
			spawnedComponentsInfo.Clear();

			// count is the running total of rows across all components. For example, components
			// with 2 and 1 description lines give 3 rows. The component name appears only on the
			// first row of each component, here rows 1 and 3.
			int count = 0;
			foreach(var c in recipe.components)
			{
				var desc = c.data.GetDescription();
				for(int i = 0; i < desc.Count; i++)
				{
					count++;
					if(spawnedComponentsInfo.Count < count)
					{
						SpawnTemplateElement();
					}

					int index = count - 1;
					spawnedComponentsInfo[index].gameObject.SetActive(true);
					spawnedComponentsInfo[index].SetData(desc[i], i == 0 ? c.ComponentName : "");
				}
			}

			for(int i = count; i < spawnedComponentsInfo.Count; i++)
			{
				spawnedComponentsInfo[i].gameObject.SetActive(false);
			}

			// The immediate rebuild gives the rows their final sizes in the same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)recipeComponentsParent);
		}

		private void SpawnTemplateElement()
		{
			spawnedComponentsInfo.Add(Instantiate(recipeComponentPrefab, recipeComponentsParent));
		}

		private void OnLanguageChange(string language)
		{
			if(currentRecipe != null)
			{
				// The full setup is re-run so the label and every row are refreshed in the new
				// language.
				SetupForRecipe(currentRecipe);
			}
		}
	}
}
