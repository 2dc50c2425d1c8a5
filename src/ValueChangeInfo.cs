/*
 * Shows a signed integer change as its magnitude, with an optional plus or minus marker and a
 * highlight or error color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ValueChangeInfo : MonoBehaviour
{
	[SerializeField]
	private GameObject plus;

	[SerializeField]
	private GameObject minus;

	[SerializeField]
	private TextMeshProUGUI tmpValue;

	[SerializeField]
	private GUIStylesheet colors;

	public void SetData(int value)
	{
		// Zero hides the whole element; a later non-zero value shows it again.
		if (value == 0)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		base.gameObject.SetActive(value: true);
		// The sign is carried by the markers and the color, not the text. For example, -5 shows
		// "5" in the error color with the minus marker active.
		tmpValue.text = Mathf.Abs(value).ToString();
		tmpValue.color = ((value > 0) ? colors.highlightColor : colors.errorColor);
		// Both markers are optional and skipped when not assigned.
		if (plus != null)
		{
			plus.SetActive(value > 0);
		}
		if (minus != null)
		{
			minus.SetActive(value < 0f);
		}
	}
}
