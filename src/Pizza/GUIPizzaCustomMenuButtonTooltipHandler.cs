/*
 * Holds the info-tooltip cells that a recipe button fills: one dough cell, one sauce cell and a
 * list of ingredient cells.
 */
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;

namespace Pizza
{
	public class GUIPizzaCustomMenuButtonTooltipHandler : GUITooltipHandlerInjectable
	{
		[SerializeField] public GUIPizzaCustomMenuButtonIngredientCell doughDataCell;
		[SerializeField] public GUIPizzaCustomMenuButtonIngredientCell sauceDataCell;
		[SerializeField] private List<GUIPizzaCustomMenuButtonIngredientCell> ingredientsDataCells;

		public IReadOnlyList<GUIPizzaCustomMenuButtonIngredientCell> IngredientsDataCells => ingredientsDataCells;

		/// <summary>
		/// Clears the hover callbacks when disabled, so none fire from a hidden tooltip. The recipe
		/// button injects them again in its OnEnable.
		/// </summary>
		private void OnDisable()
		{
			callOnHover = null;
			callOnHoverExit = null;
		}
	}
}
