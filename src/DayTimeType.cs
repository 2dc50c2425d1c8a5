/// <summary>
/// Phases of a day: Preparation, Serve, Clean, EndDay, zero to three.
/// </summary>
public enum DayTimeType
{
	Preparation,
	Serve,
	Clean,
	EndDay
}
