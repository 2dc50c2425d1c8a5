/*
 * Shows the checkout service's dish summaries one at a time. A current index is reset when the
 * summary begins and redrawn when the window opens. Every step goes through ShowDish, which wraps
 * the index into range, switches between the details and the no-dishes view, and updates the page
 * counter.
 */
using System.Collections.Generic;
using Shelter.Requirements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
	/// <summary>
	/// Day-summary page that reviews the dishes handed in at checkout, one at a time. The change
	/// tab input steps forward, the arrow buttons both ways, wrapping around at the ends.
	/// </summary>
	public class GUIShelterDishesSummary : GUIShelterDaySummaryScreen
	{
		[Header("Dishes summary")]
		[SerializeField] private GUIDishScoreDetails dishDetails;
		[SerializeField] private TMP_Text pageText;
		[SerializeField] private Button previousDishButton;
		[SerializeField] private Button nextDishButton;
		[SerializeField] private GameObject noDishesObject;

		private int currentIndex;

		public override ShelterDaySummaryViewType ViewType => ShelterDaySummaryViewType.DishesSummary;

		public IReadOnlyList<CheckoutDishSummary> Dishes => Game.CurrentShelterGameService.CheckoutService.CurrentDishSummaries;

		private void Awake()
		{
			if (previousDishButton != null)
			{
				previousDishButton.onClick.AddListener(ShowPreviousDish);
			}

			if (nextDishButton != null)
			{
				nextDishButton.onClick.AddListener(ShowNextDish);
			}
		}

		private void Update()
		{
			// Inactive pages ignore the tab input, so the input only steps through dishes on this
			// page.
			if (!IsActive)
			{
				return;
			}

			if (Game.Input.ShelterDishesSummaryChangeTab.GetButtonDown())
			{
				ShowNextDish();
			}
		}

		public override void OnSummaryBegin()
		{
			base.OnSummaryBegin();
			currentIndex = 0;
		}

		public override void OpenWindow()
		{
			base.OpenWindow();
			ShowDish(currentIndex);
		}

		public void ShowNextDish()
		{
			ShowDish(currentIndex + 1);
		}

		public void ShowPreviousDish()
		{
			ShowDish(currentIndex - 1);
		}

		/// <summary>
		/// Indices outside the list wrap around, e.g. -1 shows the last dish.
		/// </summary>
		public void ShowDish(int index)
		{
			int count = Dishes?.Count ?? 0;
			bool anyDish = count > 0;

			dishDetails.gameObject.SetActive(anyDish);
			if (noDishesObject != null)
			{
				noDishesObject.SetActive(!anyDish);
			}

			if (previousDishButton != null)
			{
				// Both arrows are disabled with one dish or none, since stepping would show the
				// same dish again.
				previousDishButton.interactable = count > 1;
			}

			if (nextDishButton != null)
			{
				nextDishButton.interactable = count > 1;
			}

			if (!anyDish)
			{
				currentIndex = 0;
				if (pageText != null)
				{
					pageText.text = string.Empty;
				}
				return;
			}

			// The double modulo keeps the result non-negative even for negative input: with 3
			// dishes, -1 gives ((-1 % 3) + 3) % 3 = 2, and 3 gives 0.
			currentIndex = ((index % count) + count) % count;
			CheckoutDishSummary summary = Dishes[currentIndex];
			// The quest requirement is cast with as, so a requirement that is not a
			// DishRequirement reaches SetData as null.
			dishDetails.SetData(summary.DishScore, summary.Choices.Faction, summary.Choices.QuestRequirement as DishRequirement, summary.SpecialOrder);

			if (pageText != null)
			{
				pageText.text = $"{currentIndex + 1}/{count}";
			}
		}
	}
}
