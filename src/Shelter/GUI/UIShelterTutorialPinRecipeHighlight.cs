/*
 * Lights a tutorial highlight when a pin-recipe request names the recipe shown by a handbook grid
 * element or by a recipe details view. The check runs only when the component is enabled. If a
 * grid element is assigned, only the grid element is consulted, even when a details view is also
 * set. A null recipe never matches.
 */
using CS.GUI;
using Shelter.GUI.Handbook;
using UnityEngine;
using LanleTix;

namespace Shelter.GUI
{
	public class UIShelterTutorialPinRecipeHighlight : UITutorialHighlightBase
	{
		[SerializeField]
		private GUIHandbookRecipesGridElement handbookRecipeGridElement;
		[SerializeField]
		private GUIHandbookRecipeDetailsView recipeDetailsView;

		protected virtual void OnEnable()
		{
			TryHighlight();
		}

		protected override void TryHighlight()
		{
			if (UITutorialHighlightController.Me == null)
			{
				SetHighlightObjectState(highlightActive: false);
				return;
			}

			SetHighlightObjectState(highlightActive: false);
			foreach (UIShelterTutorialPinRecipeHighlightData t in UITutorialHighlightController.Me.GetAllHighlightRequests<UIShelterTutorialPinRecipeHighlightData>())
			{
				if (IsHighlightDataCorrect(t))
				{
					SetHighlightObjectState(highlightActive: true);
					break;
				}
			}
		}

		private bool IsHighlightDataCorrect(UIShelterTutorialPinRecipeHighlightData data)
		{
			if (handbookRecipeGridElement != null)
			{
				if (!(handbookRecipeGridElement.Recipe != null))
				{
					return false;
				}

				return handbookRecipeGridElement.Recipe.ID == data.RecipeId;
			}

			if (recipeDetailsView != null)
			{
				if (!(recipeDetailsView.CurrentRecipe != null))
				{
					return false;
				}

				return recipeDetailsView.CurrentRecipe.ID == data.RecipeId;
			}

			return false;
		}
	}
}
