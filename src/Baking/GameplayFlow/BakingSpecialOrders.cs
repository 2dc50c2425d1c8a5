/*
 * Runs the special-order lifecycle for a game session. At each day start outside the sandbox, it
 * clears the orders still waiting to appear and the pending orders, and checks out any overdue
 * accepted orders with no cake. It then generates new orders, each scheduled at a random fraction
 * of the day. A coroutine ticks once per real second: it reveals orders whose time has come, picks
 * the order currently in its checkout window, and fails that order once its realization date
 * passes. Completed checkouts grant cash, perk points and reactions. Every rating result is kept
 * for lookup and saved.
 */
using WI;
using Baking.GUI.PhoneUI;
using Baking.GUI.PhoneUI.CookBay;
using Initialization;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Baking.GameplayFlow
{
	public class BakingSpecialOrders : IInitializable, ISaveable
	{
		public bool Initialized { get; private set; }

		public event Action<IBakingSpecialOrderRead> SpecialOrderAppeared;

		public event Action<IBakingSpecialOrderRead> SpecialOrderNotRealized;

		public event Action<IBakingSpecialOrderRead> SpecialOrderRealizationTimeBegan;

		public IReadOnlyList<IBakingSpecialOrderRead> AllSpecialOrdersRead => OrdersCollection.AllSpecialOrdersRead;

		public IBakingSpecialOrderRead CurrentCheckoutSpecialOrderRead => CurrentCheckoutSpecialOrder;

		/// <summary>
		/// The single order open for delivery, or null. Only TrySetCurrentSpecialOrder fills it,
		/// and only while it is empty.
		/// </summary>
		private IBakingSpecialOrder CurrentCheckoutSpecialOrder { get; set; }

		private BakingSpecialOrdersGenerator OrdersGenerator { get; set; }

		private BakingSpecialOrdersCollection OrdersCollection { get; set; }

		/// <summary>
		/// One entry per rated order, whether completed or failed, looked up by order ID.
		/// </summary>
		private List<BakingSpecialOrderCheckoutData> SpecialOrdersCheckoutDataCollection { get; set; }

		/// <summary>
		/// Kept so that Deinitialize can stop the same enumerator that Initialize started.
		/// </summary>
		private IEnumerator SpecialOrderAppearanceCoroutineHandler { get; set; }

		public bool SaveInDefaultSave => false;

		public int SavePriority => 0;

		/// <summary>
		/// The collections must exist before the day handler and the coroutine can run, because
		/// both use them right away.
		/// </summary>
		public void Initialize(Action initialized)
		{
			OrdersGenerator = new BakingSpecialOrdersGenerator();
			OrdersGenerator.Initialize();
			OrdersCollection = new BakingSpecialOrdersCollection();
			SpecialOrdersCheckoutDataCollection = new List<BakingSpecialOrderCheckoutData>();
			Game.CurrentGameService.DayFlow.DayStarted += HandleOnNextDay;
			Game.SaveLoadManager.RegisterToSave(this);
			SpecialOrderAppearanceCoroutineHandler = SpecialOrderControlCoroutine();
			Game.Coroutines.StartCoroutine(SpecialOrderAppearanceCoroutineHandler);
			Initialized = true;
			if (initialized != null)
			{
				initialized();
			}
		}

		public void Deinitialize()
		{
			Game.CurrentGameService.DayFlow.DayStarted -= HandleOnNextDay;
			Game.SaveLoadManager.UnregisterFromSave(this);
			if (SpecialOrderAppearanceCoroutineHandler != null)
			{
				Game.Coroutines.StopCoroutine(SpecialOrderAppearanceCoroutineHandler);
			}
			Initialized = false;
		}

		/// <summary>
		/// The checkout list is handed over as the same reference, not as a copy.
		/// </summary>
		public ISavePack SaveYourself()
		{
			return new BakingSpecialOrdersSaveData(OrdersCollection.AllSpecialOrdersRead, OrdersCollection.SpecialOrdersToAppear)
			{
				specialOrdersCheckoutDataCollection = SpecialOrdersCheckoutDataCollection
			};
		}

		/// <summary>
		/// The two "to appear" arrays are read in parallel by index, so they must have the same
		/// length.
		/// </summary>
		public void ApplySaveData(BakingSpecialOrdersSaveData saveData)
		{
			OrdersCollection.SetAllSpecialOrders(saveData.allSpecialOrders);
			for (int i = 0; i < saveData.specialOrdersToAppear.Length; i++)
			{
				OrdersCollection.InsertSpecialOrderToAppear(saveData.specialOrdersToAppear[i], saveData.specialOrdersToAppearTimes[i]);
			}
			SpecialOrdersCheckoutDataCollection = new List<BakingSpecialOrderCheckoutData>();
			SpecialOrdersCheckoutDataCollection.AddRange(saveData.specialOrdersCheckoutDataCollection);
		}

		/// <summary>
		/// Only an order that is still Pending can be accepted, and an unknown ID does nothing.
		/// </summary>
		public void AcceptSpecialOrder(string specialOrderID)
		{
			IBakingSpecialOrder bakingSpecialOrder = OrdersCollection.FindSpecialOrder(specialOrderID, SpecialOrderState.Pending);
			if (bakingSpecialOrder != null)
			{
				bakingSpecialOrder.SetOrderAccepted();
			}
		}

		/// <summary>
		/// Removal finds orders through the collection, so it depends on BakingSpecialOrder.Equals
		/// matching.
		/// </summary>
		public void RejectSpecialOrder(string specialOrderID)
		{
			if (!OrdersCollection.RemoveSpecialOrder(specialOrderID))
			{
				UnityEngine.Debug.LogError("Order not removed. If this happens after loading game it means that same orders with different object reference are not equal. - QX");
			}
		}

		/// <summary>
		/// Rates the order and applies its rewards, then clears the current slot so the next tick
		/// can pick another order.
		/// </summary>
		public void CheckoutCurrentSpecialOrder(Cake cake)
		{
			if (CurrentCheckoutSpecialOrder != null)
			{
				CheckoutSpecialOrder(CurrentCheckoutSpecialOrder, cake);
				CurrentCheckoutSpecialOrder = null;
				PhoneController.Me.ForceOpenApp<GUI.PhoneUI.PastryExpress.PastryExpressApp, SpecialOrdersView>();
			}
		}

		/// <summary>
		/// Rates the order with no cake, which always gives a score of 0, and marks it failed.
		/// Unlike CheckoutSpecialOrder, it does not grant the computed reactions to the player.
		/// </summary>
		public void FailCurrentSpecialOrder()
		{
			if (CurrentCheckoutSpecialOrder != null)
			{
				IBakingSpecialOrder failedOrder = CurrentCheckoutSpecialOrder;
				BakingSpecialOrderCheckoutData checkoutData = BakingSpecialOrderReceiver.RateSpecialOrder(CurrentCheckoutSpecialOrder, null);
				SpecialOrdersCheckoutDataCollection.Add(checkoutData);
				CurrentCheckoutSpecialOrder.SetOrderFailed();
				CurrentCheckoutSpecialOrder = null;
				PhoneController.Me.ForceOpenApp<GUI.PhoneUI.PastryExpress.PastryExpressApp, SpecialOrdersView>();
				this.SpecialOrderNotRealized?.Invoke(failedOrder);
			}
		}

		public List<IBakingSpecialOrderRead> FindSpecialOrders(SpecialOrderState specialOrderState)
		{
			return OrdersCollection.FindSpecialOrdersByState(specialOrderState);
		}

		public BakingSpecialOrderCheckoutData FindSpecialOrderCheckoutData(string orderUniqueID)
		{
			return SpecialOrdersCheckoutDataCollection.Find((BakingSpecialOrderCheckoutData element) => element.OrderUniqueID == orderUniqueID);
		}

		/// <summary>
		/// Runs in this order: clear orders not yet shown and orders never accepted, move the
		/// generator to the new day, fail overdue orders, then generate. As a result, new orders
		/// are generated after the overdue orders are already archived.
		/// </summary>
		private void HandleOnNextDay()
		{
			if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.BakingSandbox))
			{
				OrdersCollection.RemoveAllSpecialOrdersToAppear();
				OrdersCollection.RemoveAllPendingOrders();
				OrdersGenerator.UpdateStateForNewDay();
				FailNotCheckoutedOrders();
				CreateNewSpecialOrders();
			}
		}

		private void FailNotCheckoutedOrders()
		{
			// Each overdue order is passed to CheckoutSpecialOrder with no cake, so it fails,
			// earns no reward, and still grants its reactions.
			foreach (IBakingSpecialOrder item in OrdersCollection.FindNotCheckoutedSpecialOrders(Game.CurrentBakingGameService.BakingTime.CurrentDateTime))
			{
				CheckoutSpecialOrder(item, null);
			}
		}

		/// <summary>
		/// A customer score of 0 marks the order failed. Any other score completes it and pays its
		/// bake bucks and perk points. Reactions are granted in both cases.
		/// </summary>
		private void CheckoutSpecialOrder(IBakingSpecialOrder bakingSpecialOrder, Cake cake)
		{
			BakingSpecialOrderCheckoutData checkoutData = BakingSpecialOrderReceiver.RateSpecialOrder(bakingSpecialOrder, cake);
			SpecialOrdersCheckoutDataCollection.Add(checkoutData);
			if (checkoutData.OrderCakeCustomerScore == 0)
			{
				bakingSpecialOrder.SetOrderFailed();
			}
			else
			{
				bakingSpecialOrder.SetOrderCompleted();
				PlayerStats.Me.ChangeCash(checkoutData.OrderBakeBucks, PlayerStats.CashType.SPECIALORDERS);
				Game.Services.GetService<BakingService>().PlayerStats.ChangePerkPoints(checkoutData.OrderPerkPoints);
			}
			foreach (KeyValuePair<SocialReactionType, int> orderReaction in checkoutData.OrderReactions)
			{
				Game.Services.GetService<BakingService>().PlayerStats.GainReaction(orderReaction.Key, SocialReactionSource.SpecialOrders, orderReaction.Value);
			}
		}

		private void CreateNewSpecialOrders()
		{
			foreach (IBakingSpecialOrder item in OrdersGenerator.GenerateSpecialOrders(AllSpecialOrdersRead))
			{
				// The delay is the day's total length times a random ratio from configuration,
				// measured in seconds from the day start. Orders that the collection refuses to
				// insert are skipped without logging.
				float secondsToAppear = Game.CurrentBakingGameService.BakingTime.DayTotalSecondsDuration * Game.Configurations.Baking.SpecialOrders.GetOrderRandomAppearanceTimeRatio();
				if (OrdersCollection.InsertSpecialOrderToAppear(item, secondsToAppear))
				{
					UnityEngine.Debug.Log($"Adding new special order which will appear after {secondsToAppear} seconds.\n{item.GetDescription()}");
				}
			}
		}

		/// <summary>
		/// Uses WaitForSecondsRealtime, so a tick happens every real second regardless of the
		/// game's time scale.
		/// </summary>
		private IEnumerator SpecialOrderControlCoroutine()
		{
			while (true)
			{
				AppearOrders();
				UpdateCurrentSpecialOrder();
				yield return new UnityEngine.WaitForSecondsRealtime(1f);
			}
		}

		private void AppearOrders()
		{
			// Compares the time elapsed in the current day against each order's scheduled
			// appearance second.
			float currentDaySeconds = (float)Game.CurrentBakingGameService.BakingTime.CurrentDayRealTimeSpan.TotalSeconds;
			if (OrdersCollection.HasAnyOrderToAppear(currentDaySeconds))
			{
				foreach (IBakingSpecialOrder item in OrdersCollection.FindSpecialOrdersToAppear(currentDaySeconds))
				{
					AppearOrder(item);
				}
			}
		}

		/// <summary>
		/// Marks the order Pending, moves it from the waiting list to the active orders, then
		/// raises the event and sends a phone notification.
		/// </summary>
		private void AppearOrder(IBakingSpecialOrder bakingSpecialOrder)
		{
			bakingSpecialOrder.SetOrderAvailable();
			OrdersCollection.RemoveSpecialOrderToAppear(bakingSpecialOrder);
			OrdersCollection.InsertActiveSpecialOrder(bakingSpecialOrder);
			UnityEngine.Debug.Log("Special order appeared:\n" + bakingSpecialOrder.GetDescription());
			this.SpecialOrderAppeared?.Invoke(bakingSpecialOrder);
			Game.KitchenServices.MobileNotifications.Notify<SpecialOrdersView>();
		}

		private void UpdateCurrentSpecialOrder()
		{
			TrySetCurrentSpecialOrder();
			TryFailCurrentSpecialOrder();
		}

		/// <summary>
		/// The notification and event fire only the first time an order is selected, because the
		/// flag is stored on the order.
		/// </summary>
		private void TrySetCurrentSpecialOrder()
		{
			if (CurrentCheckoutSpecialOrder == null)
			{
				CurrentCheckoutSpecialOrder = OrdersCollection.FindSpecialOrderToCheckout(Game.CurrentBakingGameService.BakingTime.CurrentDateTime);
				if (CurrentCheckoutSpecialOrder != null && !CurrentCheckoutSpecialOrder.RealizationTimeNotificationShown)
				{
					CurrentCheckoutSpecialOrder.SetRealizationNotificationShown();
					Game.KitchenServices.MobileNotifications.Notify<SpecialOrdersView>();
					this.SpecialOrderRealizationTimeBegan?.Invoke(CurrentCheckoutSpecialOrder);
				}
			}
		}

		private void TryFailCurrentSpecialOrder()
		{
			// While the day length reads as zero, orders are never failed because of time.
			if (CurrentCheckoutSpecialOrder != null && !UnityEngine.Mathf.Approximately(Game.CurrentBakingGameService.BakingTime.DayTotalSecondsDuration, 0f))
			{
				if (CurrentCheckoutSpecialOrderRead.RealizationDate < Game.CurrentBakingGameService.BakingTime.CurrentDateTime)
				{
					FailCurrentSpecialOrder();
				}
			}
		}

		/// <summary>
		/// Does the same as CreateNewSpecialOrders, but asks the generator for a count of 1.
		/// </summary>
		private void TriggerSpecialorderGenerate()
		{
			foreach (IBakingSpecialOrder item in OrdersGenerator.GenerateSpecialOrders(AllSpecialOrdersRead, 1))
			{
				float secondsToAppear = Game.CurrentBakingGameService.BakingTime.DayTotalSecondsDuration * Game.Configurations.Baking.SpecialOrders.GetOrderRandomAppearanceTimeRatio();
				if (OrdersCollection.InsertSpecialOrderToAppear(item, secondsToAppear))
				{
					UnityEngine.Debug.Log($"Adding new special order which will appear after {secondsToAppear} seconds.\n{item.GetDescription()}");
				}
			}
		}

		/// <summary>
		/// Shows the earliest waiting order at once, without waiting for its scheduled time.
		/// </summary>
		private void TriggerSpecialOrderAppear()
		{
			IBakingSpecialOrder bakingSpecialOrder = OrdersCollection.FindEarliestOrderToAppear();
			if (bakingSpecialOrder != null)
			{
				AppearOrder(bakingSpecialOrder);
			}
		}

		private void BeginSpecialOrderCheckout()
		{
			// Sets the earliest checkout order's checkout start to the current time, but only when
			// it is a BakingSpecialOrder.
			if (OrdersCollection.FindEarliestOrderToCheckout() is BakingSpecialOrder bakingSpecialOrder)
			{
				bakingSpecialOrder.SetRealizationCheckoutBeginData(Game.CurrentBakingGameService.BakingTime.CurrentDateTime);
			}
		}
	}
}
