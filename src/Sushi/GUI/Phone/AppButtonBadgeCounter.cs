/*
 * Polls each frame until the app button has a parent app. A Sushi app's badge types then go to the
 * badge counter, which is enabled; for any other app the counter is disabled.
 */
using System.Collections;
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Sushi.GUI.Phone
{
	public class AppButtonBadgeCounter : MonoBehaviour
	{
		[SerializeField] private MobileAppButton appButton;
		[SerializeField] private GUIBadgeNotificationsCounter badgeCounter;

		private IEnumerator Start()
		{
			while (appButton.ParentApp == null)
			{
				yield return null;
			}

			if (appButton.ParentApp is SushiMobileApp app)
			{
				badgeCounter.SetBadgeTypes(app.BadgeTypes);
				badgeCounter.enabled = true;
			}
			else
			{
				badgeCounter.enabled = false;
			}
		}
	}
}
