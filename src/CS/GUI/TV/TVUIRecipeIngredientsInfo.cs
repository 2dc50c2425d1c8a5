/*
 * Lays out ingredient icons in separated sections, using pooled instances under one parent.
 * FillIngredients takes a list of product-group lists and grows the icon and separator pools to
 * fit. It hides everything, then shows and fills one icon per group, placing a separator before
 * each non-empty section after the first. Finally, the scroll is reset and a content fitter is run
 * briefly to size the list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.TV
{
	[UsedImplicitly]
	public class TVUIRecipeIngredientsInfo : MonoBehaviour
	{
		[SerializeField] private TVUIIngredient ingredientPrefab;
		[SerializeField] private GameObject separatorPrefab;
		[SerializeField] private Transform ingredientsParent;

		[SerializeField] private ContentSizeFitter contentFitter;
		[SerializeField] private Scrollbar scroll;

		public List<TVUIIngredient> ingredients = new List<TVUIIngredient>();
		public List<GameObject> separators = new List<GameObject>();

		private bool ContentFitterActive
		{
			get => contentFitter.enabled;
			// Setting the current value does nothing. Turning the fitter on schedules
			// SaveAndDisableContentFitter 0.1 seconds later, so it measures once and then freezes
			// the size.
			set
			{
				if (contentFitter.enabled == value) return;
				contentFitter.enabled = value;
				if (contentFitter.enabled)
				{
					Game.Coroutines.StartWaitForSeconds(SaveAndDisableContentFitter, 0.1f);
				}
			}
		}

		private void SpawnAdditionalIngredient()
		{
			ingredients.Add(Instantiate(ingredientPrefab, ingredientsParent));
		}

		private void SpawnAdditionalSeparator()
		{
			separators.Add(Instantiate(separatorPrefab, ingredientsParent));
		}

		public void FillIngredients(List<List<ProductGroup>> productGroups)
		{
			int ingredientsNumber = 0;
			foreach (var productGroupsOfType in productGroups)
			{
				ingredientsNumber += productGroupsOfType.Count;
			}
			
			// The pools only grow; extra instances stay hidden for later calls. One separator is
			// needed per boundary between sections, hence Count - 1.
			while (ingredients.Count < ingredientsNumber)
			{
				SpawnAdditionalIngredient();
			}
			while (separators.Count < productGroups.Count - 1)
			{
				SpawnAdditionalSeparator();
			}
			foreach (var ingredient in ingredients)
			{
				ingredient.gameObject.SetActive(false);
			}
			foreach (var separator in separators)
			{
				separator.gameObject.SetActive(false);
				// Moving every separator to the end first keeps hidden ones out of the visible
				// order.
				separator.transform.SetSiblingIndex(ingredientsParent.childCount - 1);
			}

			int index = 0;
			int separatorIndex = 0;
			for (int i = 0; i < productGroups.Count; i++)
			{
				if (i != 0 && productGroups[i].Count > 0)
				{
					separators[i - 1].gameObject.SetActive(true);
					// The sibling index counts the icons placed so far plus the separators already
					// shown. For sections sized [2, 0, 1], the empty middle section gets no
					// separator, and separators[1] lands at index 2, before the third icon.
					separators[i - 1].transform.SetSiblingIndex(index + separatorIndex);
					separatorIndex++;
				}
				for (int j = 0; j < productGroups[i].Count; j++)
				{
					ingredients[index].gameObject.SetActive(true);
					ingredients[index].FillData(productGroups[i][j].icon, "product_" + productGroups[i][j].id);
					index++;
				}
			}

			UpdateUI();
		}

		private void SaveAndDisableContentFitter()
		{
			// ReSharper disable once PossibleNullReferenceException
			Vector2 originalSizeDelta = ((RectTransform)(contentFitter.transform)).sizeDelta;
			ContentFitterActive = false;
			((RectTransform)(contentFitter.transform)).sizeDelta = originalSizeDelta;
		}

		private void UpdateUI()
		{
			scroll.value = 1;
			ContentFitterActive = true;
		}
	}
}
