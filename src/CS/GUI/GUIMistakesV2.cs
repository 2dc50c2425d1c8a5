/*
 * Builds the three-column mistakes panel (taste, technical and temperature) and its hover tooltip.
 * SetMistakeGUI turns each kind's worst entries into three slots held in parallel reason and
 * product-ID arrays, chooses the perfect or imperfect view for each segment, and hands icons and
 * Show*Info callbacks to the segment. Hovering a slot calls the matching Show*Info, which builds
 * the tooltip text from those arrays and turns on per-frame repositioning in Update; HideInfo
 * turns it off. SetMistakeGUI must run before any Show*Info call, because the slot index reads
 * those arrays directly.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Recipes;
using Recipes.Scoring;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using LanleTix;


namespace CS.GUI
{
	public class GUIMistakesV2 : MonoBehaviour
	{
		[SerializeField] private GUIStylesheet stylesheet;

		[Header("Settings")]
		public UnityEngine.RectTransform TasteInfoTransform;
		public AutoLocalizedText TasteInfoText;

		/// <summary>
		/// These are fractions of the screen size. At 1920x1080 with 0.005, the tooltip sits 9.6 px
		/// left of and 5.4 px above the pointer or selection.
		/// </summary>
		[Range(0,1)]
		public float InfoXOffsetInScreenWidthPercent = 0.005f;
		[Range(0, 1)]
		public float InfoYOffsetInScreenHeightPercent = 0.005f;
		public Color ProductNameInPanelInfoColor = Color.yellow;

		[Header("Taste")]
		[SerializeField] private GUIMistakesSegment tasteSegment;
		[Header("Technical")]
		[SerializeField] private GUIMistakesSegment technicalSegment;
		[Header("Temperature")]
		[SerializeField] private GUIMistakesSegment temperatureSegment;

		[SerializeField] private Button closeButton;
		[SerializeField] private Sprite UnhealthyProductSprite;
		/// <summary>
		/// This ID is appended to product_ when the tooltip title is looked up, so the unhealthy
		/// slot uses the key product_UNHEALTHY.
		/// </summary>
		[SerializeField] private string UnhealthyProductStringID = "UNHEALTHY";
		/// <summary>
		/// An entry in unwantedProductsIDs equal to this value gets the unhealthy sprite and string
		/// key instead of a product group lookup.
		/// </summary>
		public static int UnhealthyProductID = Int32.MinValue;

		private bool isTooltipVisible = false;
		/// <summary>
		/// Each segment shows three slots, and all per-slot arrays are allocated at this size.
		/// </summary>
		private const int mistakesColumnsCount = 3;

		/// <summary>
		/// The per-kind arrays are indexed by slot 0..2 and rebuilt by each setter; a product entry
		/// of "-1" marks an empty slot.
		/// </summary>
		private Recipes.Scoring.ComponentDetailedScore.TasteFaultReason[] tasteReasons;
		private string[] tasteProducts;

		private Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails[] technicalReasons;
		private string[] technicalProducts;

		private Recipes.Scoring.ComponentDetailedScore.TemperatureFaultReason [] temperatureReasons;
		private string[] temperatureProducts;

		private void Update()
		{
			if (isTooltipVisible)
			{
				RefreshTooltipPosition();
			}
		}

		/// <summary>
		/// This overload calls all three setters without null checks, so none of the arrays passed
		/// in may be null.
		/// </summary>
		public void SetMistakeGUI(
			string comp1,
			Recipes.Scoring.ComponentDetailedScore.WorstTaste[] taste,
			string comp2,
			Recipes.Scoring.ComponentDetailedScore.WorstTechnic[] technical,
			string comp3,
			Recipes.Scoring.ComponentDetailedScore.WorstTemperature[] temperature,
			int[] unwantedProductsIDs)
		{
			SetTasteMistakes(comp1, taste);
			SetTechnicalMistakes(comp2, technical, unwantedProductsIDs);
			SetTemperatureMistakes(comp3, temperature);

		}

		public void Toggle(bool state)
		{
			if(state)
			{
				Show();
			}
			else
			{
				HideMistakeGUI();
			}
		}

		/// <summary>
		/// The tooltip is hidden first, so Update stops moving it before the panel goes inactive.
		/// </summary>
		public void HideMistakeGUI()
		{
			HideInfo();
			Hide();
		}

		public void Show()
		{
			gameObject.SetActive(true);
			// Every element frame is cleared each time the panel is shown.
			HideAllHighlights();
		}

		private void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// A null component score skips its segment entirely, so that segment keeps its view, icons
		/// and arrays from the previous call.
		/// </summary>
		public void SetMistakeGUI(Recipes.Scoring.ComponentDetailedScore taste, Recipes.Scoring.ComponentDetailedScore technical, Recipes.Scoring.ComponentDetailedScore temperature, int[] unwantedProductsIDs)
		{
			if (taste != null)
			{
				SetTasteMistakes(taste.ComponentBasicData.ComponentID.ToString(), taste.Worst3Tastes);
			}

			if (technical != null)
			{
				SetTechnicalMistakes(technical.ComponentBasicData.ComponentID.ToString(), technical.Worst3Technics, unwantedProductsIDs);
			}

			if (temperature != null)
			{
				SetTemperatureMistakes(temperature.ComponentBasicData.ComponentID.ToString(), temperature.Worst3Temperatures);
			}
		}

		private Vector3 InfoPanelOffsetPosition()
		{
			return new Vector3(-Screen.width * InfoXOffsetInScreenWidthPercent, Screen.height * InfoYOffsetInScreenHeightPercent, 0.0f);
		}

		private void RefreshTooltipPosition()
		{
			// In joystick mode the tooltip is anchored to the currently selected object, so a
			// selection must exist while the tooltip is visible.
			if(!Game.Input.JoystickControl)
				TasteInfoTransform.position = Input.mousePosition + InfoPanelOffsetPosition();
			else
				TasteInfoTransform.position = EventSystem.current.currentSelectedGameObject.transform.position + InfoPanelOffsetPosition();
		}

		public void OkButton()
		{
			HideMistakeGUI();
		}

		private void HideAllHighlights()
		{
			tasteSegment.HideAllHighlights();
			technicalSegment.HideAllHighlights();
			temperatureSegment.HideAllHighlights();
		}

		public void HideInfo()
		{
			TasteInfoTransform.gameObject.SetActive(false);
			isTooltipVisible = false;
		}

		private void SetTasteMistakes(string compID, Recipes.Scoring.ComponentDetailedScore.WorstTaste[] taste)
		{
			tasteReasons = new Recipes.Scoring.ComponentDetailedScore.TasteFaultReason[mistakesColumnsCount];
			tasteProducts = new string[mistakesColumnsCount];
			Sprite[] tasteIcon = new Sprite[mistakesColumnsCount];

			// Only the first entry decides: the result is perfect when there is no first entry, it
			// is null, or its Id is -1. For example, [null, X] counts as perfect.
			bool perfectTaste = taste.Length == 0 || taste[0] == null || taste[0].Id == -1;

			tasteSegment.TogglePerfectView(perfectTaste);
			// Slots are filled from up to three entries. A null entry keeps a null icon and gets
			// reason None with product "-1".
			for (int i = 0; i < mistakesColumnsCount && i < taste.Length; i++)
			{
				if (taste[i] != null)
				{
					tasteIcon[i] = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(taste[i].Id).icon;
					tasteReasons[i] = taste[i].Reason;
					tasteProducts[i] = taste[i].Id.ToString();
				}
				else
				{
					tasteReasons[i] = Recipes.Scoring.ComponentDetailedScore.TasteFaultReason.None;
					tasteProducts[i] = "-1";
				}
			}

			// Slots past the input length are padded; for example, two entries leave slot 2 as
			// None with "-1" and a null icon.
			for (int i = taste.Length; i < mistakesColumnsCount; i++)
			{
				tasteReasons[i] = Recipes.Scoring.ComponentDetailedScore.TasteFaultReason.None;
				tasteProducts[i] = "-1";
			}

			// Perfect segments skip SetData, so their elements keep the icons and hover actions
			// from any earlier call.
			if (!perfectTaste)
			{
				tasteSegment.SetData(compID, tasteIcon, ShowTasteInfo, HideInfo);
			}

		}

		/// <summary>
		/// The taste argument is a slot index 0..2. The first line is the product name in
		/// ProductNameInPanelInfoColor. The second line is chosen by reason: the four TooMuch
		/// values share one text and the four TooLow values share another.
		/// </summary>
		public void ShowTasteInfo(int taste)
		{
			string info = Localization.Get("product_" + tasteProducts[taste]).FormatColor(ProductNameInPanelInfoColor) + "\n";

			switch (tasteReasons[taste])
			{
				case ComponentDetailedScore.TasteFaultReason.CompletelyTooMuch:
				case ComponentDetailedScore.TasteFaultReason.HighlyTooMuch:
				case ComponentDetailedScore.TasteFaultReason.AverageTooMuch:
				case ComponentDetailedScore.TasteFaultReason.LittleTooMuch:
					info += Localization.Get("TOO_MUCH");
					break;
				case ComponentDetailedScore.TasteFaultReason.Perfect:
					info += Localization.Get("");
					break;
				case ComponentDetailedScore.TasteFaultReason.LittleTooLow:
				case ComponentDetailedScore.TasteFaultReason.AverageTooLow:
				case ComponentDetailedScore.TasteFaultReason.HiglyTooLow:
				case ComponentDetailedScore.TasteFaultReason.CompletelyTooLow:
					info += Localization.Get("NOT_ENOUGHT");
					break;
				case ComponentDetailedScore.TasteFaultReason.None:
					info += Localization.Get("");
					break;
				case ComponentDetailedScore.TasteFaultReason.Unwanted:
					info += Localization.Get("UNWANTED_PRODUCT");
					break;
				default:
					break;
			}

			TasteInfoText.text = info;
			RefreshTooltipPosition();
			TasteInfoTransform.gameObject.SetActive(true);
			isTooltipVisible = true;
		}

		private void SetTechnicalMistakes(string compID, Recipes.Scoring.ComponentDetailedScore.WorstTechnic[] technical, int[] unwantedProductsIDs)
		{
			technicalReasons = new Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails[mistakesColumnsCount];
			technicalProducts = new string[mistakesColumnsCount];
			Sprite[] technIcon = new Sprite[mistakesColumnsCount];

			// Unwanted products fill the first slots and technical entries fill the rest. For
			// example, 2 unwanted IDs take slots 0 and 1 and put technical[0] in slot 2, while 3
			// or more leave no room for technical entries.
			int unwantedProductsCount = Mathf.Clamp(unwantedProductsIDs.Length, 0, mistakesColumnsCount);
			// The result is perfect only when there is no first technical entry and no unwanted
			// product.
			bool perfectTechnic = (technical.Length == 0 || technical[0] == null) && unwantedProductsCount == 0;

			technicalSegment.TogglePerfectView(perfectTechnic);

			for (int i = 0; i < mistakesColumnsCount && i < unwantedProductsIDs.Length; i++)
			{
				if (unwantedProductsIDs[i] == UnhealthyProductID)
				{
					// The unhealthy marker uses its own sprite and string key instead of a product
					// group.
					technIcon[i] = UnhealthyProductSprite;
					technicalReasons[i] = new Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails() { UnhealthyProductValue = 0.0f };
					technicalProducts[i] = UnhealthyProductStringID;
				}
				else
				{
					technIcon[i] = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(unwantedProductsIDs[i]).icon;
					// An UnwantedProductValue of 0 passes ShouldConsiderMistakeValue, so
					// ShowTechnicalInfo adds the unwanted-product line for this slot.
					technicalReasons[i] = new Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails() { UnwantedProductValue = 0.0f };
					technicalProducts[i] = unwantedProductsIDs[i].ToString();
				}
			}

			// Here i counts technical entries, while the slot written is i +
			// unwantedProductsCount.
			for (int i = 0; i < mistakesColumnsCount - unwantedProductsCount; i++)
			{
				if (technical.Length > i && technical[i] != null)
				{
					technIcon[i + unwantedProductsCount] = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(technical[i].Id).icon;
					// A missing BadTech is replaced by a new BadTechnicDetails, so
					// ShowTechnicalInfo can read its fields without a null check.
					if (technical[i].BadTech != null)
					{
						technicalReasons[i + unwantedProductsCount] = technical[i].BadTech;
					}
					else
					{
						technicalReasons[i + unwantedProductsCount] = new Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails();
					}

					technicalProducts[i + unwantedProductsCount] = technical[i].Id.ToString();
				}
				else
				{
					technicalReasons[i + unwantedProductsCount] = new Recipes.Scoring.ComponentDetailedScore.BadTechnicDetails();
					technicalProducts[i + unwantedProductsCount] = "-1";
				}
			}
			if (!perfectTechnic)
			{
				technicalSegment.SetData(compID, technIcon, ShowTechnicalInfo, HideInfo);
			}
		}

		/// <summary>
		/// Adds one line for each BadTechnicDetails value that passes ShouldConsiderMistakeValue,
		/// always in the order cut, amount, appliance, unwanted, missing. Several lines can appear
		/// at once.
		/// </summary>
		public void ShowTechnicalInfo(int technical)
		{
			string info = Localization.Get("product_" + technicalProducts[technical]).FormatColor(ProductNameInPanelInfoColor);

			if (ShouldConsiderMistakeValue(technicalReasons[technical].BadlyChoopedPortionsValue))
			{
				info += '\n';
				info += Localization.Get("BAD_CUT");
			}

			if (ShouldConsiderMistakeValue(technicalReasons[technical].UsedBadAmoutOfProductValue))
			{
				info += '\n';
				info += Localization.Get("BAD_AMOUNT");
			}

			if (ShouldConsiderMistakeValue(technicalReasons[technical].BadKitchenApplianceValue))
			{
				info += '\n';
				info += Localization.Get("WR_KITCHEN_APP");
			}

			if (ShouldConsiderMistakeValue(technicalReasons[technical].UnwantedProductValue))
			{
				info += '\n';
				info += Localization.Get("UNWANTED_PRODUCT");
			}

			if (ShouldConsiderMistakeValue(technicalReasons[technical].MissingProductValue))
			{
				info += '\n';
				info += Localization.Get("MISSING_PRDCT");
			}

			TasteInfoText.text = info;
			RefreshTooltipPosition();
			TasteInfoTransform.gameObject.SetActive(true);
			isTooltipVisible = true;
		}

		private void SetTemperatureMistakes(string compID, Recipes.Scoring.ComponentDetailedScore.WorstTemperature[] temperature)
		{
			temperatureReasons = new Recipes.Scoring.ComponentDetailedScore.TemperatureFaultReason[mistakesColumnsCount];
			temperatureProducts = new string[mistakesColumnsCount];
			Sprite[] temperatureIcon = new Sprite[mistakesColumnsCount];

			// Only the first entry decides; unlike the taste check, an Id of -1 does not count as
			// perfect here.
			bool perfectTemperature = temperature.Length == 0 || temperature[0] == null;

			temperatureSegment.TogglePerfectView(perfectTemperature);
			for (int i = 0; i < mistakesColumnsCount && i < temperature.Length; i++)
			{
				if (temperature[i] != null)
				{
					temperatureIcon[i] = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(temperature[i].Id).icon;
					temperatureReasons[i] = temperature[i].Reason;
					temperatureProducts[i] = temperature[i].Id.ToString();
				}
				else
				{
					temperatureReasons[i] = Recipes.Scoring.ComponentDetailedScore.TemperatureFaultReason.None;
					temperatureProducts[i] = "-1";
				}
			}

			for (int i = temperature.Length; i < mistakesColumnsCount; i++)
			{
				temperatureReasons[i] = Recipes.Scoring.ComponentDetailedScore.TemperatureFaultReason.None;
				temperatureProducts[i] = "-1";
			}

			if (!perfectTemperature)
			{
				temperatureSegment.SetData(compID, temperatureIcon, ShowTemperaturInfo, HideInfo);
			}
		}

		public void ShowTemperaturInfo(int temperature)
		{
			// Uses the same layout as the taste info: the name line first, then the text chosen by
			// the temperature reason.
			string info = Localization.Get("product_" + temperatureProducts[temperature]).FormatColor(ProductNameInPanelInfoColor) + "\n";

			switch (temperatureReasons[temperature])
			{
				case ComponentDetailedScore.TemperatureFaultReason.None:
					info += Localization.Get("");
					break;
				case ComponentDetailedScore.TemperatureFaultReason.TooHot:
					info += Localization.Get("TOO_HOT");
					break;
				case ComponentDetailedScore.TemperatureFaultReason.TooCold:
					info += Localization.Get("TOO_COLD");
					break;
				default:
					break;
			}
			TasteInfoText.text = info;
			RefreshTooltipPosition();
			TasteInfoTransform.gameObject.SetActive(true);
			isTooltipVisible = true;
		}

		/// <summary>
		/// Comparison for sorting taste lists with the larger weighted fault first. For example, an
		/// entry with Score 0.5 and weight 2 sums to 1.0, and one with Score 0.8 and weight 1 sums
		/// to 0.2, so the first list returns -1 and sorts ahead. Equal sums return 1.
		/// </summary>
		public static int HelperTasteSortMethod(Recipes.Scoring.ComponentDetailedScore.WorstTaste[] WT1, Recipes.Scoring.ComponentDetailedScore.WorstTaste[] WT2)
		{
			float score1 = TasteScoreToCompare(WT1);
			float score2 = TasteScoreToCompare(WT2);
			if (score1 > score2)
			{
				return -1;
			}
			else
			{//score2 >= score1
				return 1;
			}
		}

		private static float TasteScoreToCompare(Recipes.Scoring.ComponentDetailedScore.WorstTaste[] WT)
		{
			float score = 0.0f;
			// Sums (1 - Score) * ScoreWeight over the entries; every element of WT must be
			// non-null, since t.Id is read directly.
			foreach (Recipes.Scoring.ComponentDetailedScore.WorstTaste t in WT)
			{
				// for items that "left_space"
				if (t.Id != -1)
				{
					score += (1.0f - t.Score) * t.ScoreWeight;
				}
			}
			return score;
		}

		/// <summary>
		/// Helper function to "resize" list to table with exact size of n. If there is not enough elements in list, fill table with default objects
		/// </summary>
		/// <typeparam name="T"> type of list and table elements </typeparam>
		/// <param name="n"> output table elements count </param>
		public static T[] ListToNElementTab<T>(List<T> list, int n)
		{
			// A list longer than n is cut to its first n items; for example, [a, b] with n = 3
			// gives [a, b, default].
			T[] res = new T[n];
			for (int i = 0; i < n; i++)
			{
				if (list.Count > i)
				{
					res[i] = list[i];
				}
				else
				{
					res[i] = default(T);
				}
			}

			return res;
		}

		private bool ShouldConsiderMistakeValue(float value)
		{
			// A value counts as a mistake when it is below 1 and is not the -1 placeholder; for
			// example, 0 and 0.7 count, while 1 and -1 do not.
			return value < 1.0f && value != -1.0f;
		}

		public List<Selectable> GetSelectables()
		{
			// The order is taste, technical and temperature elements, then this panel's close
			// button; the dish summary appends its own close button after these.
			var selectables = new List<Selectable>();
			selectables.AddRange(tasteSegment.Selectables);
			selectables.AddRange(technicalSegment.Selectables);
			selectables.AddRange(temperatureSegment.Selectables);
			selectables.Add(closeButton);

			return selectables;
		}
	}
}
