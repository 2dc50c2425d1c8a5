/*
 * Tracks which pending orders have raised a phone notification for the orders view. InitView takes
 * the order manager, subscribes to order and save events and rebuilds the notifications; Deinit
 * removes those subscriptions. A pending order adds one notification per id, activating or
 * declining it removes that notification, and opening the active orders tab clears them all.
 */
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using Sushi.GUI.Phone.Orders;
using UnityEngine;

namespace Sushi.GUI.Phone
{
	public class SushiOrdersApp : MobileApp
	{
		[SerializeField] private SushiOrdersAppView mainView;
		/// <summary>
		/// Order ids that currently hold a notification, so an id never notifies twice and a clear
		/// only matches ids that were notified.
		/// </summary>
		private readonly HashSet<int> notifiedOrderIds = new HashSet<int>();
		private SushiOrderManager orderManager;

		protected override void InitView()
		{
			base.InitView();
			orderManager = Game.CurrentSushiGameService.Orders;
			orderManager.OrderPending += TryAddNotification;
			orderManager.OrderActivated += TryClearNotification;
			orderManager.OrderDeclined += TryClearNotification;
			InitNotifications();
			// Reloading a save rebuilds the notifications from the loaded order states.
			CookingSave.SaveApplied += InitNotifications;
			mainView.ActiveViewChanged += OnActiveViewChanged;
		}

		private void InitNotifications()
		{
			if (!orderManager.Initialized)
			{
				return;
			}

			// Clears the old entries first, so the notification count ends up equal to the number
			// of pending active orders.
			notifiedOrderIds.Clear();
			Game.KitchenServices.MobileNotifications.ClearNotificationsForView(mainView);
			var orders = orderManager.GetActiveOrders();
			foreach (var orderId in orders)
			{
				if (orderManager.TryGetOrderState(orderId, out var state) && state == SushiOrderState.Pending)
				{
					notifiedOrderIds.Add(orderId);
					Game.KitchenServices.MobileNotifications.Notify(mainView);
				}
			}
		}

		public override void Deinit()
		{
			base.Deinit();
			if (orderManager != null)
			{
				orderManager.OrderPending -= TryAddNotification;
				orderManager.OrderActivated -= TryClearNotification;
				orderManager.OrderDeclined -= TryClearNotification;
				orderManager = null;
			}
			CookingSave.SaveApplied -= InitNotifications;
			mainView.ActiveViewChanged -= OnActiveViewChanged;
		}

		private void OnActiveViewChanged()
		{
			if (mainView.ActiveView is ActiveOrdersTab)
			{
				Game.KitchenServices.MobileNotifications.ClearNotificationsForView(mainView);
				notifiedOrderIds.Clear();
			}
		}

		private void TryAddNotification(int orderId)
		{
			// No notification is raised when the player is already looking at the active orders
			// tab of this app on a visible phone.
			if (PhoneController.Me.IsActive && PhoneController.Me.CurrentApp == this &&
				CurrentView == mainView &&
				mainView.ActiveView is ActiveOrdersTab)
			{
				return;
			}

			if (notifiedOrderIds.Add(orderId))
			{
				Game.KitchenServices.MobileNotifications.Notify(mainView);
			}
		}

		private void TryClearNotification(int orderId)
		{
			if (notifiedOrderIds.Remove(orderId))
			{
				Game.KitchenServices.MobileNotifications.ClearNotificationForView(mainView);
			}
		}

		public override void OnPhoneHidden()
		{
			if (CurrentView != null)
			{
				CurrentView.ForceHide();
			}
		}
	}
}
