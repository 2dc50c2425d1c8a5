using System.Collections.Generic;
using System.Linq;
using LanleTix;
using Recipes;
using Recipes.Scoring;
using TMPro;
using UnityEngine;

namespace CS.GUI
{
	/// <summary>
	/// Leaderboards result window: the points of the dish, the personal best, and one button per
	/// dish component with its score. Selecting a component opens its products' details. Game time
	/// is paused while it is open.
	/// </summary>
	public class GUILeaderboardsSummary : GUIGenericWindow
	{
		[SerializeField] private TMP_Text pointsText;
		[SerializeField] private TMP_Text personalBestText;
		[SerializeField] private GameObject newPersonalBestMarker;
		[SerializeField] private GUILeaderboardsSummaryProductButton componentButtonPrefab;
		[SerializeField] private Transform componentButtonsParent;
		[SerializeField] private GUILeaderboardsSummaryProductDetails productDetails;

		private readonly List<GUILeaderboardsSummaryProductButton> spawnedButtons = new List<GUILeaderboardsSummaryProductButton>();

		/// <summary>
		/// The unit a product's amount is given in: millilitres for liquids, grams for the rest.
		/// </summary>
		public static string GetProductSuffix(int productID)
		{
			ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);
			bool liquid = productGroup != null && productGroup.type.Equals(ProductType.Liquid);
			return Localization.Get(liquid ? "quantity_ml" : "quantity_g");
		}

		/// <summary>
		/// personalBest -1 means there was no earlier result; the personal best is then this one.
		/// </summary>
		public void OpenWindow(RecipeScoreData rh, Recipe r, int pointsScored, int personalBest = -1)
		{
			if (pointsText != null)
			{
				pointsText.text = pointsScored.ToString();
			}
			int best = Mathf.Max(pointsScored, personalBest);
			if (personalBestText != null)
			{
				personalBestText.text = best.ToString();
			}
			if (newPersonalBestMarker != null)
			{
				newPersonalBestMarker.SetActive(pointsScored > personalBest);
			}

			ClearButtons();
			if (productDetails != null)
			{
				productDetails.HandleVisibility(false);
			}
			if (rh.dishComponentsScores != null && componentButtonPrefab != null)
			{
				foreach (ComponentDetailedScore component in rh.dishComponentsScores)
				{
					if (component.ComponentBasicData == null)
					{
						continue;
					}
					List<ProductDetailedScore> details = component.productsDetails;
					var button = Instantiate(componentButtonPrefab, componentButtonsParent);
					button.SetData(component.ComponentBasicData.ComponentID, component.ComponentBasicData.finalScore, () => ShowDetails(details));
					spawnedButtons.Add(button);
				}
			}

			OpenWindow();
			Singleton<GameManager>.Me.PauseTime();
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			Singleton<GameManager>.Me.UnpauseTime();
		}

		private void ShowDetails(List<ProductDetailedScore> details)
		{
			if (productDetails == null || details == null || details.Count == 0)
			{
				return;
			}
			productDetails.HandleVisibility(true);
			productDetails.ShowDetailedWindow(0, details);
		}

		private void ClearButtons()
		{
			foreach (var button in spawnedButtons.Where(b => b != null))
			{
				Destroy(button.gameObject);
			}
			spawnedButtons.Clear();
		}
	}
}
