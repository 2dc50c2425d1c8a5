/*
 * Describes one parcel: sender, copied item list, state, and delivery timing on the current game
 * mode's day clock. CreateParcel chooses that clock for Baking, Shelter or Sushi, picks a delivery
 * duration, and stores an absolute delivery time. An Incoming parcel registers for NextSecond
 * ticks, and once TimeTillDelivery reaches zero it moves to Pending through SetAsDelivered, which
 * also unregisters it. Every state change raises the static ParcelStateChanged event. The clock
 * delegate is not serialized, so SetAfterLoad must rebuild it and re-register after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;
using Parcel;
using Baking.GUI.PhoneUI.CookBay;
using Configuration;

namespace Parcel
{
	[Serializable]
	public class ParcelData
	{
		#region Static

		#region Events

		public static event Action<ParcelData> ParcelStateChanged;

		#endregion

		#endregion

		#region Fields

		[JsonProperty] private string senderId;
		[JsonProperty] private ParcelState parcelState;
		[JsonProperty] private float deliveryTime;
		[JsonProperty] private float deliveryDuration;
		[JsonProperty] private List<ParcelElementData> itemsInParcel;

		/// <summary>
		/// Not a JsonProperty, so it is lost on save and restored by SetAfterLoad.
		/// </summary>
		private Func<float> timeGetter;

		#endregion

		#region Properties

		[JsonIgnore] public float DeliveryTime => deliveryTime;
		[JsonIgnore] public float DeliveryDuration => deliveryDuration;
		[JsonIgnore] public IReadOnlyList<ParcelElementData> ItemsInParcel => itemsInParcel;
		[JsonIgnore] public ParcelState ParcelState => parcelState;
		/// <summary>
		/// Example: two items at 1.5 and three at 2 give 3 + 6 = 9.
		/// </summary>
		[JsonIgnore] public float TotalPrice => ItemsInParcel.Sum(x => x.PriceData.Price * x.Quantity);
		[JsonIgnore] public int ItemsCount => ItemsInParcel.Sum(x => x.Quantity);

		/// <summary>
		/// Clamped to 0..DeliveryTime and always 0 in sandbox mode. Example: DeliveryTime 120 gives
		/// 20 at clock 100 and 0 at clock 150.
		/// </summary>
		[JsonIgnore] public float TimeTillDelivery => !Singleton<GameManager>.Me.IsSandboxMode ? Mathf.Clamp(DeliveryTime - timeGetter(), 0, DeliveryTime) : 0;

		[JsonIgnore] public string SenderId => senderId;
		#endregion

		#region Constructors

		public static ParcelData CreateParcel(List<ParcelElementData> items, string senderId)
		{
			var parcel = new ParcelData();
			parcel.senderId = senderId;
			// The list is a new list, but its element objects are shared with the caller's list.
			parcel.itemsInParcel = new List<ParcelElementData>(items);

			// The flags are checked in this order, so if several mode flags are set, the first
			// match decides the clock.
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking))
			{
				parcel.timeGetter = () => (float)Game.CurrentBakingGameService.BakingTime.CurrentDayRealTimeSpan.TotalSeconds;

				parcel.deliveryDuration = UnityEngine.Random.Range(
					Game.Configurations.Baking.Common.ParcelData.MinWaitingTimeForParcel,
					Game.Configurations.Baking.Common.ParcelData.MaxWaitingTimeForParcel
				);

				// BakingSandbox overrides the random duration chosen just above.
				if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.BakingSandbox))
				{
					// NOTE: This will skip delivery waiting
					parcel.deliveryDuration = 0;
				}
			}
			else if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
			{
				parcel.timeGetter = () => Game.CurrentShelterGameService.ShelterTimeManager.DayRealtimeSeconds;

				// In Shelter, the duration depends on the total unit count across all entries.
				parcel.deliveryDuration = Shelter.CaravanTradeService.CalculatePackageDeliveryTime(parcel.itemsInParcel.Sum(x => x.Quantity));
			}
			else if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sushi))
			{
				parcel.timeGetter = () => Game.CurrentSushiGameService.SushiTime.DayRealtimeSeconds;

				// NOTE: This will skip delivery waiting
				parcel.deliveryDuration = 0;
			}

			// The delivery time is absolute on the chosen day clock. Example: clock 300 with
			// duration 60 gives 360.
			parcel.deliveryTime = Singleton<GameManager>.Me.IsSandboxMode ? 0 : parcel.timeGetter() + parcel.deliveryDuration;

			if (Singleton<GameManager>.Me.IsSandboxMode)
			{
				parcel.parcelState = ParcelState.Pending;

				// The event fires a frame later, after ParcelsManager.CreateParcel has added the
				// parcel and raised ParcelCreated.
				Game.Coroutines.StartWaitForNextFrame(() => ParcelStateChanged?.Invoke(parcel));
			}

			return parcel;
		}

		#endregion

		#region Public Methods

		public void SetAsIncoming()
		{
			parcelState = ParcelState.Incoming;

			ParcelStateChanged?.Invoke(this);
		}

		/// <summary>
		/// A delivered parcel takes the Pending state.
		/// </summary>
		public void SetAsDelivered()
		{
			parcelState = ParcelState.Pending;

			// Unregistering waits until end of frame, because this method is reached from
			// UpdateSelfState inside the NextSecond callback.
			Game.Coroutines.StartWaitForEndOfFrame(() => Game.CurrentGameService.Time.Unregister(TimeEventType.NextSecond, UpdateSelfState));

			ParcelStateChanged?.Invoke(this);

			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking))
			{
				Game.KitchenServices.MobileNotifications.Notify<OrdersView>();
				Game.CurrentBakingGameService.OthersEvents?.NotifyParcelDelivered(this);
			}
		}

		public void SetAsReceived()
		{
			parcelState = ParcelState.Received;

			ParcelStateChanged?.Invoke(this);

			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking))
			{
				Game.KitchenServices.MobileNotifications?.ClearNotificationForView<OrdersView>();
			}
		}

		public void RegisterSelfToUpdate()
		{
			// Only Incoming parcels poll the clock, so Pending and Received parcels never
			// register.
			if (ParcelState == ParcelState.Incoming)
			{
				Game.CurrentGameService.Time.Register(TimeEventType.NextSecond, UpdateSelfState);
			}
		}

		/// <summary>
		/// Must run after deserialization, before TimeTillDelivery is read, since timeGetter is
		/// unset until then.
		/// </summary>
		public void SetAfterLoad()
		{
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking))
			{
				timeGetter = () => (float)Game.CurrentBakingGameService.BakingTime.CurrentDayRealTimeSpan.TotalSeconds;
			}
			else if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
			{
				timeGetter = () => Game.CurrentShelterGameService.ShelterTimeManager.DayRealtimeSeconds;
			}
			else if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sushi))
			{
				timeGetter = () => Game.CurrentSushiGameService.SushiTime.DayRealtimeSeconds;
			}

			RegisterSelfToUpdate();
		}

		#endregion

		#region Private Methods

		private void UpdateSelfState(ITimeService timeManager)
		{
			// Runs every second and fires once the clamped remaining time reaches zero.
			if (TimeTillDelivery <= 0) SetAsDelivered();
		}

		#endregion
	}
}
