/*
 * Fills three rows of mistake icons from a dish's scoring data and explains a hovered icon in one
 * shared tooltip. SetMistakeGUI stores a reason and a product key for every icon slot of each row.
 * The Show...Info methods, called with a slot index, turn those stored values into localized text.
 * While the tooltip is visible it follows the mouse every frame, or follows a position pushed in
 * from outside while AllowInternalInputHandle is set. A row whose first entry is missing counts as
 * perfect and turns on its optional perfect view.
 */
using System;
using CS.GUI;
using LanleTix;
using Recipes.Scoring;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Shelter.GUI
{
	/// <summary>
	/// Mistakes panel of the shelter dish review: three rows of mistake icons (taste, technical,
	/// temperature) and one shared tooltip that follows the mouse, or with a gamepad the
	/// highlighted icon.
	/// </summary>
	public class GUIMistakes : MonoBehaviour
	{
		/// <summary>
		/// These are the icon slots per row. Their count decides how many mistakes a row can show,
		/// and the indices passed to the Show...Info methods refer to these arrays.
		/// </summary>
		public GUIMistakeElement[] TasteImages;
		public GUIMistakeElement[] TechnicalImages;
		public GUIMistakeElement[] TemperatureImages;

		[Header("Perfect views")]
		[SerializeField] private GameObject tastePerfectView;
		[SerializeField] private GameObject technicalPerfectView;
		[SerializeField] private GameObject temperaturePerfectView;

		[Header("Tooltip")]
		public RectTransform TasteInfoTransform;
		public AutoLocalizedText TasteInfoText;

		/// <summary>
		/// The tooltip offset is a fraction of the screen size. The x part is subtracted, so the
		/// tooltip sits left of and above its anchor; for example, 0.005 of a 1920-pixel-wide
		/// screen is 9.6 pixels.
		/// </summary>
		[Range(0, 1)]
		public float InfoXOffsetInScreenWidthPercent = 0.005f;
		[Range(0, 1)]
		public float InfoYOffsetInScreenHeightPercent = 0.005f;
		public Color ProductNameInPanelInfoColor = Color.yellow;

		[SerializeField] private Sprite UnhealthyProductSprite;
		/// <summary>
		/// This is the product key for the unhealthy slot; ShowTechnicalInfo prefixes it with
		/// "product_" to look up the name.
		/// </summary>
		[SerializeField] private string UnhealthyProductStringID = "UNHEALTHY";

		private bool isTooltipVisible;
		private bool allowInternalInputHandle;
		private Vector3 joystickTasteInfoPanelPosition;
		/// <summary>
		/// Holds the icon whose tooltip is open; set by ShowTooltip and cleared by HideInfo.
		/// </summary>
		private GUIMistakeElement highlighted;

		/// <summary>
		/// These per-slot arrays start empty and are rebuilt with one entry per icon slot on every
		/// SetMistakeGUI; a product key of "-1" marks an empty slot.
		/// </summary>
		private ComponentDetailedScore.TasteFaultReason[] tasteReasons = new ComponentDetailedScore.TasteFaultReason[0];
		private string[] tasteProducts = new string[0];

		private ComponentDetailedScore.BadTechnicDetails[] technicalReasons = new ComponentDetailedScore.BadTechnicDetails[0];
		private string[] technicalProducts = new string[0];

		private ComponentDetailedScore.TemperatureFaultReason[] temperatureReasons = new ComponentDetailedScore.TemperatureFaultReason[0];
		private string[] temperatureProducts = new string[0];

		/// <summary>
		/// While set, the owning window drives the tooltip position through
		/// JoystickTasteInfoPanelPosition instead of the mouse.
		/// </summary>
		public bool AllowInternalInputHandle
		{
			set { allowInternalInputHandle = value; }
		}

		/// <summary>
		/// World position of the mistake icon shown last, or of the selected object when none is.
		/// </summary>
		public Vector3 HighlightPosition
		{
			get
			{
				if (highlighted != null)
				{
					return highlighted.transform.position;
				}

				// With no icon shown, the position falls back to the event system's selected
				// object, and then to the tooltip itself when nothing is selected or there is no
				// event system.
				GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
				return selected != null ? selected.transform.position : TasteInfoTransform.position;
			}
		}

		public Vector3 JoystickTasteInfoPanelPosition
		{
			set
			{
				joystickTasteInfoPanelPosition = value;
				// The tooltip moves at once only while visible; otherwise the stored position is
				// used by the next ShowInfo.
				if (isTooltipVisible)
				{
					RefreshTooltipPosition();
				}
			}
		}

		private void Update()
		{
			if (isTooltipVisible)
			{
				RefreshTooltipPosition();
			}
		}

		/// <summary>
		/// Each row is filled independently and resets its reasons and product keys, so a later
		/// call fully replaces the previous dish's data.
		/// </summary>
		public void SetMistakeGUI(
			string comp1,
			ComponentDetailedScore.WorstTaste[] taste,
			string comp2,
			ComponentDetailedScore.WorstTechnic[] technical,
			string comp3,
			ComponentDetailedScore.WorstTemperature[] temperature,
			int[] unwantedProductsIDs)
		{
			// The caller passes null arrays when the dish has no component of that kind.
			SetTasteMistakes(taste ?? new ComponentDetailedScore.WorstTaste[0]);
			SetTechnicalMistakes(technical ?? new ComponentDetailedScore.WorstTechnic[0], unwantedProductsIDs ?? new int[0]);
			SetTemperatureMistakes(temperature ?? new ComponentDetailedScore.WorstTemperature[0]);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			// Showing the panel turns off every icon frame, so no highlight carries over from an
			// earlier review.
			HideAllHighlights();
		}

		public void ShowInfo()
		{
			TasteInfoTransform.gameObject.SetActive(true);
			isTooltipVisible = true;
			RefreshTooltipPosition();
		}

		public void HideInfo()
		{
			TasteInfoTransform.gameObject.SetActive(false);
			isTooltipVisible = false;
			highlighted = null;
		}

		private Vector3 InfoPanelOffsetPosition()
		{
			return new Vector3(-Screen.width * InfoXOffsetInScreenWidthPercent, Screen.height * InfoYOffsetInScreenHeightPercent, 0.0f);
		}

		private void RefreshTooltipPosition()
		{
			if (allowInternalInputHandle)
			{
				TasteInfoTransform.position = joystickTasteInfoPanelPosition + InfoPanelOffsetPosition();
			}
			else
			{
				TasteInfoTransform.position = Input.mousePosition + InfoPanelOffsetPosition();
			}
		}

		private void HideAllHighlights()
		{
			HideHighlights(TasteImages);
			HideHighlights(TechnicalImages);
			HideHighlights(TemperatureImages);
		}

		private static void HideHighlights(GUIMistakeElement[] elements)
		{
			foreach (GUIMistakeElement element in elements)
			{
				element.Frame.enabled = false;
			}
		}

		private static void TogglePerfectView(GameObject perfectView, bool perfect)
		{
			if (perfectView != null)
			{
				perfectView.SetActive(perfect);
			}
		}

		private static Sprite ProductIcon(int id)
		{
			return TemporalSingleton<ProductsManager>.Me.GetProductGroup(id).icon;
		}

		private void SetTasteMistakes(ComponentDetailedScore.WorstTaste[] taste)
		{
			int count = TasteImages.Length;
			tasteReasons = new ComponentDetailedScore.TasteFaultReason[count];
			tasteProducts = new string[count];

			// Taste is perfect when there are no entries or the first one is null or has Id -1; in
			// that case every slot is cleared, even if later entries hold data.
			bool perfectTaste = taste.Length == 0 || taste[0] == null || taste[0].Id == -1;
			TogglePerfectView(tastePerfectView, perfectTaste);

			for (int i = 0; i < count; i++)
			{
				Sprite icon = null;
				// Slots past the end of the data, or with a null or Id -1 entry, get no icon,
				// reason None and key "-1"; for example, 2 entries for 3 slots fill slots 0 and 1.
				if (!perfectTaste && i < taste.Length && taste[i] != null && taste[i].Id != -1)
				{
					icon = ProductIcon(taste[i].Id);
					tasteReasons[i] = taste[i].Reason;
					tasteProducts[i] = taste[i].Id.ToString();
				}
				else
				{
					tasteReasons[i] = ComponentDetailedScore.TasteFaultReason.None;
					tasteProducts[i] = "-1";
				}

				TasteImages[i].SetIcon(icon);
			}
		}

		private void SetTechnicalMistakes(ComponentDetailedScore.WorstTechnic[] technical, int[] unwantedProductsIDs)
		{
			int count = TechnicalImages.Length;
			technicalReasons = new ComponentDetailedScore.BadTechnicDetails[count];
			technicalProducts = new string[count];
			Sprite[] icons = new Sprite[count];

			// Unwanted products take the first icons, technical mistakes the ones after them.
			int unwantedProductsCount = Mathf.Clamp(unwantedProductsIDs.Length, 0, count);
			// Clamping to the slot count means that 5 unwanted products in 4 slots fill all 4 and
			// leave no room for technical mistakes. The row is perfect only when neither kind is
			// present.
			bool perfectTechnic = (technical.Length == 0 || technical[0] == null) && unwantedProductsCount == 0;
			TogglePerfectView(technicalPerfectView, perfectTechnic);

			for (int i = 0; i < unwantedProductsCount; i++)
			{
				// The unhealthy marker gets its own sprite and key. Other unwanted products get
				// UnwantedProductValue 0, which ShouldConsiderMistakeValue accepts, so their
				// tooltip lists the unwanted-product line.
				if (unwantedProductsIDs[i] == GUIMistakesV2.UnhealthyProductID)
				{
					icons[i] = UnhealthyProductSprite;
					technicalReasons[i] = new ComponentDetailedScore.BadTechnicDetails() { UnhealthyProductValue = 0.0f };
					technicalProducts[i] = UnhealthyProductStringID;
				}
				else
				{
					icons[i] = ProductIcon(unwantedProductsIDs[i]);
					technicalReasons[i] = new ComponentDetailedScore.BadTechnicDetails() { UnwantedProductValue = 0.0f };
					technicalProducts[i] = unwantedProductsIDs[i].ToString();
				}
			}

			// Technical mistake i goes to slot i + unwantedProductsCount; for example, with 1
			// unwanted product, mistake 0 lands in slot 1.
			for (int i = 0; i < count - unwantedProductsCount; i++)
			{
				int column = i + unwantedProductsCount;
				if (i < technical.Length && technical[i] != null)
				{
					icons[column] = ProductIcon(technical[i].Id);
					// A null BadTech is replaced with a new details object, so ShowTechnicalInfo
					// always has fields to read.
					technicalReasons[column] = technical[i].BadTech ?? new ComponentDetailedScore.BadTechnicDetails();
					technicalProducts[column] = technical[i].Id.ToString();
				}
				else
				{
					technicalReasons[column] = new ComponentDetailedScore.BadTechnicDetails();
					technicalProducts[column] = "-1";
				}
			}

			// Icons are gathered first and applied in one pass; slots without data get a null
			// icon.
			for (int i = 0; i < count; i++)
			{
				TechnicalImages[i].SetIcon(icons[i]);
			}
		}

		private void SetTemperatureMistakes(ComponentDetailedScore.WorstTemperature[] temperature)
		{
			int count = TemperatureImages.Length;
			temperatureReasons = new ComponentDetailedScore.TemperatureFaultReason[count];
			temperatureProducts = new string[count];

			// Temperature has no Id -1 check. The row is perfect only when empty or starting with
			// null, and later non-null entries still fill their slots.
			bool perfectTemperature = temperature.Length == 0 || temperature[0] == null;
			TogglePerfectView(temperaturePerfectView, perfectTemperature);

			for (int i = 0; i < count; i++)
			{
				Sprite icon = null;
				if (i < temperature.Length && temperature[i] != null)
				{
					icon = ProductIcon(temperature[i].Id);
					temperatureReasons[i] = temperature[i].Reason;
					temperatureProducts[i] = temperature[i].Id.ToString();
				}
				else
				{
					temperatureReasons[i] = ComponentDetailedScore.TemperatureFaultReason.None;
					temperatureProducts[i] = "-1";
				}

				TemperatureImages[i].SetIcon(icon);
			}
		}

		public void ShowTasteInfo(int taste)
		{
			// The tooltip shows the product name in the highlight colour, then a line with the
			// fault direction. The four too-much grades share one text, the four too-low grades
			// share another, and any other reason leaves the second line empty.
			string info = Localization.Get("product_" + tasteProducts[taste]).FormatColor(ProductNameInPanelInfoColor) + "\n";

			switch (tasteReasons[taste])
			{
				case ComponentDetailedScore.TasteFaultReason.CompletelyTooMuch:
				case ComponentDetailedScore.TasteFaultReason.HighlyTooMuch:
				case ComponentDetailedScore.TasteFaultReason.AverageTooMuch:
				case ComponentDetailedScore.TasteFaultReason.LittleTooMuch:
					info += Localization.Get("TOO_MUCH");
					break;
				case ComponentDetailedScore.TasteFaultReason.LittleTooLow:
				case ComponentDetailedScore.TasteFaultReason.AverageTooLow:
				case ComponentDetailedScore.TasteFaultReason.HiglyTooLow:
				case ComponentDetailedScore.TasteFaultReason.CompletelyTooLow:
					info += Localization.Get("NOT_ENOUGHT");
					break;
				case ComponentDetailedScore.TasteFaultReason.Unwanted:
					info += Localization.Get("UNWANTED_PRODUCT");
					break;
				default:
					break;
			}

			ShowTooltip(TasteImages[taste], info);
		}

		public void ShowTechnicalInfo(int technical)
		{
			ComponentDetailedScore.BadTechnicDetails reason = technicalReasons[technical];
			string info = Localization.Get("product_" + technicalProducts[technical]).FormatColor(ProductNameInPanelInfoColor);

			// Each reason field adds its own line, so one product can list several faults.
			if (ShouldConsiderMistakeValue(reason.BadlyChoopedPortionsValue))
			{
				info += '\n' + Localization.Get("BAD_CUT");
			}

			if (ShouldConsiderMistakeValue(reason.UsedBadAmoutOfProductValue))
			{
				info += '\n' + Localization.Get("BAD_AMOUNT");
			}

			if (ShouldConsiderMistakeValue(reason.BadKitchenApplianceValue))
			{
				info += '\n' + Localization.Get("WR_KITCHEN_APP");
			}

			if (ShouldConsiderMistakeValue(reason.UnwantedProductValue))
			{
				info += '\n' + Localization.Get("UNWANTED_PRODUCT");
			}

			if (ShouldConsiderMistakeValue(reason.MissingProductValue))
			{
				info += '\n' + Localization.Get("MISSING_PRDCT");
			}

			ShowTooltip(TechnicalImages[technical], info);
		}

		public void ShowTemperaturInfo(int temperature)
		{
			string info = Localization.Get("product_" + temperatureProducts[temperature]).FormatColor(ProductNameInPanelInfoColor) + "\n";

			// Only TooHot and TooCold add text; any other reason leaves just the name and a
			// trailing newline.
			switch (temperatureReasons[temperature])
			{
				case ComponentDetailedScore.TemperatureFaultReason.TooHot:
					info += Localization.Get("TOO_HOT");
					break;
				case ComponentDetailedScore.TemperatureFaultReason.TooCold:
					info += Localization.Get("TOO_COLD");
					break;
				default:
					break;
			}

			ShowTooltip(TemperatureImages[temperature], info);
		}

		private void ShowTooltip(GUIMistakeElement element, string info)
		{
			// Remembering the element lets HighlightPosition report its position while the tooltip
			// is open.
			highlighted = element;
			TasteInfoText.text = info;
			ShowInfo();
		}

		/// <summary>
		/// For example, 0 and 0.4 count as mistakes, while -1, 1 and 1.5 do not.
		/// </summary>
		private static bool ShouldConsiderMistakeValue(float value)
		{
			// -1 means no data; values at or above 1 count as no mistake.
			return value < 1.0f && value != -1.0f;
		}
	}
}
