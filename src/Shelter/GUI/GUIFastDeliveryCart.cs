/*
 * Drives the bottom bar and timer of the fast delivery cart panel through three states. The states
 * are Ordering (cart editable, estimated time shown), Awaiting (a parcel counts down) and Pending
 * (a parcel is ready). SetIncomingParcel picks the state from the parcel and SetState swaps
 * sprites, gradients and content blocks. Cart add and remove events only refresh the estimate and
 * the empty placeholder while in Ordering. Initialize must run before any state change, since the
 * estimate and visibility checks read the cart.
 */
using System;
using Shelter.GUI.CaravanTrade;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
	public class GUIFastDeliveryCart : MonoBehaviour
	{
		public enum State
		{
			Ordering,
			Awaiting,
			Pending
		}

		/// <summary>
		/// Set by Initialize and read by every refresh. Null until then.
		/// </summary>
		private FastDeliveryCart cart;

		/// <summary>
		/// Null while ordering or once received. Awaiting is only entered with a non-null parcel,
		/// which Update relies on.
		/// </summary>
		private Parcel.ParcelData parcel;

		/// <summary>
		/// The last minutes and seconds written to the timer, used to skip redundant text writes.
		/// </summary>
		private TimeSpan displayedTimeSpan;

		[SerializeField]
		private Image bottomBarImage;

		[SerializeField]
		private Sprite bottomBarOrdering;

		[SerializeField]
		private Sprite bottomBarWaiting;

		[SerializeField]
		private Sprite bottomBarReady;

		[SerializeField]
		private GameObject bottomBarOrderingContent;

		[SerializeField]
		private GameObject bottomBarWaitingContent;

		[SerializeField]
		private GameObject bottomBarReadyContent;

		[SerializeField]
		private TMP_Text timeTillDeliveryText;

		[SerializeField]
		private TMP_ColorGradient timerDefaultGradient;

		[SerializeField]
		private TMP_ColorGradient timerReadyGradient;

		[SerializeField]
		private GameObject emptyContentPlaceholder;

		[SerializeField]
		private GameObject content;

		public State CurrentState { get; private set; }

		public void Initialize(FastDeliveryCart cart)
		{
			this.cart = cart;
			// Subscribes once per call, so calling Initialize twice with the same cart would
			// handle each event twice.
			cart.ItemAdded += CartOnItemAdded;
			cart.ItemRemoved += CartOnItemRemoved;
			UpdateDeliveryTime();
		}

		private void Update()
		{
			if (CurrentState != State.Awaiting)
			{
				return;
			}
			TimeSpan timeSpan = TimeSpan.FromSeconds(parcel.TimeTillDelivery);
			// Only the minutes and seconds components are compared and shown, so hours are
			// dropped. For example, 3725 s shows as "2:05".
			if (timeSpan.Seconds != displayedTimeSpan.Seconds || timeSpan.Minutes != displayedTimeSpan.Minutes)
			{
				displayedTimeSpan = timeSpan;
				timeTillDeliveryText.text = $"{timeSpan.Minutes:0}:{timeSpan.Seconds:00}";
			}
		}

		private void CartOnItemRemoved(GUICaravanTradeListElementData removedItem)
		{
			if (CurrentState == State.Ordering)
			{
				UpdateDeliveryTime();
				UpdateContentVisibility();
			}
		}

		private void CartOnItemAdded(GUICaravanTradeListElementData addedItem)
		{
			if (CurrentState == State.Ordering)
			{
				UpdateDeliveryTime();
				UpdateContentVisibility();
			}
		}

		private void UpdateDeliveryTime()
		{
			// An empty cart hides the timer text rather than showing 0:00.
			if (cart.Items.Count == 0)
			{
				timeTillDeliveryText.enabled = false;
				return;
			}
			int totalQuantity = 0;
			foreach (GUICaravanTradeListElementWithPriceData item in cart.Items)
			{
				totalQuantity += item.Quantity;
			}
			if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				// Estimate in seconds from the summed item quantities. For example, 125.4 s gives
				// minutes = 2, seconds = round(5.4) = 5, shown as "2:05".
				float f = CaravanTradeService.CalculatePackageDeliveryTime(totalQuantity);
				int minutes = Mathf.FloorToInt(f / 60f);
				int seconds = Mathf.RoundToInt(f - minutes * 60);
				timeTillDeliveryText.text = $"{minutes:0}:{seconds:00}";
			}
			else
			{
				// Sandbox always shows a zero delivery time.
				timeTillDeliveryText.text = "0:00";
			}
			timeTillDeliveryText.enabled = true;
		}

		public void SetIncomingParcel(Parcel.ParcelData parcelData)
		{
			parcel = parcelData;
			// A null or received parcel means no delivery is in flight, so the cart returns to
			// ordering. Pending uses the ready visuals, and any other parcel state counts down.
			if (parcel == null || parcelData.ParcelState == Parcel.ParcelState.Received)
			{
				SetState(State.Ordering);
			}
			else if (parcel != null && parcel.ParcelState == Parcel.ParcelState.Pending)
			{
				SetState(State.Pending);
			}
			else
			{
				SetState(State.Awaiting);
			}
		}

		private void SetState(State state)
		{
			CurrentState = state;
			switch (state)
			{
			case State.Ordering:
				bottomBarImage.sprite = bottomBarOrdering;
				timeTillDeliveryText.colorGradientPreset = timerDefaultGradient;
				UpdateDeliveryTime();
				break;
			case State.Awaiting:
				bottomBarImage.sprite = bottomBarWaiting;
				timeTillDeliveryText.colorGradientPreset = timerDefaultGradient;
				// The text itself is filled by Update on the following frames.
				timeTillDeliveryText.enabled = true;
				break;
			case State.Pending:
				bottomBarImage.sprite = bottomBarReady;
				timeTillDeliveryText.colorGradientPreset = timerReadyGradient;
				timeTillDeliveryText.text = "0:00";
				timeTillDeliveryText.enabled = true;
				break;
			}
			bottomBarOrderingContent.SetActive(state ==State.Ordering);
			bottomBarWaitingContent.SetActive(state == State.Awaiting);
			bottomBarReadyContent.SetActive(state == State.Pending);
			// Content visibility depends only on the cart item count, not on the state.
			UpdateContentVisibility();
		}

		private void UpdateContentVisibility()
		{
			content.gameObject.SetActive(cart.Items.Count > 0);
			emptyContentPlaceholder.gameObject.SetActive(cart.Items.Count == 0);
		}
	}
}
