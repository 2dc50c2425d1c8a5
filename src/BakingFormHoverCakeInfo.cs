/*
 * Fills a hover panel with a cake's baking time, temperature and slice count. Show activates the
 * panel and writes all three values. Time and temperature each switch between a numeric label and
 * an "unknown" label, chosen by whether the value is zero. Hide deactivates the panel and resets
 * the slice text to "0".
 */
using System;
using TMPro;
using UnityEngine;

public class BakingFormHoverCakeInfo : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI tmpSeconds;

	[SerializeField]
	private TextMeshProUGUI tmpMinutes;

	[SerializeField]
	private TextMeshProUGUI tmpTemperature;

	[SerializeField]
	private TextMeshProUGUI tmpSlicesCount;

	[SerializeField]
	private TextMeshProUGUI tmpUnknownTime;

	[SerializeField]
	private TextMeshProUGUI tmpUnknownTemperature;

	public void Show(float timeInSeconds, float temperature, float sliceCount)
	{
		base.gameObject.SetActive(value: true);
		SetTime(timeInSeconds);
		SetTemperature(temperature);
		tmpSlicesCount.text = sliceCount.ToString();
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		tmpSlicesCount.text = "0";
	}

	/// <summary>
	/// Splits the seconds into whole minutes and the remaining seconds, and shows each label only
	/// when its part is above zero. For example, 120 seconds gives 2 minutes and 0 seconds, so only
	/// the minutes label shows. The text is written even when a label is hidden. The unknown-time
	/// label shows only when the raw input is exactly zero.
	/// </summary>
	private void SetTime(float seconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		tmpSeconds.gameObject.SetActive(timeSpan.Seconds > 0);
		tmpSeconds.text = timeSpan.Seconds.ToString();
		tmpMinutes.gameObject.SetActive(timeSpan.Minutes > 0);
		tmpMinutes.text = timeSpan.Minutes.ToString();
		tmpUnknownTime.gameObject.SetActive(seconds == 0f);
	}

	/// <summary>
	/// The number shows only for a positive temperature and the unknown label only for exactly
	/// zero, so a negative value leaves both hidden.
	/// </summary>
	private void SetTemperature(float temperature)
	{
		tmpTemperature.gameObject.SetActive(temperature > 0f);
		tmpTemperature.text = temperature.ToString();
		tmpUnknownTemperature.gameObject.SetActive(temperature == 0f);
	}
}
