/// <summary>
/// Tracks whether a notification was pushed, with hooks for pushing it and marking it read.
/// </summary>
public interface IPushNotification
{
	bool PushedNotification { get; }

	void OnPushNotification();

	void MarkAsRead();
}
