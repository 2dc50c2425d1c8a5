/*
 * Shows one store row for a price entry: its localized label, price and icons, plus a preview
 * sprite for containers. Clicks go to the owner's callback once its check passes. SetData must run
 * before the name, price and affordability getters are read, since they read the labels it fills.
 */
using System;
using Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUIBoxOfStuffButton : IndexedGameObject
	{
		public string LabelID
		{
			get
			{
				return this.label.TextLocID;
			}
		}

		public PricesConfigurationData.PriceData PriceData { get; private set; }

		public Sprite PreviewSprite { get; private set; }

		public string DisplayedName
		{
			get
			{
				return this.label.text;
			}
		}

		public float DisplayedPrice
		{
			get
			{
				return this.price.DisplayedPrice;
			}
		}

		public bool CanAfford
		{
			get
			{
				// A sandbox game state counts as affordable whatever the price label reports.
				return LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) || this.price.CanAfford;
			}
		}

		public void SetData(string stringID, Action<GUIBoxOfStuffButton> clickAction, Predicate<GUIBoxOfStuffButton> checkAction, PricesConfigurationData.PriceData priceData)
		{
			this.label.text = stringID;
			this.PriceData = priceData;
			this.clickAction = clickAction;
			this.checkAction = checkAction;
			ICost content = Game.Configurations.Common.Prices.GetContent(priceData);
			this.price.ShowPrice(content);
			this.SetIcons(content);
		}

		/// <summary>
		/// Only Container content sets a preview sprite, and other content clears it. The
		/// individual icon stays hidden whenever no sprite has been assigned.
		/// </summary>
		private void SetIcons(object content)
		{
			Sprite individualIcon = null;
			Sprite typeIcon = null;
			if (PresentationUtils.GetIcon(content, out individualIcon, out typeIcon))
			{
				this.individualIcon.sprite = individualIcon;
				this.individualIcon.enabled = this.individualIcon.sprite;
			}
			this.individualIcon.enabled = (this.individualIcon.sprite != null);
			this.typeIcon.enabled = false;
			if (content is Container)
			{
				this.PreviewSprite = (content as Container).bigPicture;
				return;
			}
			this.PreviewSprite = null;
		}

		public void Click()
		{
			// With no check the click action runs directly; otherwise it runs only when the check
			// returns true.
			if (this.checkAction == null || (this.checkAction != null && this.checkAction(this)))
			{
				Action<GUIBoxOfStuffButton> action = this.clickAction;
				if (action == null)
				{
					return;
				}
				action(this);
			}
		}

		public void SetHighlighted(bool highlighted)
		{
			this.backgroundImage.sprite = (highlighted ? this.highlightedBg : this.standardBg);
		}

		/// <summary>
		/// Toggles just the content child, and only when its state differs, so the row keeps its
		/// place in the layout.
		/// </summary>
		public void SetVisible(bool visible)
		{
			if (this.contentParent.activeSelf != visible)
			{
				this.contentParent.SetActive(visible);
			}
		}

		public void Highlight(bool on)
		{
			this.tutorialHighlight.SetActive(on);
		}

		private Action<GUIBoxOfStuffButton> clickAction;

		private Predicate<GUIBoxOfStuffButton> checkAction;

		public Button button;

		[SerializeField]
		private AutoLocalizedText label;

		[SerializeField]
		private Image individualIcon;

		[SerializeField]
		private Image typeIcon;

		[SerializeField]
		private Image backgroundImage;

		[SerializeField]
		private Sprite standardBg;

		[SerializeField]
		private Sprite highlightedBg;

		[SerializeField]
		private GUIPriceLabel price;

		[SerializeField]
		private GameObject contentParent;

		public Transform top;

		public Transform bottom;

		public GameObject tutorialHighlight;
	}
}
