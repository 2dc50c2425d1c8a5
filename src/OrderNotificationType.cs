/// <summary>
/// Order notification states: new, near end, overtime and cancelled.
/// </summary>
public enum OrderNotificationType
{
	New,
	NearEnd,
	Overtime,
	Cancelled
}
