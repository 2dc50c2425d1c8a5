/*
 * One selectable tab of the fast delivery shop, built on a Toggle. Changing the toggle recolours
 * the tab name with the active or inactive gradient and raises SelectionChanged with the tab
 * itself, letting a listener tell the tabs apart. It also exposes which shop tab it stands for,
 * shows a hover marker while the pointer is over it, and toggles a new-item badge.
 */
using System;
using Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shelter.GUI
{
	public class GUIFastDeliveryTab : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		[SerializeField]
		private Toggle toggle;

		[SerializeField]
		private TMP_Text tabName;

		[SerializeField]
		private TMP_ColorGradient activeGradient;

		[SerializeField]
		private TMP_ColorGradient inactiveGradient;

		[SerializeField]
		private Image hoverIndicator;

		[SerializeField]
		private ShelterShopTab tabType;

		[SerializeField]
		private PricesConfigurationData.ShopTab shopTab;

		[SerializeField]
		private GameObject newItemNotification;

		public ShelterShopTab TabType => tabType;

		public PricesConfigurationData.ShopTab ShopTab => shopTab;

		public bool IsSelected
		{
			get
			{
				// Setting this through the Toggle fires onValueChanged, and with it
				// SelectionChanged, whenever the value changes.
				return toggle.isOn;
			}
			set
			{
				toggle.isOn = value;
			}
		}

		public event Action<GUIFastDeliveryTab, bool> SelectionChanged;

		protected virtual void OnValidate()
		{
			if (tabName == null)
			{
				// Editor-time fallback that takes a text component on the same object when none is
				// assigned.
				tabName = GetComponent<TMP_Text>();
			}
		}

		protected virtual void Awake()
		{
			toggle.onValueChanged.AddListener(OnToggleValueChanged);
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				// Hidden at start in sandbox mode. A later SetNewItemNotification(true) can still
				// show it.
				newItemNotification.SetActive(value: false);
			}
		}

		private void OnEnable()
		{
			// Each enable starts with the hover marker off, whatever the pointer state was before.
			hoverIndicator.enabled = false;
		}

		private void OnToggleValueChanged(bool isSelected)
		{
			tabName.colorGradientPreset = (isSelected ? activeGradient : inactiveGradient);
			this.SelectionChanged?.Invoke(this, isSelected);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			hoverIndicator.enabled = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			hoverIndicator.enabled = false;
		}

		public void SetNewItemNotification(bool isAnyNewItemPresent)
		{
			newItemNotification.SetActive(isAnyNewItemPresent);
		}
	}
}
