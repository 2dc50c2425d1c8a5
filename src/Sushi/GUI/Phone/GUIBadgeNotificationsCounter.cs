/*
 * Shows the number of notification badges for a chosen set of badge types and hides the counter
 * object when that number is zero. Start waits until the notifications service is initialized,
 * then subscribes to its change event and refreshes once. SetBadgeTypes replaces the list and
 * refreshes right away only while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.GUI.Phone
{
	public class GUIBadgeNotificationsCounter : MonoBehaviour
	{
		[SerializeField] private GameObject counterObject;
		[SerializeField] private TMPro.TMP_Text countText;
		[SerializeField] private List<BadgeType> badgeTypes;

		private SushiNotificationsService NotificationsService => Game.CurrentSushiGameService.Notifications;

		private IEnumerator Start()
		{
			while (!NotificationsService.Initialized)
			{
				yield return null;
			}

			NotificationsService.BadgesChanged += NotificationsOnBadgesChanged;
			NotificationsOnBadgesChanged();
		}

		private void OnDestroy()
		{
			NotificationsService.BadgesChanged -= NotificationsOnBadgesChanged;
		}

		public void SetBadgeTypes(IReadOnlyList<BadgeType> badgeTypes)
		{
			this.badgeTypes.Clear();
			this.badgeTypes.AddRange(badgeTypes);

			if (enabled)
			{
				NotificationsOnBadgesChanged();
			}
		}

		private void NotificationsOnBadgesChanged()
		{
			var count = NotificationsService.GetBadgeCount(badgeTypes);
			if (count > 0)
			{
				counterObject.SetActive(true);
				countText.text = count.ToString();
			}
			else
			{
				counterObject.SetActive(false);
			}
		}
	}
}
