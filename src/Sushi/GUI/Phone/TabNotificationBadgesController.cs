/*
 * Keeps tab badges in step with the notifications service. For each tab index it asks the getBadge
 * function for that tab's badge owner and turns the badge on if any of the tab's listed badge ids
 * is set. Enable subscribes and refreshes at once; Disable unsubscribes.
 */
using System;
using System.Collections.Generic;
using LanleTix;
using LanleTix.WILinq;

namespace Sushi.GUI.Phone
{
	public class TabNotificationBadgesController
	{
		private readonly SushiNotificationsService notificationsService;
		private readonly Func<int, INotificationBadgeOwner> getBadge;
		private readonly IReadOnlyDictionary<int, IReadOnlyList<NotificationBadgeId>> tabContentTypes;
		private bool isEnabled;

		public TabNotificationBadgesController(SushiNotificationsService notificationsService,
		                                       Func<int, INotificationBadgeOwner> getBadge,
		                                       IReadOnlyDictionary<int, IReadOnlyList<NotificationBadgeId>> tabContentTypes)
		{
			this.notificationsService = notificationsService;
			this.getBadge = getBadge;
			this.tabContentTypes = tabContentTypes;
		}

		public void Enable()
		{
			// This flag stops a second Enable from subscribing the handler twice.
			if (isEnabled)
			{
				return;
			}

			notificationsService.BadgesChanged += NotificationsServiceOnBadgesChanged;
			NotificationsServiceOnBadgesChanged();
			isEnabled = true;
		}

		public void Disable()
		{
			notificationsService.BadgesChanged -= NotificationsServiceOnBadgesChanged;
			isEnabled = false;
		}

		private void NotificationsServiceOnBadgesChanged()
		{
			foreach (var (index, ids) in tabContentTypes)
			{
				getBadge(index).SetBadgeActive(AnyBadgeActive(ids));
			}
		}

		private bool AnyBadgeActive(IReadOnlyList<NotificationBadgeId> contentIds)
		{
			// Stops at the first active id; an empty list leaves the tab badge off.
			foreach (var id in contentIds.ToStructEnumerator())
			{
				if (notificationsService.HasBadge(id.badgeType, id.id))
				{
					return true;
				}
			}

			return false;
		}
	}
}
