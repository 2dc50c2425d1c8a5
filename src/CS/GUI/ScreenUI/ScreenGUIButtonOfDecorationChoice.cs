/*
 * Drives one button in a decoration-choice list. SetData stores a decoration ID (taken from a
 * level value) and a price, and sets the label. The owner registers a callback with
 * SetClickAction, and ClickAction passes this button back to it. The remaining setters switch the
 * lock, selection, highlight and hammer visuals, and the properties expose that state to the
 * owner.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.ScreenUI
{
	[UsedImplicitly]
	public class ScreenGUIButtonOfDecorationChoice : MonoBehaviour
	{
		[SerializeField] private TextButton textButton;
		[SerializeField] private ButtonSpriteSet sBtnSelection;
		[SerializeField] private ButtonColorSet cBtnSelection;
		[SerializeField] private Text txtLevelLockValue;
		[SerializeField] private GameObject highlight;
		[SerializeField] private GameObject goHammer;
		[SerializeField] private GameObject goLock;
		[SerializeField] private TooltipTrigger tooltip;

		private Action<ScreenGUIButtonOfDecorationChoice> onClick;

		public TooltipTrigger Tooltip => tooltip;

		public int DecoID { get; private set; }

		public int DecoPrice { get; private set; }

		public bool IsSelected { get; private set; }

		public bool IsHighlighted { get; private set; }

		public bool IsInteractable => textButton.interactable;

		public void SetData(int decorationLevel, string text, int price)
		{
			DecoID = decorationLevel;

			textButton.SetText(text);

			DecoPrice = price;
		}

		/// <summary>
		/// Disabling shows the lock icon, enables the tooltip and writes lockLevel into both the
		/// lock label and the formatted tooltip text. Enabling hides the lock and tooltip but
		/// leaves the old lock text in place.
		/// </summary>
		public void SetInteractable(bool enabled, int lockLevel = 0)
		{
			textButton.interactable = enabled;
			goLock.SetActive(!enabled);

			if (!tooltip.IsNull())
			{
				tooltip.enabled = !enabled;
				if (!enabled)
				{
					txtLevelLockValue.text = lockLevel.ToString();
					tooltip.localizationId = string.Format(Localization.Get("ui_tip_perk"), lockLevel);
				}
			}
		}

		public void SetClickAction(Action<ScreenGUIButtonOfDecorationChoice> action)
		{
			onClick = action;
		}

		/// <summary>
		/// IsSelected is always recorded, but the sprite and text colour only change while the
		/// button is interactable. A locked button therefore keeps its existing look.
		/// </summary>
		public void SetSelected(bool selected)
		{
			IsSelected = selected;

			if (textButton.interactable)
			{
				textButton.image.sprite = selected ? sBtnSelection.Selected : sBtnSelection.Deselected;
				textButton.TextBaseColor = selected ? cBtnSelection.selectedColor : cBtnSelection.normalColor;
				textButton.Refresh();
			}
		}

		public void SetHighlight(bool on)
		{
			IsHighlighted = on;
			highlight.SetActive(on);
		}

		public void SetDecorationActive(bool active)
		{
			goHammer.SetActive(active);
		}

		/// <summary>
		/// This does nothing until SetClickAction has supplied a callback.
		/// </summary>
		public void ClickAction()
		{
			onClick?.Invoke(this);
		}
	}
}
