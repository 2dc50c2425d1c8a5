/*
 * Popup for picking how many units to buy or sell. Show sets up a whole-number slider from 1 to
 * the capped maximum and shows the running total of count times the rounded unit cost. Accept
 * hands the chosen count to the caller's callback and then hides. The popup has no Update of its
 * own: HandleInput reads the accept, cancel and joystick axis input each time the owner calls it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;

namespace Shelter.GUI.CaravanTrade
{
	public class GUICaravanTradeQuantityPopup : MonoBehaviour
	{
		/// <summary>
		/// Slider units added per HandleInput call at full stick deflection.
		/// </summary>
		private const float JOYSTICK_SLIDER_SPEED = 0.5f;
		/// <summary>
		/// Upper bound on how many units can be picked at once, whatever max the caller passes.
		/// </summary>
		private const int SANE_MAX_VAL = 100;

		[SerializeField] private Slider slider = null;
		[SerializeField] private Button cancelButton = null;
		[SerializeField] private Button acceptButton = null;
		[SerializeField] private TMP_Text totalValue = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI buySellTitle = null;
		[SerializeField] private AutoLocalizedTextMeshProUGUI itemName = null;
		[SerializeField] private TMP_Text countText = null;
		[SerializeField] private TMP_Text maxText = null;
		[SerializeField] private Button increaseValueButton = null;
		[SerializeField] private Button decreaseValueButton = null;
		[SerializeField] private List<GameObject> objectsToDisableInSandbox = null;

		private Action<int> onAccept;
		private int costPerItem;
		private bool isBuying;
		/// <summary>
		/// A float accumulator for joystick movement, since the whole-number slider rounds each
		/// assignment. At 0.5 per call, two calls at full tilt move one step.
		/// </summary>
		private float sliderValue;

		public event Action Shown;
		public event Action Hidden;

		public bool IsActive => gameObject.activeSelf;
		public GUICaravanTradeListElementData ElementData { get; private set; }

		protected void Awake()
		{
			cancelButton.onClick.AddListener(Hide);
			acceptButton.onClick.AddListener(Accept);
			slider.onValueChanged.AddListener(CountChanged);
			// The slider clamps these steps to its range, so they stop at 1 and at the maximum.
			increaseValueButton.onClick.AddListener(() => { slider.value++; });
			decreaseValueButton.onClick.AddListener(() => { slider.value--; });
		}

		public void HandleInput()
		{
			// Joystick and non-joystick input use different accept and cancel bindings.
			InputButton acceptButton = Game.Input.JoystickControl ? Game.Input.ShelterFastDeliveryAccept : Game.Input.UIAccept2;
			InputButton cancelButton = Game.Input.JoystickControl ? Game.Input.ShelterFastDeliveryBack : Game.Input.UICancel;

			if (acceptButton.GetButtonDown())
			{
				Accept();
			}
			else if (cancelButton.GetButtonDown())
			{
				Hide();
			}

			if (Game.Input.JoystickControl)
			{
				sliderValue += Game.Input.UIHorizontal.GetAxisRaw() * JOYSTICK_SLIDER_SPEED;
				// Clamped to the slider range so the accumulator cannot build up past either end
				// and lag on reversal.
				sliderValue = sliderValue > slider.maxValue ? slider.maxValue : sliderValue < slider.minValue ? slider.minValue : sliderValue;
				slider.value = sliderValue;
			}
		}

		public void Show(GUICaravanTradeListElementData element, string headerLocId, string itemNameLocId, int max, float costPerItem, Action<int> onAccept, bool isBuying)
		{
			ElementData = element;

			// Example: max 250 becomes 100. The slider's max is at least 1, while maxText shows
			// the capped value itself, so max 0 gives a 1..1 slider and "0" on the label.
			max = Mathf.Min(SANE_MAX_VAL, max);

			buySellTitle.text = headerLocId;
			// The unit cost is rounded once, e.g. 2.6 becomes 3, so the total is count times the
			// rounded value.
			this.costPerItem = Mathf.RoundToInt(costPerItem);
			slider.wholeNumbers = true;
			slider.minValue = 1f;
			slider.maxValue = Mathf.Max(1, max);
			slider.value = 1f;
			sliderValue = 1f;
			// Called directly because setting the slider to a value it already holds does not
			// raise onValueChanged, and the texts would keep their previous values.
			CountChanged(1);
			maxText.text = max.ToString();
			itemName.text = itemNameLocId;
			this.onAccept = onAccept;
			this.isBuying = isBuying;

			foreach (GameObject go in objectsToDisableInSandbox)
				go.SetActive(!GameManager.Me.GameState.HasFlag(GameState.Sandbox));

			gameObject.SetActive(true);
			Shown?.Invoke();
		}

		public void Show(GUICaravanTradeListElementData element, string headerLocId, string itemNameLocId, float costPerItem, Action<int> onAccept, bool isBuying)
		{
			Show(element, headerLocId, itemNameLocId, SANE_MAX_VAL, costPerItem, onAccept, isBuying);
		}

		/// <summary>
		/// The IsActive guard makes Hidden fire only once. Clearing onAccept stops a stale callback
		/// from running after the popup closes.
		/// </summary>
		public void Hide()
		{
			if (IsActive)
			{
				onAccept = null;
				gameObject.SetActive(false);
				Hidden?.Invoke();
			}
		}

		private void Accept()
		{
			// The callback runs before Hide, because Hide clears onAccept.
			onAccept?.Invoke(Mathf.RoundToInt(slider.value));
			Hide();
		}

		private void CountChanged(float newValue)
		{
			int count = Mathf.RoundToInt(newValue);
			countText.text = count.ToString();
			totalValue.text = (count * costPerItem).ToString();
		}
	}
}
