using Baking.GUI.PhoneUI;
using UnityEngine;
using LanleTix;

// Token: 0x02000039 RID: 57
public class GUIBakingNowPlaying : GUINowPlaying
{
	// Token: 0x06000102 RID: 258 RVA: 0x0000B5C1 File Offset: 0x000097C1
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
