/*
 * Shows one faction order in the handbook grid, or an empty presentation when given null or an
 * order that is not in the Active state. Setup switches between the two presentation objects and
 * fills the labels only for an active order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookFactionOrdersGridElement : MonoBehaviour
	{
		[SerializeField] private GameObject nullOrderPresentation;
		[SerializeField] private GameObject concreteOrderPresentation;
		[SerializeField] private AutoLocalizedTextMeshProUGUI factionNameLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI requirementLabel;
		[SerializeField] private TextMeshProUGUI remainingTimeLabel;
		[SerializeField] private Image timeBackground;
		[SerializeField] private Sprite timeBackgroundActiveSprite;
		[SerializeField] private Sprite timeBackgroundActiveDangerSprite;
		[SerializeField] private TextMeshProUGUI cashRewardLabel;
		[SerializeField] private TextMeshProUGUI cashPenaltyLabel;

		public FactionOrder Order { get; private set; }

		public void Setup(FactionOrder factionOrder)
		{
			Order = factionOrder;
			// Null and non-active orders both get the empty presentation, so the grid's
			// placeholders and stale orders look the same.
			bool activeOrder = Order != null && Order.State == FactionOrderState.Active;
			nullOrderPresentation.SetActiveWithNullCheck(!activeOrder);
			concreteOrderPresentation.SetActiveWithNullCheck(activeOrder);
			
			// The labels keep their previous text here, but they sit under the hidden concrete
			// presentation.
			if (!activeOrder)
			{
				return;
			}

			factionNameLabel.text = Order.Faction.GetNameLocalizationdId();
			requirementLabel.text = ShelterPresentationUtils.FormatOrderRequirement(Order.OrderRequirements, true);
			cashRewardLabel.text = ShelterPresentationUtils.FormatCashChangeColored(Order.CashReward);
			cashPenaltyLabel.text = ShelterPresentationUtils.FormatCashChangeColored(Order.CashPenalty);
			remainingTimeLabel.text = Order.DaysLeft.ToString();

			// Only exactly one day left gets the danger sprite; zero days or two or more use the
			// normal sprite.
			timeBackground.sprite = Order.DaysLeft == 1 ? timeBackgroundActiveDangerSprite : timeBackgroundActiveSprite;
		}
	}
}
