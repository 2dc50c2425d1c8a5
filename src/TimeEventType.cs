/// <summary>
/// Clock boundaries listeners can register for: second, minute, hour and day.
/// </summary>
public enum TimeEventType
{
	NextSecond,
	NextMinute,
	NextHour,
	NextDay
}
