/*
 * Shows a count for each social reaction type. Each serialized entry pairs a type with an icon and
 * a text, and the count is stored only as that text. Set writes one count and shows the icon only
 * when the count is non-zero; Clear sets every enum value to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.DaySummary
{
	public class CustomersSummaryViewSocialReactions : MonoBehaviour
	{
		public CanvasGroup CanvasGroup => canvasGroup;

		#region SERIALIZED

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private CustomersSummaryViewSocialReactionCollection socialReactionDatas;

		[SerializeField]
		private Image none;

		#endregion

		public void Set(SocialReactionType socialReactionType, int value)
		{
			// An entry must exist for the type, because Find returns null otherwise and this line
			// then fails; Clear therefore needs an entry for every enum value.
			socialReactionDatas[socialReactionType].Text.SetText(value.ToString());
			socialReactionDatas[socialReactionType].Parent.SetActive(value != 0);

			// The "none" image shows when no entry parses to a value above zero, so all-zero or
			// only negative counts show it.
			if (!socialReactionDatas.HasAnyValueNotEqualZero())
			{
				none.gameObject.SetActive(true);
			}
			else
			{
				none.gameObject.SetActive(false);
			}
		}

		public void Clear()
		{
			foreach (SocialReactionType socialReactionType in Enum.GetValues(typeof(SocialReactionType)).Cast<SocialReactionType>())
			{
				Set(socialReactionType, 0);
			}
		}

		[Serializable]
		private class CustomersSummaryViewSocialReactionCollection : List<CustomersSummaryViewSocialReactionCollection>
		{
			[SerializeField]
			private List<CustomersSummaryViewSocialReactionData> socialReactionDatas;

			public CustomersSummaryViewSocialReactionData this[SocialReactionType socialReactionType] =>
				socialReactionDatas.Find(value => value.SocialReactionType == socialReactionType);

			public bool HasAnyValueNotEqualZero() => socialReactionDatas.Any(value => value.Value > 0);
		}

		[Serializable]
		private class CustomersSummaryViewSocialReactionData
		{
			public SocialReactionType SocialReactionType => socialReactionType;
			public GameObject Parent => image.gameObject;
			public Image Image => image;
			public TextMeshProUGUI Text { get => text; set => text = value; }
			/// <summary>
			/// Parses the displayed text back to an integer; Set always writes an integer, so the
			/// text stays numeric.
			/// </summary>
			public int Value => Convert.ToInt32(Text.text);

			#region SERIALIZED

			[SerializeField]
			private SocialReactionType socialReactionType;

			[SerializeField]
			private Image image;

			[SerializeField]
			private TextMeshProUGUI text;

			#endregion
		}
	}
}
