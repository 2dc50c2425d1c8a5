/*
 * Fills the header panel of a dish info view from DishInfoData. Localization ids go straight to
 * auto-localized labels, and the experience reward is formatted into a template fetched from
 * Localization. The duration label shows only when a duration is present, and the dish score goes
 * to the rating control, which picks the rating's look.
 */
using JetBrains.Annotations;
using Pizza.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	public class GUISushiDishBasicInfo : MonoBehaviour
	{
		#region Constants

		private const string EXP_REWARD_LOC_ID = "DLC_Sushi_dishExpReward";

		#endregion

		#region Fields

		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI headerLabel;
		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI customerTypeLabel;
		[SerializeField, UsedImplicitly] private TMP_Text expRewardLabel;
		[SerializeField, UsedImplicitly] private TMP_Text durationLabel;
		[SerializeField, UsedImplicitly] private TMP_Text moneyRewardLabel;

		[SerializeField, UsedImplicitly] private Image iconImage;

		[SerializeField, UsedImplicitly] private GUISushiDishRatingControl ratingControl;

		#endregion

		#region Methods

		public void FillWithData(DishInfoData data)
		{
			// Assigns the localization id itself, while the experience label below gets text
			// already formatted from Localization.Get.
			headerLabel.text = data.HeaderLocId;
			customerTypeLabel.text = data.CustomerTypeLocId;
			expRewardLabel.text = string.Format(Localization.Get(EXP_REWARD_LOC_ID), data.ExpReward);
			moneyRewardLabel.text = data.MoneyReward.ToString();

			durationLabel.gameObject.SetActive(data.Duration.HasValue);
			// When there is no duration, the text is still computed from 0, but the label is
			// hidden.
			durationLabel.text = GetTimeText(data.Duration ?? 0);

			iconImage.sprite = data.DishSprite;

			ratingControl.Show(data.DishEvaluationData.Score);
		}


		private string GetTimeText(int timeInSeconds)
		{
			// For example, 3725 seconds gives 0 days, 1 hour, 2 minutes and 5 seconds.
			var timeSpan = System.TimeSpan.FromSeconds(timeInSeconds);

			return TimeCounterUI.GetTimeText(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}

		#endregion
	}
}
