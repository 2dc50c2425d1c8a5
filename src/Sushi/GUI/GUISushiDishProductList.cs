/*
 * Lists the products in one dish element. Init activates this object and builds one data entry for
 * each product id the element reports, with its mass, product group icon and requirement texts,
 * then passes the entries to the content panel. Show and Hide toggle a separate visible parent,
 * not this object.
 */
using System;
using System.Collections.Generic;
using Sushi.DishEvaluation;
using UnityEngine;

namespace Sushi.GUI
{
	public class GUISushiDishProductList : MonoBehaviour
	{
		#region Fields

		[field: SerializeField]
		private ContentPanel contentPanel;

		[field: SerializeField]
		private GameObject visibleParent;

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

		public void Init(DishElementEvaluationData dishElementEvaluationData)
		{
			gameObject.SetActive(true);

			contentPanel.UpdateView(GetControlDataCollection(dishElementEvaluationData));
		}


		private List<GUISushiDishProductControlData> GetControlDataCollection(DishElementEvaluationData dishElementEvaluationData)
		{
			var controlDataList = new List<GUISushiDishProductControlData>();

			// GetAllProductIds fills this list, which the caller supplies.
			var productIds = new List<int>();

			dishElementEvaluationData.DishElement.GetAllProductIds(productIds);

			foreach (var productId in productIds)
			{
				var productMass = dishElementEvaluationData.DishElement.GetProductMass(productId);
				var productIcon = ProductsManager.Me.GetProductGroup(productId).icon;
				// A product with no entry in ProductRequirements keeps empty texts, and the
				// control then hides both requirement sections.
				var passedRequirementsText = string.Empty;
				var failedRequirementsText = string.Empty;

				if (dishElementEvaluationData.ProductRequirements.TryGetValue(productId, out var requirementsData))
				{
					passedRequirementsText = DishPresentationUtils.BuildPassedRequirementsString(requirementsData);
					failedRequirementsText = DishPresentationUtils.BuildFailedRequirementsString(requirementsData);
				}

				// The mass is cast to int, so a fractional value such as 12.7 would become 12.
				controlDataList.Add(new GUISushiDishProductControlData(productId, (int)productMass, productIcon, passedRequirementsText, failedRequirementsText));
			}

			return controlDataList;
		}

		#endregion


		#region Nested Types

		[Serializable]
		private class ContentPanel : UIContentPanel<GUISushiDishProductList, GUISushiDishProductControl, GUISushiDishProductControlData>
		{
			/// <summary>
			/// Each entry is shown through the data-object overload of Show.
			/// </summary>
			protected override void SetData(GUISushiDishProductControl uiElement, GUISushiDishProductControlData dataElement)
			{
				uiElement.Show(dataElement);
			}
		}

		#endregion
	}
}
