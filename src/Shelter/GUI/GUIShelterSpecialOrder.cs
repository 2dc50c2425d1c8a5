/*
 * Presents one faction special order as a card whose look follows the order's state: available,
 * active, failed or completed. SetData stores the order and picks the display routine for its
 * state. It also sets the quest mark and requirement text, and hides the accept button in
 * read-only mode. Clicking accept asks the factions service to activate the order; on success the
 * card switches to the active look and raises Clicked. While the card is enabled, the accept
 * button's interactable flag tracks whether the service can take more orders.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
	public class GUIShelterSpecialOrder : MonoBehaviour
	{
		[Header("Description")]
		[SerializeField]
		private TMP_Text details;
		[SerializeField]
		private GUIShelterQuestMark questMark;
		[SerializeField]
		private Image descriptionBackground;
		[SerializeField]
		private Color descriptionBackgroundColorAvailable;
		[SerializeField]
		private Color descriptionBackgroundColorActive;
		[SerializeField]
		private Color descriptionBackgroundColorInactive;

		[Header("Reward/penalty")]
		[SerializeField]
		private TMP_Text rewardText;
		[SerializeField]
		private TMP_Text penaltyText;
		[SerializeField]
		private Image rewardBackgroundImage;
		[SerializeField]
		private Image penaltyBackgroundImage;
		[SerializeField]
		private GameObject rewardStrikethrough;
		[SerializeField]
		private GameObject penaltyStrikethrough;
		[SerializeField]
		private Color potentialRewardsColor = Color.black;
		[SerializeField]
		private Color inactiveRewardsColor = Color.gray;
		[SerializeField]
		private Color activeRewardColor = Color.black;
		[SerializeField]
		private Color activePenaltyColor = Color.black;
		[SerializeField]
		private Image rewardIcon;
		[SerializeField]
		private Image penaltyIcon;
		[SerializeField]
		private Color selectedRewardIconColor = Color.white;

		[Header("Order duration")]
		[SerializeField]
		private GameObject durationObject;
		[SerializeField]
		private TMP_Text durationText;
		[SerializeField]
		private Image durationBackgroundImage;
		[SerializeField]
		private Sprite durationBackgroundSpriteInactive;
		[SerializeField]
		private Sprite durationBackgroundSpriteActive;
		[SerializeField]
		private Sprite durationBackgroundSpriteActiveDanger;

		[Header("Accept")]
		[SerializeField]
		private Button acceptButton;
		[SerializeField]
		private TMP_Text acceptButtonText;
		[SerializeField]
		private GameObject acceptedQuestIndicator;

		[Header("Texts")]
		[SerializeField]
		private Color textColorActive = Color.black;
		[SerializeField]
		private Color textColorInactive = Color.gray;

		/// <summary>
		/// This is the order currently shown; SetData sets it, and the display routines and the
		/// accept handler read it.
		/// </summary>
		private FactionOrder factionOrder;

		/// <summary>
		/// It is fetched from the current shelter game service on every access rather than cached.
		/// </summary>
		private ShelterFactionsService factionsService => Game.CurrentShelterGameService.FactionsService;

		public Button AcceptButton => acceptButton;

		public event Action<GUIShelterSpecialOrder> Clicked;

		private void Awake()
		{
			AcceptButton.onClick.AddListener(AcceptButton_onClick);
		}

		private void AcceptButton_onClick()
		{
			// The card changes only when the service reports that activation succeeded; a refused
			// activation leaves it as it was.
			if (factionsService.ActivateFactionOrder(factionOrder))
			{
				DisplayActiveOrder();
				questMark.SetState(FactionOrderState.Active);
				this.Clicked?.Invoke(this);
			}
		}

		private void OnEnable()
		{
			factionsService.CanTakeMoreOrdersChanged += FactionsService_CanTakeMoreOrdersChanged;
			// The handler is invoked once immediately with the current value, so the button state
			// is right before any change event arrives.
			FactionsService_CanTakeMoreOrdersChanged(factionsService.CanTakeMoreOrders);
		}

		private void OnDisable()
		{
			factionsService.CanTakeMoreOrdersChanged -= FactionsService_CanTakeMoreOrdersChanged;
		}

		private void FactionsService_CanTakeMoreOrdersChanged(bool canTakeMoreOrders)
		{
			AcceptButton.interactable = canTakeMoreOrders;
		}

		public void SetData(FactionOrder factionOrder, bool isReadOnlyMode)
		{
			this.factionOrder = factionOrder;
			// A state outside these four cases runs no display routine, so earlier visuals stay
			// while the mark and details still update.
			switch (factionOrder.State)
			{
				case FactionOrderState.Available:
					DisplayAvailableOrder();
					break;
				case FactionOrderState.Active:
					DisplayActiveOrder();
					break;
				case FactionOrderState.Failed:
					DisplayCompletedOrder(successful: false);
					break;
				case FactionOrderState.Completed:
					DisplayCompletedOrder(successful: true);
					break;
			}

			questMark.SetState(factionOrder.State);
			details.text = ShelterPresentationUtils.FormatOrderRequirement(factionOrder.OrderRequirements, true);
			// Read-only hiding runs after the state routine, so it overrides the button that
			// DisplayAvailableOrder turned on.
			if (isReadOnlyMode)
			{
				SetAcceptButtonVisible(isVisible: false);
			}
		}

		private void DisplayAvailableOrder()
		{
			SetAcceptButtonVisible(isVisible: true);
			acceptedQuestIndicator.SetActive(value: false);
			descriptionBackground.color = descriptionBackgroundColorAvailable;
			durationText.text = factionOrder.OrderRequirements.DaysDuration.ToString();
			durationBackgroundImage.sprite = durationBackgroundSpriteInactive;
			SetCommonActiveElements();
		}

		private void DisplayActiveOrder()
		{
			SetAcceptButtonVisible(isVisible: false);
			acceptedQuestIndicator.SetActive(value: true);
			descriptionBackground.color = descriptionBackgroundColorActive;
			durationText.text = factionOrder.DaysLeft.ToString();
			// The danger sprite marks the last day: a DaysLeft of 1 uses it, and any other value
			// uses the normal active sprite.
			durationBackgroundImage.sprite = ((factionOrder.DaysLeft == 1) ? durationBackgroundSpriteActiveDanger : durationBackgroundSpriteActive);
			SetCommonActiveElements();
		}

		private void SetCommonActiveElements()
		{
			durationObject.SetActive(value: true);
			penaltyStrikethrough.SetActive(value: false);
			rewardStrikethrough.SetActive(value: false);
			// Available and active cards use the colored cash format and paint every reward and
			// penalty element in the shared potential color.
			rewardText.text = ShelterPresentationUtils.FormatCashChangeColored(factionOrder.CashReward);
			penaltyText.text = ShelterPresentationUtils.FormatCashChangeColored(factionOrder.CashPenalty);
			SetTextColors(textColorActive);
			rewardBackgroundImage.color = potentialRewardsColor;
			penaltyBackgroundImage.color = potentialRewardsColor;
			rewardIcon.color = potentialRewardsColor;
			penaltyIcon.color = potentialRewardsColor;
		}

		private void DisplayCompletedOrder(bool successful)
		{
			SetAcceptButtonVisible(isVisible: false);
			acceptedQuestIndicator.SetActive(value: false);
			durationObject.SetActive(value: false);
			descriptionBackground.color = descriptionBackgroundColorInactive;
			rewardText.text = ShelterPresentationUtils.FormatCashChange(factionOrder.CashReward);
			penaltyText.text = ShelterPresentationUtils.FormatCashChange(factionOrder.CashPenalty);
			SetTextColors(textColorInactive);
			// A success highlights the reward side and greys and strikes through the penalty side.
			// A failure does the reverse: the reward is greyed and struck out while the penalty is
			// highlighted.
			rewardBackgroundImage.color = (successful ? activeRewardColor : inactiveRewardsColor);
			penaltyBackgroundImage.color = (successful ? inactiveRewardsColor : activePenaltyColor);
			rewardIcon.color = (successful ? selectedRewardIconColor : inactiveRewardsColor);
			penaltyIcon.color = (successful ? inactiveRewardsColor : selectedRewardIconColor);
			penaltyStrikethrough.SetActive(successful);
			rewardStrikethrough.SetActive(!successful);
		}

		private void SetTextColors(Color color)
		{
			details.color = color;
			rewardText.color = color;
			penaltyText.color = color;
		}

		private void SetAcceptButtonVisible(bool isVisible)
		{
			if (isVisible)
			{
				// The label's alpha changes along with the button's active state: opaque when
				// shown, transparent when hidden.
				acceptButtonText.color = new Color(0f, 0f, 0f, 1f);
				AcceptButton.gameObject.SetActive(true);
			}
			else
			{
				acceptButtonText.color = new Color(0f, 0f, 0f, 0f);
				AcceptButton.gameObject.SetActive(false);
			}
		}
	}
}
