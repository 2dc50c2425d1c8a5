/*
 * A phone panel that queues notifications, updates with a frame delta, and can be force-hidden.
 */
using UnityEngine;

public interface IPhoneNotificationPanel
{
	bool Visible { get; }

	void QueueNotification(NotificationData notification);

	void UpdatePanel(float deltaTime);

	void ForceHide();
}
