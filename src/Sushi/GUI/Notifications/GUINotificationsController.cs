/*
 * Queues notification requests and turns them into on-screen cards at a limited rate. The public
 * Show methods look up configured Data by id and enqueue it. Update dequeues at most one request
 * per frame, and only when fewer than maxNotificationsOnScreen cards are counted and
 * delayBetweenNotifications has passed since the last card. Each card is a fresh prefab instance
 * under notificationsParent and is destroyed when its animation completes. The on-screen count
 * drops as soon as a card starts moving out, so the next card can enter while the previous one is
 * still fading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Notifications
{
	public class GUINotificationsController : MonoBehaviour
	{
		private const string RECIPE_NOTIFICATION_ID = "recipe";
		private const string LEVEL_UP_NOTIFICATION_ID = "levelUp";
		private const string BELT_AWARDED_NOTIFICATION_ID = "beltAwarded";
		
		[SerializeField]
		private GUINotification genericNotificationPrefab;

		[SerializeField]
		private Transform notificationsParent;
		
		[SerializeField]
		private int maxNotificationsOnScreen = 3;
		
		[SerializeField]
		private float delayBetweenNotifications = 0.25f;
		
		[SerializeField]
		private Canvas myCanvas;


		private readonly Queue<NotificationRequest> notificationRequests = new Queue<NotificationRequest>();
		private int currentlyShownNotifications;
		/// <summary>
		/// Starts at float.MaxValue so the first request can be shown right away. Adding deltaTime
		/// to it leaves it at that large value.
		/// </summary>
		private float timeSinceLastNotificationShow = float.MaxValue;
		
		
		private void OnDisable()
		{
			// Pending requests are dropped on disable. Cards already on screen keep animating.
			notificationRequests.Clear();
		}

		
		public void ShowNewRecipesNotification(int numberUnlockedRecipes)
		{
			ShowGenericNotification(RECIPE_NOTIFICATION_ID, numberUnlockedRecipes);
		}
		
		public void ShowLevelUpNotification(int currentLevel)
		{
			ShowGenericNotification(LEVEL_UP_NOTIFICATION_ID, currentLevel);
		}

		public void ShowGenericNotification(string notificationId, params object[] formatParams)
		{
			// An id with no configured data is ignored without any message. The data is a struct,
			// so the format params are set on this local copy only.
			if (Game.Configurations.Sushi.Notifications.TryGetNotificationData(notificationId, out GUINotification.Data data))
			{
				data.contentFormatParams = formatParams;
				AddNotificationRequest(genericNotificationPrefab, data);
			}
		}

		private void AddNotificationRequest(GUINotification prefab, GUINotification.Data data)
		{
			var request = new NotificationRequest(prefab, data);
			notificationRequests.Enqueue(request);
		}

		private void Update()
		{
			// The canvas is hidden while paused, but the timer and queue keep running, so cards
			// can still start during a pause.
			myCanvas.enabled = !GameManager.Paused;
			timeSinceLastNotificationShow += Time.deltaTime;
			
			if (notificationRequests.Count > 0 && CanShowNextNotification())
			{
				NotificationRequest request = notificationRequests.Dequeue();
				ShowNotification(request.Prefab, request.Data);
			}
		}

		private bool CanShowNextNotification()
		{
			return currentlyShownNotifications < maxNotificationsOnScreen
			       && timeSinceLastNotificationShow >= delayBetweenNotifications;
		}

		private void ShowNotification(GUINotification prefab, GUINotification.Data data)
		{
			currentlyShownNotifications++;
			timeSinceLastNotificationShow = 0;

			GUINotification notification = GetNotification(prefab);
			notification.Show(data, () =>
			{
				// Frees the slot when the card starts moving out, not when it is destroyed.
				currentlyShownNotifications--;
			}, () =>
			{
				Destroy(notification.gameObject);
			});

			// The parent's layout is rebuilt on the next frame, after the new card has been added
			// and started.
			Game.Coroutines.StartWaitForNextFrame(() => LayoutRebuilder.ForceRebuildLayoutImmediate(notificationsParent as RectTransform));
		}

		private GUINotification GetNotification(GUINotification prefab)
		{
			GUINotification result = Instantiate(prefab, notificationsParent);

			// Placed last among its siblings so the newest card sits at the end of the parent's
			// layout order.
			result.transform.SetAsLastSibling();
			
			return result;
		}

		private class NotificationRequest
		{
			public GUINotification Prefab { get; }
			public GUINotification.Data Data { get; }
			
			public NotificationRequest(GUINotification prefab, GUINotification.Data data)
			{
				this.Prefab = prefab;
				this.Data = data;
			}
		}
	}
}
