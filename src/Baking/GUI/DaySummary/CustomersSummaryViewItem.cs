/*
 * Draws one customer row of the day summary. Set copies a prepared data object into texts, colors
 * and icons, and Update then alternates which reaction group is visible. The quality and
 * decoration groups share one timer that counts up and down. Each time the timer drops below zero
 * the visible group swaps, and its alpha is the timer times fadeSpeed, clamped to 0 to 1.
 * CustomersSummaryViewItemData is the plain carrier the summary view fills.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.DaySummary
{
	public class CustomersSummaryViewItem : MonoBehaviour
	{
		#region SERIALIZED

		[SerializeField]
		private Image background;

		[SerializeField]
		private TextMeshProUGUI id;

		[SerializeField]
		private FormattedHashTagsArea hashTagsArea;

		[SerializeField]
		private TextMeshProUGUI portions;

		[SerializeField]
		private Color portionsDefaultColor;

		[SerializeField]
		private Color portionsCustomColor;

		[SerializeField]
		private Image cookiesPreferences;

		[SerializeField]
		private Image cakePreferences;

		[SerializeField]
		private Color preferencesDefaultColor;

		[SerializeField]
		private Color preferencesCustomColor;

		[SerializeField]
		private TextMeshProUGUI income;

		[SerializeField]
		private Color incomeDefaultColor;

		[SerializeField]
		private Color incomeCustomColor;

		[SerializeField]
		private Image incomeNone;

		[SerializeField]
		private CustomersSummaryViewSocialReactions socialQualityReactions;

		[SerializeField]
		private CustomersSummaryViewSocialReactions socialDecorationReactions;

		[SerializeField]
		private TextMeshProUGUI score;

		[SerializeField]
		private Image scoreNone;

		[SerializeField]
		private float timeBetweenFade = 4f;

		[SerializeField]
		private float fadeSpeed = 2f;

		#endregion

		#region NON_SERIALIZED

		/// <summary>
		/// Fade state shared by ProcessTimer and ProcessReactionFade: the timer, which group is
		/// showing, and the count direction (1 up, -1 down).
		/// </summary>
		private float timer = 0;
		private bool isShowDecorationPhase = false;
		private int timerMultipler = 1;

		#endregion

		public void Set(CustomersSummaryViewItemData data)
		{
			background.color = data.BackgroundColor;
			id.SetText($"{data.Id}");
			hashTagsArea.CreateTags(data.Hashtags);
			// Portions use the default color only when both preferences are set, that is, when the
			// pastries were bought; otherwise they use the custom color.
			portions.color = data.CookiesPreferences != null && data.CakePreferences != null
				? portionsDefaultColor
				: portionsCustomColor;
			portions.SetText($"{data.Portions}");
			// A null preference (nothing bought) shows its icon in the custom color, true shows it
			// in the default color, and false hides it.
			cookiesPreferences.color = data.CookiesPreferences == null
				? preferencesCustomColor
				: preferencesDefaultColor;
			cakePreferences.color = data.CakePreferences == null
				? preferencesCustomColor
				: preferencesDefaultColor;
			cookiesPreferences.gameObject.SetActive(data.CookiesPreferences ?? true);
			cakePreferences.gameObject.SetActive(data.CakePreferences ?? true);
			// Income is parsed back from its string; values above zero get the default color, zero
			// or less the custom one.
			income.color = Convert.ToInt32(data.Income) > 0 ? incomeDefaultColor : incomeCustomColor;
			income.SetText($"{data.Income}");

			score.SetText($"{data.Score}");

			bool isGameStateBaking = GameManager.Me.GameState == GameState.Baking;
			income.gameObject.SetActive(isGameStateBaking);
			incomeNone.gameObject.SetActive(!isGameStateBaking);
			score.gameObject.SetActive(isGameStateBaking);
			scoreNone.gameObject.SetActive(!isGameStateBaking);

			foreach (KeyValuePair<SocialReactionType, int> socialQualityReaction in data
				.SocialQualityReactions)
			{
				socialQualityReactions.Set(socialQualityReaction.Key, socialQualityReaction.Value);
			}

			foreach (KeyValuePair<SocialReactionType, int> KeyValuePair in data.SocialDecorationReactions)
			{
				socialDecorationReactions.Set(KeyValuePair.Key, KeyValuePair.Value);
			}

			// Starting at timeBetweenFade puts the timer past the turn point, so the first frame
			// switches to counting down and quality starts fully visible. With 4 and fadeSpeed 2,
			// quality alpha stays 1 until the timer drops under 0.5 and reaches 0 at 0.
			// Decorations then rise to full by 0.5 and hold until 2, where the count turns.
			timer = timeBetweenFade;
		}

		#region UNITY

		private void Update()
		{
			ProcessReactionFade();
		}

		private void ProcessReactionFade()
		{
			ProcessTimer();

			if (isShowDecorationPhase)
			{
				socialQualityReactions.CanvasGroup.alpha = 0;
				socialDecorationReactions.CanvasGroup.alpha = Mathf.Clamp01(timer * fadeSpeed);
			}
			else
			{
				socialQualityReactions.CanvasGroup.alpha = Mathf.Clamp01(timer * fadeSpeed);
				socialDecorationReactions.CanvasGroup.alpha = 0;
			}
		}

		private void ProcessTimer()
		{
			timer += Time.deltaTime * timerMultipler;

			// Dropping below zero while counting down ends a phase: the direction reverses and the
			// shown group swaps.
			if (timer < 0 && timerMultipler == -1)
			{
				timerMultipler = 1;
				isShowDecorationPhase = !isShowDecorationPhase;
			}

			// Counting up past half of timeBetweenFade turns the count downward, so each later
			// phase lasts about timeBetweenFade seconds (0 up to 2 and back down with 4).
			if (timer > timeBetweenFade / 2 && timerMultipler == 1)
			{
				timerMultipler = -1;
			}
		}

		#endregion

		/// <summary>
		/// Carrier for one row. Null preferences mean nothing was bought, Income and Score are
		/// preformatted strings, and Income must parse as an integer for Set.
		/// </summary>
		public class CustomersSummaryViewItemData
		{
			public Color BackgroundColor { get; set; }
			public string Id { get; set; }
			public List<string> Hashtags { get; set; }
			public string Portions { get; set; }
			public bool? CookiesPreferences { get; set; }
			public bool? CakePreferences { get; set; }
			public string Income { get; set; }
			public Dictionary<SocialReactionType, int> SocialQualityReactions { get; set; }
			public Dictionary<SocialReactionType, int> SocialDecorationReactions { get; set; }
			public string Score { get; set; }
			public float FadeTime { get; set; }
		}
	}
}
