/*
 * Shows one category of ingredient filter toggles, reusing a pool of IngredientFilterElement
 * children. SetData grows the pool from the prefab and fills elements by index. It then removes
 * the surplus, sorts the rest by localized name and points the select redirector at the first
 * active selectable child. A language change re-sorts the list. The search, deselect and query
 * methods all work on the same list that SetData maintains.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LanleTix;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI.PhoneUI
{
	public sealed class PizzaFiltersContentElement : UIBehaviour
	{
		[SerializeField]
		private List<IngredientFilterElement> ingredientFilterElements;
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI ingredientsCategoryLabel;
		[SerializeField]
		private IngredientFilterElement ingredientElementPrefab;

		public List<IngredientFilterElement> IngredientFilterElements => ingredientFilterElements;

		private GUISelectRedirector selectRedirector;

		public GUISelectRedirector SelectRedirector => selectRedirector ?? (selectRedirector = gameObject.GetComponent<GUISelectRedirector>());

		private void Awake() {
			Localization.OnLanguageChange += LocalizationOnLanguageChange;
		}

		private void OnDestroy() {
			Localization.OnLanguageChange -= LocalizationOnLanguageChange;
		}

		private void LocalizationOnLanguageChange(string s) {
			SortIngredients();
		}

		public void SetData(string categoryLabelText, List<SlicedProductDefinition> ingredientsData)
		{
			// With no ingredients the whole category hides, but the pool is still updated below so
			// later calls see a consistent list.
			gameObject.SetActive(ingredientsData.Count > 0);

			// Must run before the loop, since the loop indexes the pool up to
			// ingredientsData.Count - 1.
			TryInitializeMissingIngredients(ingredientsData);

			// Pooled elements are reused by index; extra ones are deactivated and then removed.
			for (var i = 0; i < ingredientsData.Count; i++)
			{
				ingredientFilterElements[i].SetData(TemporalSingleton<ProductsManager>.Me.GetProductGroup(ingredientsData[i].ProductID));
				ingredientFilterElements[i].gameObject.SetActive(true);
			}
			if (ingredientsData.Count < ingredientFilterElements.Count)
			{
				for (var i = ingredientsData.Count; i < ingredientFilterElements.Count; i++)
				{
					ingredientFilterElements[i].gameObject.SetActive(false);
				}
				// At this point the only inactive elements are those past the data count, so
				// exactly that surplus is dropped from the list.
				DestroyUnnecessaryElements();
			}

			ingredientsCategoryLabel.text = categoryLabelText;
			// Sorting happens after the data is set, because the comparison reads each element's
			// current localization key.
			SortIngredients();

			if (SelectRedirector != null)
			{
				SetRedirection();
			}
		}

		public void SetRedirection() {
			// Sibling order matches the sorted list, so the lowest-index active child with a
			// Selectable is the first visible entry; if none qualifies the target becomes null.
			var firstSelectable = transform
							.Cast<Transform>()
							.ToList()
							.OrderBy(selectable => selectable.transform.GetSiblingIndex())
							.FirstOrDefault(x => x.GetComponent<Selectable>() != null && x.gameObject.activeInHierarchy);
			SelectRedirector.RedirectionTarget = firstSelectable?.gameObject;
		}

		private void DestroyUnnecessaryElements()
		{
			// Walks backwards so removing an entry does not shift the ones still to be visited.
			for (var i = ingredientFilterElements.Count - 1; i >= 0; i--)
			{
				var element = ingredientFilterElements[i];
				if (!element.gameObject.activeSelf)
				{
					ingredientFilterElements.Remove(element);
					Destroy(element);
				}
			}
		}

		/// <summary>
		/// For each toggled element, finds the definition whose ProductID equals its IngredientID
		/// and adds every product ID from that definition's SlicedProductData; toggles with no
		/// matching definition add nothing.
		/// </summary>
		public List<int> GetCategoryActiveIngredients(ReadOnlyCollection<SlicedProductDefinition> ingredients)
		{
			List<int> activeIngredients = new List<int>();

			for (int j = 0; j < ingredientFilterElements.Count; j++)
			{
				if (ingredientFilterElements[j].SelectionToggle.isOn)
				{
					var slicedProductData = ingredients.FirstOrDefault(x => x.ProductID == ingredientFilterElements[j].IngredientID)?.SlicedProductData;
					if (slicedProductData != null)
					{
						for (var k = 0; k < slicedProductData.Count; k++)
						{
							activeIngredients.Add(slicedProductData[k].ProductID);
						}
					}
				}
			}

			return activeIngredients;
		}

		/// <summary>
		/// Case-insensitive substring match by upper-casing both sides; an empty string matches
		/// every name. Elements with a negative IngredientID are skipped and keep their current
		/// visibility.
		/// </summary>
		public void EnableSuitableIngredients(string enteredText)
		{
			for (int i = 0; i < ingredientFilterElements.Count; i++)
			{
				if (ingredientFilterElements[i].IngredientID < 0)
				{
					continue;
				}
				if (!ingredientFilterElements[i].IngredientName.text.ToUpper().Contains(enteredText.ToUpper()))
				{
					ingredientFilterElements[i].gameObject.SetActive(false);
				}
				else if (!ingredientFilterElements[i].gameObject.activeSelf)
				{
					ingredientFilterElements[i].gameObject.SetActive(true);
				}
			}
		}

		public void DeselectAllIngredients()
		{
			for (int i = 0; i < ingredientFilterElements.Count; i++)
			{
				ingredientFilterElements[i].SelectionToggle.isOn = false;
			}
		}

		private void TryInitializeMissingIngredients(List<SlicedProductDefinition> ingredientsData)
		{
			if (ingredientFilterElements.Count < ingredientsData.Count)
			{
				var count = ingredientsData.Count - ingredientFilterElements.Count;

				for (var i = 0; i < count; i++)
				{
					var ingredient = Instantiate(ingredientElementPrefab, transform);
					ingredientFilterElements.Add(ingredient);
				}
			}
		}

		private void SortIngredients()
		{
			// Compares the localized names in the current culture, ignoring case, so the order
			// follows the active language.
			ingredientFilterElements.Sort((IngredientFilterElement x, IngredientFilterElement y) => string.Compare(Localization.Get(x.IngredientName.TextLocID), Localization.Get(y.IngredientName.TextLocID), System.StringComparison.CurrentCultureIgnoreCase));

			foreach (var element in ingredientFilterElements)
			{
				// Offsets by one so the child already at sibling index 0 stays first; for example,
				// list index 2 becomes sibling index 3.
				element.transform.SetSiblingIndex(ingredientFilterElements.IndexOf(element) + 1);
			}
		}
	}
}
