using Baking.GUI.PhoneUI;
using UnityEngine;
using LanleTix;

public class GUIBakingNowPlaying : GUINowPlaying
{
	public override void Show(string station, string title, string author)
	{
		// The popup is suppressed while the phone shows an app notification or has a pinned element.
		if (PhoneController.Me.IsNotNull() && (PhoneController.Me.State == PhoneController.PhoneState.NotificationView || PhoneController.Me.PinnedElement.IsNotNull()))
		{
			return;
		}
		base.Show(station, title, author);
	}
}
