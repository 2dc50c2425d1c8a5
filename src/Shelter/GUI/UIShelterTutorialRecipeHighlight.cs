/*
 * Highlights a handbook recipe grid element when a tutorial recipe request carries that element's
 * recipe id. The check runs on enable and again whenever the element raises DataSet while enabled,
 * and the subscription is removed on disable. A missing element or recipe never matches, and the
 * first matching request turns the highlight on.
 */
using CS.GUI;
using Shelter.GUI.Handbook;
using UnityEngine;
using LanleTix;

namespace Shelter.GUI
{
	public class UIShelterTutorialRecipeHighlight : UITutorialHighlightBase
	{
		[SerializeField]
		private GUIHandbookRecipesGridElement handbookRecipeGridElement;

		protected virtual void OnEnable()
		{
			TryHighlight();
			if (handbookRecipeGridElement != null)
			{
				handbookRecipeGridElement.DataSet += TryHighlight;
			}
		}

		protected virtual void OnDisable()
		{
			if (handbookRecipeGridElement != null)
			{
				handbookRecipeGridElement.DataSet -= TryHighlight;
			}
		}

		protected override void TryHighlight()
		{
			if (UITutorialHighlightController.Me == null)
			{
				SetHighlightObjectState(highlightActive: false);
				return;
			}

			SetHighlightObjectState(highlightActive: false);
			foreach (UIShelterTutorialRecipeHighlightData t in UITutorialHighlightController.Me.GetAllHighlightRequests<UIShelterTutorialRecipeHighlightData>())
			{
				if (IsHighlightDataCorrect(t))
				{
					SetHighlightObjectState(highlightActive: true);
					break;
				}
			}
		}

		private bool IsHighlightDataCorrect(UIShelterTutorialRecipeHighlightData data)
		{
			if (handbookRecipeGridElement.IsNull() || handbookRecipeGridElement.Recipe.IsNull())
			{
				return false;
			}

			if (handbookRecipeGridElement.Recipe.ID == data.RecipeId)
			{
				return true;
			}

			return false;
		}
	}
}
