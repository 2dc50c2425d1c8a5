/*
 * Drives the hover header: name label, icon with an optional outline, and a heat display built
 * from green/red fill bars, a rim colour and a "burnt" overlay. Update recomputes heat every frame
 * from the tracked part, mass-weighted across the other parts when a list is given, and eases the
 * overlay alpha toward the target that SetHeat chooses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIHoverProductHeader : MonoBehaviour
{
	public AutoLocalizedTextMeshProUGUI nameLabel;

	public Image productIcon;

	public Image separator;

	public Image nameBackground;

	public Image backgroundRim;

	public Image burntBackground;

	[SerializeField]
	private Image greenBar;

	[SerializeField]
	private Image redBar;

	public Color greenLow;

	public Color greenHigh;

	public Color redLow;

	public Color redHigh;

	private ProductPart trackedProductPart;

	private float burntBackgroundAlpha;

	private List<ProductPart> otherTracked = new List<ProductPart>();

	private void Start()
	{
	}

	private void OnEnable()
	{
		burntBackground.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		if ((bool)trackedProductPart)
		{
			// Null only when tracking was set without a list; an empty list takes the weighted
			// path and gives the same value.
			if (otherTracked == null)
			{
				SetHeat(trackedProductPart.GetSummarizedHeat());
			}
			else
			{
				float totalMass = trackedProductPart.GetMass();
				float weightedHeat = trackedProductPart.GetSummarizedHeat() * totalMass;
				foreach (ProductPart item in otherTracked)
				{
					if (item != null)
					{
						float mass = item.GetMass();
						totalMass += mass;
						item.GetSummarizedHeat();
						weightedHeat += item.GetSummarizedHeat() * mass;
					}
				}
				// E.g. 1 kg at 100 plus 3 kg at 200 gives (100+600)/4 = 175; with zero total mass
				// the sum is left undivided.
				if (totalMass > 0f)
				{
					weightedHeat /= totalMass;
				}
				SetHeat(weightedHeat);
			}
		}
		Color color = burntBackground.color;
		// Moves 30% of the remaining distance to the target alpha each frame.
		color.a = Mathf.Lerp(color.a, burntBackgroundAlpha, 0.3f);
		burntBackground.color = color;
	}

	public void SetTrackedProductPart(ProductPart pp, List<ProductPart> others = null)
	{
		trackedProductPart = pp;
		otherTracked = others;
	}

	public void SetIcon(Sprite s)
	{
		if (s != null)
		{
			productIcon.gameObject.SetActive(value: true);
			productIcon.sprite = s;
		}
		else
		{
			productIcon.gameObject.SetActive(value: false);
		}
	}

	public void SetContour(bool visible)
	{
		foreach (Outline outline in productIcon.GetComponents<Outline>())
		{
			outline.enabled = visible;
		}
	}

	/// <summary>
	/// Each 100 of heat fills one bar: heat 150 gives green 1.5, which Image clamps to full, and
	/// red 0.5. Above 199 the overlay becomes fully opaque and the method returns before the rim is
	/// updated; from 180 to 199 the target alpha pulses between -0.2 and 0.6 once per second.
	/// </summary>
	public void SetHeat(float heat)
	{
		bool isHeated = heat > 0.01f;
		separator.gameObject.SetActive(!isHeated);
		nameBackground.gameObject.SetActive(isHeated);
		// Heated parts get white text on the dark name background; otherwise the text is dark grey
		// over the separator.
		nameLabel.color = (isHeated ? Color.white : new Color(0.2f, 0.2f, 0.2f));
		float fill = heat * 0.01f;
		greenBar.fillAmount = fill;
		redBar.fillAmount = fill - 1f;
		if (heat > 199f)
		{
			if (!burntBackground.gameObject.activeSelf)
			{
				burntBackground.gameObject.SetActive(value: true);
				burntBackground.color = Color.white;
			}
			burntBackgroundAlpha = 1f;
			return;
		}
		backgroundRim.color = GetRimColor(heat);
		if (heat < 180f)
		{
			if (burntBackground.gameObject.activeSelf)
			{
				burntBackground.gameObject.SetActive(value: false);
			}
			return;
		}
		if (!burntBackground.gameObject.activeSelf)
		{
			burntBackground.gameObject.SetActive(value: true);
			burntBackground.color = new Color(1f, 1f, 1f, 0f);
		}
		burntBackgroundAlpha = 0.2f + Mathf.Sin(Time.unscaledTime * (float)Math.PI * 2f) * 0.4f;
	}

	/// <summary>
	/// Only two rim colours are used, with a split at 100.
	/// </summary>
	private Color GetRimColor(float heat)
	{
		if (heat < 100f)
		{
			return greenLow;
		}
		return redLow;
	}
}
