/*
 * Money monitor variant that writes its value and colour to a TextMeshPro text instead of the base
 * class's UI Text.
 */
using TMPro;
using UnityEngine;

public class GUIMoneyMonitorTMP : GUIMoneyMonitor
{
	[Header("TMP")]
	[SerializeField]
	private TMP_Text text;

	protected override void SetText(string value)
	{
		text.text = value;
	}

	protected override void SetTextColor(Color color)
	{
		text.color = color;
	}
}
