/*
 * A single row in the caravan trade list. It displays one GUICaravanTradeListElementData (icon,
 * name, price, quantity, radiation and extra text) and turns input into selection and then into
 * the entry's action. SetData moves the DataChanged subscription to the new data, and for
 * caravan-owned entries also the player cash subscription, before redrawing. After that, data
 * changes redraw the whole row, while cash changes only recolour the price. A non-joystick click
 * selects the row first and acts on the next click. With a joystick, selection comes through
 * OnSelect instead. Acting is gated by the lock flag, the presence of data and the data's own
 * CanPerformAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using WI;

namespace Shelter.GUI.CaravanTrade
{
	public class GUICaravanTradeListElement : MonoBehaviour, ISelectHandler
	{
		[SerializeField] private Button button = null;
		[SerializeField] private Image itemIcon = null;
		[SerializeField] private TMP_Text itemQuantity = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI itemName = null;
		[SerializeField] private GameObject radiationGroup = null;
		[SerializeField] private TMP_Text radiationLevel = null;
		[Tooltip("For things like product weight")]
		[SerializeField] private TMP_Text extrasShortText = null;
		[Tooltip("For short descriptions. Exclusive with radiation.")]
		[SerializeField] private TMP_Text extrasLongText = null;
		[SerializeField] private Image selectionIndicator = null;
		[SerializeField] private Image newItemIndicator = null;
		[Header("Price")]
		[SerializeField] private TMP_Text itemPrice = null;
		[SerializeField] private TMP_ColorGradient canAffordGradient = null;
		[SerializeField] private TMP_ColorGradient cantAffordGradient = null;
		[SerializeField] private Image priceBg = null;
		[SerializeField] private Sprite priceBgOk = null;
		[SerializeField] private Sprite priceBgCant = null;
		[SerializeField] private Sprite priceBgPromo = null;
		[SerializeField] private List<GameObject> toDisableOnSandbox = null;

		private bool isSelected = false;
		/// <summary>
		/// Set only through SetActionLock. It blocks the action but leaves the row's visuals
		/// unchanged.
		/// </summary>
		private bool isLocked = false;

		public event System.Action<GUICaravanTradeListElement, bool> IsSelectedChanged;
		/// <summary>
		/// Does not fire with priority change, only with list changes.
		/// </summary>
		public event System.Action PriorityInListChanged;
		public event System.Action DataSet;

		public GUICaravanTradeListElementData Data { get; private set; }

		/// <summary>
		/// Setting the same value returns early, so IsSelectedChanged fires only on a real change
		/// and the indicator always matches the flag.
		/// </summary>
		public bool IsSelected
		{
			get => isSelected;
			set
			{
				if (isSelected == value) { return; }
				isSelected = value;
				selectionIndicator.enabled = value;
				IsSelectedChanged?.Invoke(this, value);
			}
		}

		public Button Button => button;

		public int PriorityInList { get; private set; }

		/// <summary>
		/// The sandbox check runs once, here, so objects hidden in sandbox stay as they were set at
		/// Awake.
		/// </summary>
		protected void Awake()
		{
			button.onClick.AddListener(OnClick);
			foreach (GameObject go in toDisableOnSandbox)
				go.SetActive(!GameManager.Me.GameState.HasFlag(GameState.Sandbox));
		}

		private void OnClick()
		{
			// Joystick clicks are ignored. With a joystick, selection arrives through OnSelect and
			// the action has to come through the public TryPerformAction.
			if (Game.Input.CurrentControllerType == Rewired.ControllerType.Joystick) { return; }

			// The first click on an unselected row only selects it. Only a click on a row that is
			// already selected runs the action.
			if (!isSelected)
			{
				IsSelected = true;
				return;
			}

			TryPerformAction();
		}

		public void TryPerformAction() { if (CanPerformAction()) { Data.Action(); } }

		public bool CanPerformAction() { return !isLocked && Data != null && Data.CanPerformAction(); }

		public void SetData(GUICaravanTradeListElementData data)
		{
			// Resets the priority without raising PriorityInListChanged.
			PriorityInList = 0;

			// The old data's handlers must be removed before Data is replaced. Otherwise changes
			// to the old data or to cash would keep redrawing this row.
			if (Data != null)
			{
				Data.DataChanged -= Data_DataChanged;
				PlayerStats.Me.OnCashChanged -= PlayerStats_OnCashChanged;
			}

			Data = data;
			// Passing null unbinds the row but leaves whatever it last drew on screen.
			if (data == null) { return; }

			// DataSet fires after Data is assigned but before the subscriptions and the redraw, so
			// listeners see the new Data while the visuals are still the old ones.
			DataSet?.Invoke();
			Data.DataChanged += Data_DataChanged;
			// Only caravan-owned entries compare their price with player cash in CanAfford, so
			// only they need to react to cash changes.
			if (data.Ownership == ShopItemOwnership.Caravan)
			{
				PlayerStats.Me.OnCashChanged += PlayerStats_OnCashChanged;
			}

			UpdateGUI(data);
		}

		public void SetActionLock(bool isLocked) { this.isLocked = isLocked; }

		public void SetPriorityInList(int priority)
		{
			PriorityInList = priority;
			PriorityInListChanged?.Invoke();
		}

		public void SetDefaultPriorityInList() { SetPriorityInList(0); }

		private void UpdateGUI(GUICaravanTradeListElementData data)
		{
			itemIcon.sprite = data.Icon;
			itemName.text = data.NameLocId;
			// The "N0" format adds group separators and drops decimals, e.g. 12345 becomes
			// "12,345" under an English culture.
			itemPrice.text = data.DiscountedPrice.ToString("N0");
			selectionIndicator.enabled = isSelected;
			// The short text hides its whole GameObject when empty, while the long text only
			// disables the text component.
			extrasShortText.gameObject.SetActive(!string.IsNullOrEmpty(data.ExtrasShort));
			extrasShortText.text = data.ExtrasShort;
			extrasLongText.enabled = !string.IsNullOrEmpty(data.ExtrasLong);
			extrasLongText.text = data.ExtrasLong;
			// The group is hidden when the level equals NO_RAD (0). The number is still written
			// either way.
			radiationGroup.SetActive(data.RadiationLevel != GUICaravanTradeListElementData.NO_RAD);
			radiationLevel.text = data.RadiationLevel.ToString();

			// The count is hidden both for entries that are not counted at all and for infinite
			// stock (Quantity of -1).
			if (!data.IsQuantifiable || data.IsInfinite)
			{
				itemQuantity.enabled = false;
			}
			else
			{
				itemQuantity.text = data.Quantity.ToString();
				itemQuantity.enabled = true;
			}

			newItemIndicator.enabled = data.Ownership == ShopItemOwnership.Caravan && data.IsNew;

			UpdatePriceBg();
		}

		/// <summary>
		/// The promo sprite is used only when the entry is both affordable and discounted. An
		/// unaffordable discounted entry shows the "can't" look.
		/// </summary>
		private void UpdatePriceBg()
		{
			if (Data == null) { return; }

			if (Data.CanAfford())
			{
				priceBg.sprite = Data.IsDiscounted ? priceBgPromo : priceBgOk;
				itemPrice.colorGradientPreset = canAffordGradient;
			}
			else
			{
				priceBg.sprite = priceBgCant;
				itemPrice.colorGradientPreset = cantAffordGradient;
			}
		}

		private void Data_DataChanged(GUICaravanTradeListElementData data) { UpdateGUI(Data); }

		private void CaravanTradeService_CaravanMoneyChanged(float caravanMoney) { UpdatePriceBg(); }

		private void PlayerStats_OnCashChanged(float moneyDelta, PlayerStats.CashType cashType) { UpdatePriceBg(); }

		/// <summary>
		/// Only with a joystick does UI navigation focus select the row. Mouse users select by
		/// clicking.
		/// </summary>
		public void OnSelect(BaseEventData eventData) { if (Game.Input.CurrentControllerType == Rewired.ControllerType.Joystick) { IsSelected = true; } }
	}
}
