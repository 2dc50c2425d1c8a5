/*
 * Panel that lists several ingredients with quantities under an optional title. SetData sets the
 * title, then passes the list to a nested list view, which fills one IngredientPanelWithQuantity
 * per entry and places separators between them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

[AddComponentMenu("Multi Ingredient Info With Quantity")]
public class MultiIngredientWithQuantityPanel : UIBehaviour
{
	[SerializeField] AutoLocalizedTextMeshProUGUI titleLabel;
	[SerializeField] IngredientsListUI ingredientsList;

	Selectable selectable;

	public Selectable Selectable => selectable ?? (selectable = GetComponent<Selectable>());
	public IngredientsListUI IngredientsList => ingredientsList;


	public void SetData(List<IngredientPanelSimple.IngredientUIData> ingredients, string panelTitleLocID = null)
	{
		// A null title key leaves the current title text unchanged.
		if (titleLabel != null && panelTitleLocID != null)
			titleLabel.text = panelTitleLocID;

		ingredientsList.UpdateView(ingredients);
	}


	[Serializable]
	public class IngredientsListUI : UIContentPanelWithSeparators<MultiIngredientWithQuantityPanel, IngredientPanelWithQuantity, IngredientPanelSimple.IngredientUIData>
	{
		/// <summary>
		/// Called for each list entry. It passes the data to the panel's own SetData, which also
		/// handles the quantity label.
		/// </summary>
		protected override void SetData(IngredientPanelWithQuantity uiElement, IngredientPanelSimple.IngredientUIData dataElement)
		{
			uiElement.SetData(dataElement);
		}
	}
}
