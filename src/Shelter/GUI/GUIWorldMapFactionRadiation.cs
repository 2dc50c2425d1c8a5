/*
 * Horizontal gauge for a faction's radiation preference. SetData maps radiation values onto 0–1
 * anchors over the configured min–max range and places each pointer at its value, optionally
 * colouring it by whether it falls in the preferred range. It then sizes the two "bad" fills and
 * the mask that shows the preferred band.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LanleTix;

namespace Shelter.GUI
{
	public class GUIWorldMapFactionRadiation : MonoBehaviour
	{
		[Serializable]
		public class Pointer
		{
			public RectTransform rect;
			public TMP_Text valueText;
			public bool changeColorBasedOnPreferredRadiation = false;
		}

		// Asign in editor
		[SerializeField] private RectTransform maskTransform = null;
		[SerializeField] private RectTransform goodRadTransform = null;
		[SerializeField] private Image firstBadFill = null;
		[SerializeField] private Image secondBadFill = null;
		[SerializeField] private List<Pointer> pointers = null;
		[SerializeField] private TMP_Text minRadiationValueText = null;
		[SerializeField] private TMP_Text maxRadiationValueText = null;

		private int MinFactionRadiation => Game.Configurations.Shelter.Factions.MinFactionRadiation;

		public void SetData(int factionMinPreferredRadiation, int factionMaxPreferredRadiation, List<int> pointerValues)
		{
			minRadiationValueText.text = MinFactionRadiation.ToString();
			maxRadiationValueText.text = Game.Configurations.Shelter.Factions.MaxFactionRadiation.ToString();
			// The +1 makes the range inclusive. Example: min 0, max 9 gives 10, so a value of 5
			// maps to 0.5 and the max maps to 0.9 rather than the right edge.
			int radDiff = Game.Configurations.Shelter.Factions.MaxFactionRadiation - Game.Configurations.Shelter.Factions.MinFactionRadiation + 1;

			for (int p = 0; p < pointers.Count; p++)
			{
				// If there are fewer values than pointers, this logs and leaves the rest unmoved.
				// Extra values are ignored.
				if (pointerValues.Count <= p)
				{
					Debug.LogError("Pointer values mismatch", this);
					break;
				}

				Pointer ptr = pointers[p];
				int rad = pointerValues[p];
				ptr.valueText.text = rad.ToString();

				if (ptr.changeColorBasedOnPreferredRadiation)
				{
					ptr.valueText.colorGradientPreset = rad >= factionMinPreferredRadiation && rad <= factionMaxPreferredRadiation ? Game.Configurations.Shelter.UI.GoodGreenTMPColor : Game.Configurations.Shelter.UI.BadRedTMPColor;
				}

				float normalizedRad = (rad - MinFactionRadiation) / (float)radDiff;
				// With equal min and max anchor x and a zero anchored x, the pointer sits exactly
				// at the normalized fraction of the bar.
				ptr.rect.anchorMin = ptr.rect.anchorMin.With(x: normalizedRad);
				ptr.rect.anchorMax = ptr.rect.anchorMax.With(x: normalizedRad);
				ptr.rect.anchoredPosition = ptr.rect.anchoredPosition.With(x: 0f);
			}

			float normalizedMinRad = (factionMinPreferredRadiation - MinFactionRadiation) / (float)radDiff;
			float normalizedMaxRad = (factionMaxPreferredRadiation - MinFactionRadiation) / (float)radDiff;
			// The left fill covers the range below the preferred minimum and the right fill covers
			// the range above the preferred maximum.
			firstBadFill.fillAmount = normalizedMinRad;
			secondBadFill.fillAmount = 1 - normalizedMaxRad;
			// The good-radiation graphic is taken out of the mask while the mask is re-anchored,
			// then put back. SetParent keeps world position by default, so the graphic stays
			// aligned with the full bar and the mask only reveals the preferred slice.
			goodRadTransform.SetParent(firstBadFill.transform.parent);
			maskTransform.anchorMin = maskTransform.anchorMin.With(x: normalizedMinRad);
			maskTransform.anchorMax = maskTransform.anchorMax.With(x: normalizedMaxRad);
			// A zero width offset makes the mask span exactly between its two anchors.
			maskTransform.sizeDelta = maskTransform.sizeDelta.With(x: 0f);
			maskTransform.anchoredPosition = maskTransform.anchoredPosition.With(x: 0f);
			goodRadTransform.SetParent(maskTransform);
		}
	}
}
