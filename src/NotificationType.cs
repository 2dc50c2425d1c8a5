/// <summary>
/// Notification kinds; order kinds run 0 to 3, Malfunction is 200 and NewFameLevel follows as 201.
/// </summary>
public enum NotificationType
{
	NewOrder,
	NearEndOrder,
	OvertimeOrder,
	CancelledOrder,
	Malfunction = 200,
	NewFameLevel
}
