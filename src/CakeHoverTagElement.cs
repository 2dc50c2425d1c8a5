/*
 * Shows a localized baking hashtag with a smaller hash sign, plus its intensity as a whole-number
 * percentage.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class CakeHoverTagElement : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI percentValue;

	[SerializeField]
	private TextMeshProUGUI tagName;

	private string hashFormat = "<size={0}>#</size>";

	public void SetData(string tag, float intensity)
	{
		// Intensities below 1 show as "<1"; others are rounded with no decimals, so 12.6 shows
		// "13".
		percentValue.text = ((intensity < 1f) ? "<1" : Mathf.Round(intensity).ToString("F0"));
		// The hash size is 0.875 of the label's font size. The invariant culture keeps the decimal
		// point as "." in the rich-text tag, so a 32-point font gives "<size=28>#</size>".
		tagName.text = string.Format(CultureInfo.InvariantCulture, hashFormat, tagName.fontSize * 0.875f) + Localization.GetBakingHashtag(tag);
	}
}
