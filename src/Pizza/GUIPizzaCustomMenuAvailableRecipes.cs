/*
 * Routes a recipe button's toggle into the kitchen menu's shared SelectedRecipes collection. A
 * true value adds the button's order template and a false value removes it.
 */
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;

namespace Pizza
{
	public class GUIPizzaCustomMenuAvailableRecipes : MonoBehaviour
	{
		public void RecipeClicked(GUIPizzaCustomMenuRecipeButton targetButton, bool desiredValue)
		{
			switch (desiredValue)
			{
				case true:
					RecipeAdded(targetButton.OrderTemplate);
					return;
				case false:
					RecipeRemoved(targetButton.OrderTemplate);
					return;
			}

		}

		private void RecipeAdded(PizzaOrderTemplate orderTemplate)
		{
			GUIKitchen.Me.PizzaCustomMenu.SelectedRecipes.Add(orderTemplate);
		}

		private void RecipeRemoved(PizzaOrderTemplate orderTemplate)
		{
			GUIKitchen.Me.PizzaCustomMenu.SelectedRecipes.Remove(orderTemplate);
		}
	}
}
