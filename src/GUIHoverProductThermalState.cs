/*
 * Shows the tracked part's temperature as a colour and its thermal "goodness" as icons.
 * SetTrackedProductPart sets an initial colour from the temperature range, averaged over the extra
 * parts when given. Each frame Update then recolours, leaning toward the neighbouring range in the
 * direction the part's temperature moved since lastTemperature, which is resampled every 3
 * seconds, and refreshes the icons. Icons are switched off on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GUIHoverProductThermalState : MonoBehaviour
{
	public Image productTemperatureImage;

	private ProductPart tracked;

	/// <summary>
	/// Snapshot of the tracked part's own temperature, refreshed at most every 3 s and compared
	/// with the current value to tell heating from cooling.
	/// </summary>
	private float lastTemperature;

	[SerializeField]
	private GameObject goodnessIconsParent;

	/// <summary>
	/// Indexed by the byte value of TemperatureRange.
	/// </summary>
	[SerializeField]
	private Color[] temperatureColors;

	/// <summary>
	/// Indices 0, 1 and 2 serve values below about 100, 100 and up, and the approach to 200.
	/// </summary>
	[SerializeField]
	private Color[] goodnessColors;

	/// <summary>
	/// Paired by index with iconsOrder; the shorter of the two lists bounds the loop.
	/// </summary>
	[SerializeField]
	private List<GoodnesType> goodnessOrder;

	[SerializeField]
	private List<Image> iconsOrder;

	[SerializeField]
	private GameObject mainPanel;

	private List<ProductPart> otherTracked = new List<ProductPart>();

	private float lastTemperatureUpdateTime;

	[SerializeField]
	private bool blinkWhenHeating = true;

	private bool AnyIconActive => iconsOrder.Any((Image x) => x.gameObject.activeSelf);

	private void Update()
	{
		if ((bool)tracked)
		{
			UpdateTemperature(tracked, otherTracked);
			GoodnessesUpdate();
			if (Time.unscaledTime - lastTemperatureUpdateTime > 3f)
			{
				lastTemperatureUpdateTime = Time.unscaledTime;
				lastTemperature = tracked.Temperature;
			}
		}
	}

	public void SetTrackedProductPart(ProductPart pp, List<ProductPart> others = null)
	{
		tracked = pp;
		otherTracked = others;
		if ((bool)tracked)
		{
			if (others == null)
			{
				SetTemperature(pp);
				lastTemperature = pp.Temperature;
				return;
			}
			// Unlike UpdateTemperature this is an unweighted mean, e.g. 100 and 200 give 150, and
			// lastTemperature is not set on this path.
			float averageTemperature = pp.Temperature;
			foreach (ProductPart other in others)
			{
				averageTemperature += other.Temperature;
			}
			averageTemperature /= 1 + others.Count;
			SetTemperatureRange(ProductPart.GetTemperatureRange(averageTemperature));
			return;
		}
		// Grey marks "nothing tracked".
		productTemperatureImage.color = Color.grey;
	}

	private void UpdateTemperature(ProductPart pp, List<ProductPart> others = null)
	{
		float temperature = 0f;
		if (others == null)
		{
			temperature = pp.Temperature;
		}
		else
		{
			float totalMass = pp.GetMass();
			float weightedTemperature = pp.Temperature * totalMass;
			foreach (ProductPart other in others)
			{
				float mass = other.GetMass();
				totalMass += mass;
				weightedTemperature += other.Temperature * mass;
			}
			if (totalMass > 0f)
			{
				weightedTemperature /= totalMass;
			}
			temperature = weightedTemperature;
		}
		byte currentRange = (byte)ProductPart.GetTemperatureRange(temperature);
		float fuzzyTemperatureRange = PresentationUtils.GetFuzzyTemperatureRange(temperature);
		int lowerRange = Mathf.FloorToInt(fuzzyTemperatureRange);
		int upperRange = Mathf.CeilToInt(fuzzyTemperatureRange);
		int nearestRange = Mathf.RoundToInt(fuzzyTemperatureRange);
		int leaningRange = -1;
		// Rising temperature leans to the upper range, falling temperature to the lower, and
		// steady temperature to the current one; only pp's own temperature is compared, not the
		// weighted value.
		leaningRange = ((pp.Temperature - lastTemperature > 0f) ? upperRange : ((!(pp.Temperature - lastTemperature < 0f)) ? currentRange : lowerRange));
		float rangeFraction = fuzzyTemperatureRange - lowerRange;
		float blendSpread = Mathf.Abs(fuzzyTemperatureRange - nearestRange) * 0.7f;
		// While leaning away from the current range the colour is blended between the two
		// neighbours. E.g. fuzzy 2.3 gives a fraction of 0.3 and a spread of 0.21; the blends sit
		// at 0.09 and 0.51, and the final lerp at 0.3 lands at about 0.216.
		if (currentRange != leaningRange)
		{
			// Guards both indices against the colour table, falling back to white.
			if (lowerRange >= 0 && upperRange < temperatureColors.Length)
			{
				Color lowerColor = temperatureColors[lowerRange];
				Color upperColor = temperatureColors[upperRange];
				Color lowerBlend = Color.Lerp(lowerColor, upperColor, rangeFraction - blendSpread);
				Color upperBlend = Color.Lerp(lowerColor, upperColor, rangeFraction + blendSpread);
				productTemperatureImage.color = Color.Lerp(lowerBlend, upperBlend, rangeFraction);
			}
			else
			{
				productTemperatureImage.color = Color.white;
			}
		}
		else
		{
			// Otherwise the colour eases 20% per frame toward the colour of the current range.
			productTemperatureImage.color = Color.Lerp(productTemperatureImage.color, temperatureColors[currentRange], 0.2f);
		}
	}

	public void SetTemperature(ProductPart pp)
	{
		SetTemperatureRange(pp.TemperatureRange);
	}

	/// <summary>
	/// Ranges beyond the colour table show white instead of throwing.
	/// </summary>
	public void SetTemperatureRange(TemperatureRange tr)
	{
		byte b = (byte)tr;
		try
		{
			productTemperatureImage.color = temperatureColors[b];
		}
		catch (IndexOutOfRangeException)
		{
			productTemperatureImage.color = Color.white;
		}
	}

	private void GoodnessesUpdate()
	{
		for (int i = 0; i < goodnessOrder.Count && i < iconsOrder.Count; i++)
		{
			float averageVisualValue = tracked.stats.thermalGoodness.GetAverageVisualValue(goodnessOrder[i]);
			bool isActive = averageVisualValue > 0.001f;
			iconsOrder[i].gameObject.SetActive(isActive);
			if (isActive && blinkWhenHeating)
			{
				Color color;
				Color color2;
				if (averageVisualValue >= 199f)
				{
					color = (color2 = goodnessColors[2]);
				}
				// From 180 the blend is squared: 190 gives 0.5, then 0.25, and the two colours sit
				// at 0.175 and 0.325 of the way from colour 1 to colour 2.
				if (averageVisualValue >= 180f)
				{
					float blend = (averageVisualValue - 180f) / 20f;
					blend *= blend;
					float distanceFromWhole = Mathf.Abs(blend - Mathf.Round(blend));
					color = Color.Lerp(goodnessColors[1], goodnessColors[2], blend - 0.3f * distanceFromWhole);
					color2 = Color.Lerp(goodnessColors[1], goodnessColors[2], blend + 0.3f * distanceFromWhole);
				}
				else if (averageVisualValue >= 100.3f)
				{
					color = (color2 = goodnessColors[1]);
				}
				else if ((double)averageVisualValue > 99.7)
				{
					color = goodnessColors[0];
					color2 = goodnessColors[1];
				}
				else
				{
					color = (color2 = goodnessColors[0]);
				}
				// The sine swings between the two colours once per second, and the icon eases 30%
				// per frame toward that point.
				iconsOrder[i].color = Color.Lerp(iconsOrder[i].color, Color.Lerp(color, color2, 0.5f + Mathf.Sin(Time.unscaledTime * (float)Math.PI * 2f) * 0.5f), 0.3f);
			}
		}
		// Both containers are shown only while at least one icon is active.
		if (goodnessIconsParent != null)
		{
			goodnessIconsParent.SetActive(AnyIconActive);
		}
		if (mainPanel != null)
		{
			mainPanel.SetActive(AnyIconActive);
		}
	}

	private void OnDisable()
	{
		foreach (Image icons in iconsOrder)
		{
			icons.gameObject.SetActive(value: false);
		}
	}
}
