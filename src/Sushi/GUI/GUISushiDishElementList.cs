/*
 * List of a dish's elements, with one control for each element evaluation. FillWithData builds a
 * data entry per evaluation, using the matched recipe's small icon when that recipe is found,
 * passes the entries to the content panel and clears the stored selection. Each spawned control's
 * select request comes back to DishElementControlOnSelectTriggered, which highlights only that
 * control, stores its evaluation data and raises EvaluationDataSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sushi.DishEvaluation;
using UnityEngine;

namespace Sushi.GUI
{
	public class GUISushiDishElementList : MonoBehaviour
	{
		#region Fields

		[field: SerializeField]
		private ContentPanel contentPanel;

		[field: SerializeField]
		private GameObject visibleParent;

		#endregion

		#region Properties

		public DishElementEvaluationData CurrentSelectedEvaluationData { get; private set; }

		#endregion


		#region Events

		public event Action<DishElementEvaluationData> EvaluationDataSelected;

		#endregion


		#region Methods

		public void Show()
		{
			visibleParent.SetActive(true);
		}

		public void Hide()
		{
			visibleParent.SetActive(false);
		}
	
		public void FillWithData(DishInfoData dishInfoData)
		{
			contentPanel.UpdateView(GetDataToShow(dishInfoData));
		
			// SetData resets every refreshed control to unselected, so the stored selection is
			// cleared to match.
			CurrentSelectedEvaluationData = null;
		}


		private List<GUISushiDishElementControlData> GetDataToShow(DishInfoData dishInfoData)
		{
			var dataList = new List<GUISushiDishElementControlData>();

			var recipesConfiguration = Game.Configurations.Sushi.Recipes;

			foreach (var elementEvaluationData in dishInfoData.DishEvaluationData.ElementEvaluationDataCollection)
			{
				// An element with no matched recipe, or whose recipe id is not found, still gets
				// an entry without an icon, so entries match evaluations one to one.
				if (elementEvaluationData.HasMatchedRecipe && recipesConfiguration.TryGetSushiRecipe(elementEvaluationData.MatchedRecipeId, out var recipe))
				{
					dataList.Add(new GUISushiDishElementControlData(recipe.SmallIcon, elementEvaluationData));
				}
				else
				{
					dataList.Add(new GUISushiDishElementControlData(elementEvaluationData));
				}
			}

			return dataList;
		}

		public void SelectFirst()
		{
			// Needs at least one displayed element. Going through Select means the usual selection
			// handler and event run.
			contentPanel.DisplayedElements.First().Select();
		}

		private void DishElementControlOnSelectTriggered(GUISushiDishElementControl dishElementControl)
		{
			foreach (var element in contentPanel.DisplayedElements)
			{
				// Every displayed control is updated, so in the end only the triggering control is
				// selected.
				element.SetSelected(element == dishElementControl);
			}

			CurrentSelectedEvaluationData = dishElementControl.EvaluationData;
			EvaluationDataSelected?.Invoke(dishElementControl.EvaluationData);
		}

		#endregion
	
	
		#region Nested Types

		[Serializable]
		private class ContentPanel : UIContentPanel<GUISushiDishElementList, GUISushiDishElementControl, GUISushiDishElementControlData>
		{
			protected override void OnElementSpawned(GUISushiDishElementControl uiElement)
			{
				base.OnElementSpawned(uiElement);

				// parentBehaviour is the owning list, and it gives this nested class access to the
				// list's private handler.
				uiElement.SelectTriggered += parentBehaviour.DishElementControlOnSelectTriggered;
			}

			protected override void SetData(GUISushiDishElementControl uiElement, GUISushiDishElementControlData dataElement)
			{
				uiElement.Refresh(dataElement);
				// A refreshed entry always starts out unselected.
				uiElement.SetSelected(false);
			}
		}

		#endregion
	}
}
